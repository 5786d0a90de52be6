// Stand-in for the Unity engine API: Camera (plain perspective or orthographic projection, no rendering).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor;

        /// <summary>
        /// Read-only here and always Screen.width / Screen.height (800 / 480 gives about 1.667),
        /// whereas Unity's aspect can also be set and follows the camera's own viewport rectangle.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get {
                foreach (Camera c in Engine.cameras) {
                    // The main camera is picked by the name "Main Camera" here, whereas Unity
                    // picks the first enabled camera tagged "MainCamera", whatever its name.
                    if (!c.destroyed && c.enabledFlag && c.name == "Main Camera" && c.go.activeInHierarchy) return c;
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get { return Engine.cameras.FindAll(c => !c.destroyed && c.enabledFlag && c.go.activeInHierarchy).ToArray(); }
        }

        // Half sizes of the view at distance z from the camera.
        float HalfHeight(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        internal Vector3 ToCamera(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = ToCamera(position);
            float hh = HalfHeight(v.z), hw = hh * aspect;
            return new Vector3(0.5f + 0.5f * v.x / hw, 0.5f + 0.5f * v.y / hh, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(position.z), hw = hh * aspect;
            var v = new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, position.z);
            return transform.position + transform.rotation * v;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // A cheap frustum test of a sphere around the bounds.
        internal bool Sees(Bounds b)
        {
            Vector3 v = ToCamera(b.center);
            float r = b.extents.magnitude;
            if (v.z + r < nearClipPlane || v.z - r > farClipPlane) return false;
            float hh = HalfHeight(Mathf.Max(v.z, nearClipPlane)), hw = hh * aspect;
            return Mathf.Abs(v.x) <= hw + r && Mathf.Abs(v.y) <= hh + r;
        }
    }
}
