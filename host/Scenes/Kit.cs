using UnityEngine;

// Building blocks shared by the scene builders. The engine wakes a scene only after its builder
// returns, so every inspector field set here is in place before the first Awake.
public static class Kit
{
	// A new GameObject named name under parent (a scene root without one).
	public static GameObject Obj(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	// A new object named name under parent carrying a new component T.
	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	// A button named name showing text.
	public static UIButton Button(string name, Transform parent, string text = "")
	{
		UIButton b = Add<UIButton>(name, parent);
		b.Text = text;
		return b;
	}

	// A label named name showing text.
	public static SpriteText Label(string name, Transform parent, string text = "")
	{
		SpriteText t = Add<SpriteText>(name, parent);
		t.Text = text;
		return t;
	}

	// A 3D text named name showing text.
	public static TextMesh Text(string name, Transform parent, string text = "")
	{
		TextMesh t = Add<TextMesh>(name, parent);
		t.text = text;
		return t;
	}

	// Blank placeholder art: clips of a length in seconds, a material, a mesh, a texture.
	public static AnimationClip Clip(string name, float length = 1f) { return EngineDriver.MakeClip(name, length); }
	public static AudioClip Sound(string name, float length = 1f) { return EngineDriver.MakeAudioClip(name, length); }
	public static Material Mat(string name) { return new Material((Shader)null) { name = name }; }
	public static Mesh Mesh(string name) { return new Mesh { name = name }; }
	public static Texture2D Tex(string name) { return new Texture2D(1, 1) { name = name }; }

	// A prefab asset root named name (never live; Instantiate gives live copies); build under it.
	public static GameObject Prefab(string name) { return EngineDriver.MakePrefab(name); }

	// A trigger box collider of the given size about center on go, which goes on layer.
	public static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, int layer = 0)
	{
		go.layer = layer;
		BoxCollider c = go.AddComponent<BoxCollider>();
		c.size = size;
		c.center = center;
		c.isTrigger = true;
		return c;
	}

	// A blank model (mesh renderer of the named material) named "Model" under parent.
	public static MeshRenderer Model(Transform parent, string material)
	{
		MeshRenderer r = Add<MeshRenderer>("Model", parent);
		r.material = Mat(material);
		return r;
	}

	// An Animation on go with blank clips of the given names and length; the first is its clip.
	public static Animation Anim(GameObject go, float length, params string[] clips)
	{
		Animation a = go.AddComponent<Animation>();
		foreach (string c in clips)
			a.AddClip(Clip(c, length), c);
		a.clip = a[clips[0]].clip;
		return a;
	}

	// A SoundEffect for sfx under the AudioManager audio, one blank clip per length (named sfx, or sfx0, sfx1...).
	public static SoundEffect Sfx(Transform audio, AudioManager.SFX sfx, params float[] lengths)
	{
		SoundEffect se = Add<SoundEffect>(sfx.ToString(), audio);
		se.sfx = sfx;
		se.clips = new AudioClip[lengths.Length];
		for (int i = 0; i < lengths.Length; i++)
			se.clips[i] = Sound(lengths.Length == 1 ? sfx.ToString() : sfx + "" + i, lengths[i]);
		return se;
	}

	// The descendant of t named name (depth first), or null.
	public static Transform Child(Transform t, string name)
	{
		foreach (Transform c in t) {
			if (c.name == name)
				return c;
			Transform r = Child(c, name);
			if (r != null)
				return r;
		}
		return null;
	}
}
