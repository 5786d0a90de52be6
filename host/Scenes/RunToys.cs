using UnityEngine;

// The camera rigs and scene toys of the run scene: a shaking fixed camera by the track, two
// keyboard-flown cameras (W/S/A/D/E/C), springs that swing on Space (SinSpring2: 0 starts, 1 pushes),
// a hanging rope, a tilting rotor, the scrolling cloud layer and the fake shadow under Raj.
public static class RunToys
{
	public static void Build()
	{
		Transform root = Kit.Obj("Toys").transform;
		Transform raj = GameObject.Find("Raj").transform;

		FixedCam fc = Kit.Add<FixedCam>("FixedCam", root);
		fc.transform.position = new Vector3(0f, 20f, 300f);
		fc.target = raj;
		fc.shake = true;
		Animation shake = fc.gameObject.AddComponent<Animation>();
		shake.clip = Kit.Clip("camShake", 0.5f);
		Kit.Add<FreeCam>("FreeCam", root).transform.position = new Vector3(0f, 30f, -50f);
		AutoLookFreeCam alc = Kit.Add<AutoLookFreeCam>("AutoLookFreeCam", root);
		alc.transform.position = new Vector3(30f, 30f, -50f);
		alc.target = raj;

		SinSpring ss = Kit.Add<SinSpring>("SinSpring", root);
		ss.segments = Chain(ss.transform, 4);
		SinSpring2 ss2 = Kit.Add<SinSpring2>("SinSpring2", root);
		ss2.rootSegment = Kit.Obj("Segment", ss2.transform).transform;
		ss2.segmentsCount = 4;
		AccSpring acc = Kit.Add<AccSpring>("AccSpring", root);
		acc.segments = Chain(acc.transform, 3);
		acc.maxAngle = new float[] { 30f, 30f, 30f };
		acc.maxAcc = new float[] { 100f, 100f, 100f };
		acc.startacc = 1f;

		Transform hook = Kit.Obj("RopeHook", root).transform;
		hook.position = new Vector3(-40f, 40f, 100f);
		Rope rope = Kit.Add<Rope>("Rope", hook);
		rope.root = hook;
		rope.transform.position = new Vector3(-30f, 40f, 100f);

		RotTest rt = Kit.Add<RotTest>("RotTest", root);
		rt.dir = Kit.Obj("RotDir", rt.transform).transform;
		rt.rotor = Kit.Obj("Rotor", rt.transform).transform;
		rt.degree = 30f;

		Cloud cloud = Kit.Add<Cloud>("Cloud", root);
		cloud.transform.position = new Vector3(0f, 200f, 0f);
		cloud.speed = new Vector2(0.01f, 0.02f);
		cloud.size = new Vector2(1000f, 1000f);
		cloud.gameObject.AddComponent<MeshRenderer>().material = Kit.Mat("clouds");

		Shadow shadow = Kit.Add<Shadow>("Shadow", raj);
		shadow.gameObject.AddComponent<MeshRenderer>().material = Kit.Mat("shadow");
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
