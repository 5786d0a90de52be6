using UnityEngine;

// The camera rigs and scene toys by the start of the track (it runs along +z at x 500, y 0): a fixed
// camera that shakes once Raj has passed it, two spare cameras flown with W/S/A/D/E/C (not
// rendering: the main camera stays Raj's), springs that swing on Space (SinSpring2: 0 starts its
// random swaying, 1 pushes it), a rope hanging from a hook with a shadow under it, a tilting
// rotor, and the cloud layer scrolling over the camera.
public static class RunToys
{
	public static void Build()
	{
		Transform root = Kit.Obj("Toys").transform;
		Transform raj = GameObject.Find("Raj").transform;

		FixedCam fc = Rig<FixedCam>("FixedCam", root, new Vector3(540f, 20f, 600f));
		fc.target = raj;
		fc.shake = true;
		fc.gameObject.AddComponent<Animation>().clip = Kit.Clip("camShake", 2f);
		Rig<FreeCam>("FreeCam", root, new Vector3(520f, 10f, 100f));
		Rig<AutoLookFreeCam>("AutoLookFreeCam", root, new Vector3(480f, 10f, 100f)).target = raj;

		SinSpring ss = Kit.Add<SinSpring>("SinSpring", root);
		ss.transform.position = new Vector3(560f, 0f, 120f);
		ss.segments = Chain(ss.transform, 4);
		SinSpring2 ss2 = Kit.Add<SinSpring2>("SinSpring2", root);
		ss2.transform.position = new Vector3(440f, 0f, 120f);
		ss2.rootSegment = Kit.Obj("Segment", ss2.transform).transform;
		ss2.rootSegment.localPosition = Vector3.zero;
		ss2.segmentsCount = 4;
		AccSpring acc = Kit.Add<AccSpring>("AccSpring", root);
		acc.transform.position = new Vector3(560f, 0f, 200f);
		acc.segments = Chain(acc.transform, 3);
		acc.maxAngle = new float[] { 30f, 30f, 30f };
		acc.maxAcc = new float[] { 100f, 100f, 100f };
		acc.startacc = 1f;

		Transform hook = Kit.Obj("RopeHook", root).transform;
		hook.position = new Vector3(520f, -5f, 150f);
		Rope rope = Kit.Add<Rope>("Rope", hook);
		rope.root = hook;
		rope.transform.position = new Vector3(530f, -5f, 150f);
		Shadow shadow = Kit.Add<Shadow>("Shadow", rope.transform);
		shadow.transform.localPosition = Vector3.zero;
		shadow.gameObject.AddComponent<MeshRenderer>().material = Kit.Mat("shadow");

		RotTest rt = Kit.Add<RotTest>("RotTest", root);
		rt.transform.position = new Vector3(440f, 0f, 200f);
		rt.dir = Kit.Obj("RotDir", rt.transform).transform;
		rt.rotor = Kit.Obj("Rotor", rt.transform).transform;
		rt.degree = 30f;

		Cloud cloud = Kit.Add<Cloud>("Cloud", root);
		cloud.transform.position = new Vector3(500f, 200f, 0f);
		cloud.speed = new Vector2(0.01f, 0.02f);
		cloud.size = new Vector2(1000f, 1000f);
		cloud.gameObject.AddComponent<MeshRenderer>().material = Kit.Mat("clouds");
	}

	// A camera rig T at pos with its own (disabled) camera.
	static T Rig<T>(string name, Transform parent, Vector3 pos) where T : Component
	{
		T rig = Kit.Add<T>(name, parent);
		rig.transform.position = pos;
		rig.gameObject.AddComponent<Camera>().enabled = false;
		return rig;
	}

	// n segments, each the child of the one before, 10 units apart along y.
	static Transform[] Chain(Transform parent, int n)
	{
		Transform[] s = new Transform[n];
		for (int i = 0; i < n; i++) {
			s[i] = Kit.Obj("Segment" + i, i == 0 ? parent : s[i - 1]).transform;
			s[i].localPosition = new Vector3(0f, i == 0 ? 0f : 10f, 0f);
		}
		return s;
	}
}
