// Stand-in for the Unity engine API: renderers, meshes, materials, textures (no drawing) and visibility.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        internal bool enabledFlag = true;
        [NonSerialized] internal bool visible;
        public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
        public Material sharedMaterial;
        [NonSerialized] bool ownMaterial;

        // The first read gives this renderer its own copy, as in Unity.
        public Material material
        {
            get {
                if (!ownMaterial && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                ownMaterial = true;
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
        public bool castShadows = true;

        /// <summary>
        /// Centred on the transform's position, ignoring the mesh's own centre and the rotation,
        /// unlike Unity, which bounds the transformed mesh in world space; a missing or zero-size
        /// mesh counts as size one, scaled by lossyScale.
        /// </summary>
        public Bounds bounds
        {
            get {
                MeshFilter f = GetComponent<MeshFilter>();
                Mesh m = this is SkinnedMeshRenderer s ? s.sharedMesh : f != null ? f.sharedMesh : null;
                Vector3 size = m != null && m.bounds.size != Vector3.zero ? m.bounds.size : Vector3.one;
                return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
            }
        }

        // Sends OnBecameVisible/OnBecameInvisible, even to disabled scripts, when a camera starts or stops seeing a renderer.
        internal static void VisibilityPass()
        {
            Camera[] cams = Camera.allCameras;
            foreach (Renderer r in Engine.renderers.ToArray()) {
                if (r.destroyed) continue;
                bool was = r.visible, now = false;
                if (!Listens(r.go)) continue;
                if (r.enabledFlag && r.go.activeInHierarchy) {
                    Bounds b = r.bounds;
                    foreach (Camera c in cams) if ((c.cullingMask & (1 << r.go.layer)) != 0 && c.Sees(b)) { now = true; break; }
                }
                if (was == now) continue;
                r.visible = now;
                foreach (Component c in r.go.comps.ToArray()) {
                    if (c is MonoBehaviour mb && !c.destroyed && c.awoken) {
                        Engine.Messages m = Engine.Of(mb.GetType());
                        Engine.Call(mb, now ? m.Visible : m.Invisible);
                    }
                }
            }
        }

        static bool Listens(GameObject g)
        {
            foreach (Component c in g.comps) {
                if (c is MonoBehaviour mb) {
                    Engine.Messages m = Engine.Of(mb.GetType());
                    if (m.Visible != null || m.Invisible != null) return true;
                }
            }
            return false;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class LineRenderer : Renderer
    {
        /// <summary>
        /// Fixed at two points with no way to change the count, unlike Unity's LineRenderer, whose
        /// point count can be set; an index past 1 throws.
        /// </summary>
        Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Shader shader;
        public Color color;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = new Vector2(1f, 1f);

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
        }
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
