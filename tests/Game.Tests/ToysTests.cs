/*
 * Starts a run from the menu with the tutorial off, then finds scene objects by name. It checks
 * that camera rigs, springs, the rope, the fixed camera, the rotor and the cloud move as keys and
 * time drive them. It also calls public methods directly: curses on MoverController, SetTarget on
 * a hand-built Laser, and CacheMetadata.LoadFromXml on XML strings. Tilt and Angle turn a rotation
 * or two directions into degrees for these checks.
 */
using System.Xml;
using UnityEngine;
using Xunit;

// The run scene's camera rigs and toys (X3), and the public calls no game code makes (X4).
public class ToysTests
{
	// A run started from the menu (tutorial off), a second in.
	static Play Run()
	{
		Play p = new Play("settings_tutorial", 0);
		p.Do("wait 1", "tap PlayBtn", "wait 1", "tap BoosterStartBtn", "wait 1");
		// The first line of `show` names the scene, so the run scene must be up.
		Assert.StartsWith("scene MapGeneratorTest", p.Do("show"));
		return p;
	}

	static Transform Find(string name) { return GameObject.Find(name).transform; }

	// Degrees a local rotation turns; degrees between two directions.
	static float Tilt(Transform t) { return (float)(2.0 * System.Math.Acos(System.Math.Min(1.0, System.Math.Abs(t.localRotation.w))) * 180.0 / System.Math.PI); }
	static float Angle(Vector3 a, Vector3 b) { return (float)(System.Math.Acos(System.Math.Min(1.0, Vector3.Dot(a.normalized, b.normalized))) * 180.0 / System.Math.PI); }

	[Fact]
	public void X3_RigsFlyShakeAndFollow_ToysSwingHangAndScroll()
	{
		using Play p = Run();
		Transform free = Find("FreeCam"), auto = Find("AutoLookFreeCam"), raj = Find("Raj");
		Vector3 free0 = free.position, auto0 = auto.position;
		SinSpring ss = Object.FindObjectOfType<SinSpring>();
		SinSpring2 ss2 = Object.FindObjectOfType<SinSpring2>();
		AccSpring acc = Object.FindObjectOfType<AccSpring>();
		Transform hook = Find("RopeHook"), rope = Find("Rope"), shadow = Find("Shadow");
		// At rest the rope hangs 10.5 below its hook. The shadow sits at y -25 and is scaled by
		// (-25 - rope y) / -25, so a rope at y -5 gives 0.8.
		Assert.True(Vector3.Distance(hook.position + new Vector3(0f, -10.5f, 0f), rope.position) < 0.5f);
		Assert.Equal(-25f, shadow.position.y, 3);
		Assert.Equal((-25f - rope.position.y) / -25f, shadow.localScale.x, 3);
		// The rope is raised to 5 below the hook. A single zero-time step must already let it drop
		// back by 0.5 to 2.
		rope.position = hook.position + new Vector3(0f, -5f, 0f);
		p.Do("wait 0");
		Assert.InRange(hook.position.y - 5f - rope.position.y, 0.5f, 2f);
		Assert.Equal(0f, Tilt(ss.segments[3]));
		Assert.DoesNotContain("Error", p.Do("key Alpha1"));
		// Space with Alpha0 sets segment 3 swinging, and Alpha1 sways the second spring. The swing
		// settles back to 0 within a second.
		p.Do("key Space", "key Alpha0", "wait 0.2");
		Assert.True(Tilt(ss.segments[3]) > 1f);
		Quaternion sway = ss2.rootSegment.localRotation;
		p.Do("key Alpha1", "wait 0.3");
		Assert.NotEqual(sway, ss2.rootSegment.localRotation);
		p.Do("wait 1");
		Assert.Equal(0f, Tilt(ss.segments[3]), 3);

		// Holding W and C moves both free cameras forward and down by more than 3. The auto-look
		// camera keeps Raj within 1° of its view.
		p.Do("hold W 1", "hold C 1");
		Assert.True(free.position.z > free0.z + 3f && free.position.y < free0.y - 3f);
		Assert.True(auto.position.z > auto0.z + 3f && auto.position.y < auto0.y - 3f);
		Assert.True(Angle(auto.forward, raj.position - auto.position) < 1f);
		// The acceleration spring leans only slightly, with segments 0 and 2 at the same angle.
		Assert.InRange(acc.segments[0].localRotation.eulerAngles.z, 0.001f, 1f);
		Assert.Equal(acc.segments[0].localRotation.eulerAngles.z, acc.segments[2].localRotation.eulerAngles.z, 3);

		FixedCam fc = Find("FixedCam").GetComponent<FixedCam>();
		Assert.True(fc.shake && !fc.animation.isPlaying);
		// The fixed camera shakes until Raj passes 10 beyond it, and then plays its animation
		// instead.
		for (int i = 0; i < 100 && raj.position.z < fc.transform.position.z + 10f; i++)
			p.Do("wait 0.1");
		Assert.True(!fc.shake && fc.animation.isPlaying);

		Assert.Equal(30f, Tilt(Find("Rotor")), 1);
		Transform cloud = Find("Cloud"), cam = Camera.main.transform;
		// The cloud follows the camera on x and z, and its texture offset has moved.
		Assert.True(cloud.position.x == cam.position.x && cloud.position.z == cam.position.z);
		Assert.NotEqual(Vector2.zero, cloud.renderer.material.mainTextureOffset);
	}

	[Fact]
	public void X4_CursesAreAddedAndRemoved_LaserTargetsAndFreesAFlyingBug()
	{
		using Play p = Run();
		MoverController mc = Raj.Instance.GetComponent<MoverController>();
		mc.AddCurse(Curses.InvertedControl);
		// Adding a curse twice and removing it once clears it, so curses are flags, not counts.
		// Asking for several flags is true when any one is set. Removing one that is not set
		// changes nothing.
		mc.AddCurse(Curses.InvertedControl);
		Assert.True(mc.HasCurse(Curses.InvertedControl) && !mc.HasCurse(Curses.SlowControl));
		Assert.True(mc.HasCurse(Curses.InvertedControl | Curses.SlowControl));
		mc.RemoveCurse(Curses.InvertedControl);
		Assert.False(mc.HasCurse(Curses.InvertedControl));
		mc.RemoveCurse(Curses.InvertedControl);
		mc.RemoveCurse(Curses.SlowControl);
		Assert.False(mc.HasCurse(Curses.InvertedControl | Curses.SlowControl));

		Laser laser = new GameObject("TestLaser").AddComponent<Laser>();
		laser.pivot = laser.transform;
		laser.lr = new GameObject("Beam").AddComponent<LineRenderer>();
		// The beam object starts hidden. SetTarget shows it and ends it at the bug.
		laser.lr.gameObject.SetActive(false);
		p.Do("wait 0.1");
		Bogyo bug = Object.FindObjectOfType<Bogyo>();
		laser.SetTarget(bug);
		Assert.True(laser.enabled && laser.lr.gameObject.activeSelf && bug.inLaser && laser.GetTarget() == bug);
		Assert.Equal(bug.transform.position, laser.lr.GetPosition(1));
		p.Do("wait 0.1");
		// A flying bug held for 0.1 s is let go alive, and the laser, beam and hold all switch
		// off.
		Assert.True(bug.transform.position.y > -10f);
		Assert.False(laser.enabled || laser.lr.gameObject.activeSelf || bug.inLaser);
		Assert.True(bug != null && bug.gameObject.activeInHierarchy);
	}

	[Fact]
	public void X4_CacheMetadataReadsADecorationFromXml_MissingAttributesTakeDefaults()
	{
		XmlDocument d = new XmlDocument();
		d.LoadXml("<Instance Name=\"Tree\" Pos=\"1,2,3\" Ori=\"0,0.6,0,0.8\" Scale=\"(2, 2, 2)\" BoundingCenter=\"0,5,0\" BoundingExtents=\"1,5,1\"/>");
		CacheMetadata m = new CacheMetadata(4, null);
		m.LoadFromXml(d.DocumentElement);
		Assert.Equal("Tree", m.Name);
		Assert.Equal(new Vector3(1f, 2f, 3f), m.Pos);
		Assert.Equal(new Quaternion(0f, 0.6f, 0f, 0.8f), m.Ori);
		Assert.Equal(new Vector3(2f, 2f, 2f), m.Scale);
		// The expected bounds centre is BoundingCenter offset by Pos: (0,5,0) + (1,2,3) = (1,7,3).
		// The BoundingExtents vector is given as the Bounds size argument.
		Assert.Equal(new Bounds(new Vector3(1f, 7f, 3f), new Vector3(1f, 5f, 1f)), m.Bounds);
		d.LoadXml("<Instance/>");
		// Loading an empty element into the same object resets every field to its default.
		m.LoadFromXml(d.DocumentElement);
		Assert.Equal("", m.Name);
		Assert.Equal(Vector3.zero, m.Pos);
		Assert.Equal(Quaternion.identity, m.Ori);
		Assert.Equal(Vector3.one, m.Scale);
		Assert.Equal(new Bounds(Vector3.zero, Vector3.zero), m.Bounds);
	}
}
