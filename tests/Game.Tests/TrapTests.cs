using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// R7, traps and enemies, played through the host: a run is started from the menu, then a trap (or
// a trap fragment's content) is taken from the pool and put in the flock's way, as a fragment
// streams it in. Then the rules: the timed fire's cycle, the plasma generator's capture, block and
// recycle, the wall, invulnerability and Laser.SetTarget.
public class TrapTests
{
	// A returning player's run on a fixed track, its flock grown by eight common bugs (as food
	// cubes would bring them).
	static Play Run()
	{
		Play p = new Play("settings_tutorial", 0);
		Gamelogic.random = new System.Random(7);
		Random.seed = 7;
		p.Do("wait 1", "tap PlayBtn", "wait 1", "tap BoosterStartBtn", "wait 1");
		Assert.Equal("MapGeneratorTest", EngineDriver.CurrentScene);
		for (int i = 0; i < 8; i++)
			Raj.spawn(Object.Instantiate(Gamelogic.Instance.commonCharacters[0].gameObject) as GameObject);
		p.Do("wait 0.5");
		return p;
	}

	static Raj Raj { get { return global::Raj.Instance; } }
	static Transform Mover { get { return Raj.mc.mover.transform; } }

	static IEnumerable<CachedFragment> Fragments()
	{
		return MapGenerator.Instance.HardFragments.Concat(MapGenerator.Instance.TutorialSequence).Select(f => f.GetComponent<CachedFragment>());
	}

	// The content of the named fragment, laid out `ahead` in front of the flock on the track.
	static void Lay(string fragment, float ahead)
	{
		CachedFragment cf = Fragments().First(f => f.name == fragment);
		Transform root = new GameObject("Laid").transform;
		root.position = new Vector3(MapGenerator.Instance.Current.transform.position.x, 0f, Raj.transform.position.z + ahead);
		for (int i = 0; i < cf.Prefabs.Count; i++) {
			GameObject g = PrefabPool.Pop(cf.Prefabs[i], root);
			g.transform.localPosition = cf.posList[i];
			g.transform.localRotation = cf.rotList[i];
		}
	}

	// The fragments' prefab carrying T.
	static GameObject Prefab<T>()
	{
		return Fragments().SelectMany(f => f.Prefabs).First(g => g.GetComponent<T>() != null);
	}

	// A pooled trap T under parent at local position pos, its local z turned yaw degrees.
	static T Trap<T>(Transform parent, Vector3 pos, float yaw = 0f) where T : Component
	{
		GameObject g = PrefabPool.Pop(Prefab<T>(), parent);
		g.transform.localPosition = pos;
		g.transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
		return g.GetComponent<T>();
	}

	static int Dead(List<Bogyo> flock) { return flock.Count(b => !b || b.Killed); }

	static void Dive(Play p) { p.Do("swipe 400 300 400 100 0.3", "wait 1.5"); Assert.Equal(Raj.eHeightLevel.ground, Raj.currentHeightLevel); }

	static Vector3 Ahead(float x, float z) { return Mover.position + new Vector3(x, 0f, z); }

	[Fact]
	public void R7_TrapsAndEnemiesKillBugsInTheirWayAndTheShieldProtects()
	{
		// each in the flock's way: a flamer holding its full flame, a timed fire entering full
		var traps = new (string name, System.Action put)[] {
			("mines", () => Lay("TrapMines", 100f)),
			("flamer", () => Trap<Flamer>(null, Ahead(-40f, 200f), 90f).holdingTime = 5f),
			("timed fire", () => Trap<FixedTimedFire>(null, Ahead(40f, 150f), -90f).CurrentState = FixedTimedFire.States.Active),
			("plasma generator", () => Trap<PlasmaGenerator>(null, Ahead(0f, 150f))),
			("plasma web", () => Trap<PlasmaWeb>(null, Ahead(0f, 150f))),
			("wall", () => Trap<WallTrap>(null, Ahead(0f, 100f))),
			("predator from the side", () => Trap<PredatorFromSide>(null, Ahead(0f, 150f))),
			("predator from under", () => Trap<PredatorFromUnder>(null, Ahead(0f, 150f))),
			("homing enemy", () => Trap<HomingEnemy>(null, Ahead(-50f, 250f))),
		};
		foreach (var trap in traps) {
			using (Play p = Run()) {
				List<Bogyo> flock = Raj.boids.ToList();
				trap.put();
				p.Do("wait 5");
				Assert.True(Dead(flock) > 0, trap.name + " killed nobody");
				Assert.Equal(flock.Count - Dead(flock), Raj.boids.Count(flock.Contains));
			}
		}
		using (Play p = Run()) {
			PickupManager.Instance.pickupDict[Pickup.ePickupType.shield].PlaceToTrack(Raj.transform.position + new Vector3(0f, 0f, 60f));
			p.Do("wait 1");
			Assert.True(Shield.ShieldOn);
			List<Bogyo> flock = Raj.boids.ToList();
			Lay("TrapMines", 100f);
			Trap<PlasmaGenerator>(null, Ahead(0f, 120f));
			Trap<PlasmaWeb>(null, Ahead(0f, 250f));
			p.Do("wait 4");
			Assert.Equal(0, Dead(flock));
			Assert.True(Object.FindObjectsOfType<Mine>().Length > 0);
		}
		using (Play p = Run()) {	// mine fields switched off: a field with no sibling field stands down too
			MineField.MineFieldsEnabled = false;
			try {
				MineField field = Trap<MineField>(new GameObject("Laid").transform, Ahead(0f, 250f));
				p.Do("wait 0.2");
				Assert.False(field.gameObject.activeSelf);
			}
			finally {
				MineField.MineFieldsEnabled = true;
			}
		}
		using (Play p = Run()) {	// the laser takes a running bug that comes into its reach
			Dive(p);
			List<Bogyo> flock = Raj.boids.ToList();
			Lay("TrapLaser", -100f);
			Laser laser = Object.FindObjectsOfType<Laser>().Single();
			for (int i = 0; i < 30 && !laser.GetTarget(); i++)
				p.Do("wait 0.1");
			Assert.Contains("sound laser", p.Do("show"));
			Bogyo held = laser.GetTarget();
			Assert.True(flock.Contains(held) && held.inLaser && held.isAlive);
			p.Do("wait 2");
			Assert.True(held.Killed);
			Assert.Equal(1, Dead(flock));
		}
	}

	[Fact]
	public void TimedFireCyclesOffGrowingFullDyingAndBurnsOnlyAsFarAsItReaches()
	{
		using (Play p = Run()) {
			// riding 300 ahead of the flock, in view and out of reach
			FixedTimedFire fire = Trap<FixedTimedFire>(Mover, new Vector3(-40f, 0f, 300f), 90f);
			fire.NoTime = 1f;
			fire.AnimInTime = 2f;
			fire.ActiveTime = 1f;
			fire.AnimOutTime = 1.5f;
			p.Do("wait 0.1");
			Assert.True(fire.enabled);
			Assert.Equal(FixedTimedFire.States.No, fire.CurrentState);
			var changes = new List<(FixedTimedFire.States s, float at, bool burning)>();
			for (int i = 0; i < 400 && changes.Count < 6; i++) {
				FixedTimedFire.States s = fire.CurrentState;
				p.Do("wait 0.03");
				if (fire.CurrentState != s)
					changes.Add((fire.CurrentState, Time.time, fire.Effect.ps.isPlaying));
			}
			FixedTimedFire.States[] order = { FixedTimedFire.States.ActiveAnim, FixedTimedFire.States.Active, FixedTimedFire.States.NoAnim, FixedTimedFire.States.No, FixedTimedFire.States.ActiveAnim, FixedTimedFire.States.Active };
			Assert.Equal(order, changes.Select(c => c.s));
			float[] lasts = { 2f, 1f, 1.5f, 1f, 2f };
			for (int i = 0; i < 5; i++)
				Assert.InRange(changes[i + 1].at - changes[i].at, lasts[i] - 0.05f, lasts[i] + 0.05f);
			Assert.Equal(new[] { true, true, false, false, true, true }, changes.Select(c => c.burning));

			// brought over the flock while off: nobody burns; growing, it reaches the flock (some
			// 33 to 47 from the nozzle) only after more than half its growing time
			while (fire.CurrentState != FixedTimedFire.States.No)
				p.Do("wait 0.03");
			List<Bogyo> flock = Raj.boids.ToList();
			fire.transform.localPosition = new Vector3(-40f, 0f, 0f);
			while (fire.CurrentState == FixedTimedFire.States.No)
				p.Do("wait 0.03");
			p.Do("wait 0.9");
			Assert.Equal(0, Dead(flock));
			p.Do("wait 1.2");
			Assert.True(Dead(flock) > 0);
		}
	}

	[Fact]
	public void PlasmaGeneratorCapturesThreeFlyingBugsBlocksRunningOnesAndFreesItsCatchWhenRecycled()
	{
		using (Play p = Run()) {
			List<Bogyo> flock = Raj.boids.ToList();
			PlasmaGenerator pg = Trap<PlasmaGenerator>(Mover, Vector3.zero);
			p.Do("wait 0.5");
			Assert.Equal(3, Dead(flock));
			List<Bogyo> caught = flock.Where(b => b.Killed).ToList();
			Assert.All(caught, b => Assert.Equal(pg.killPivot, b.transform.parent));
			Assert.True(Raj.boids.Count(b => (b.transform.position - pg.transform.position).magnitude < 10f) > 0);

			// recycled by its fragment: the bugs it holds go with it
			PrefabPool.Push(Prefab<PlasmaGenerator>(), pg.gameObject);
			p.Do("wait 0.03");
			Assert.All(caught, b => Assert.False(b));

			// on the ground, below the magnet level, the reused tower only blocks
			Dive(p);
			flock = Raj.boids.ToList();
			Assert.Same(pg, Trap<PlasmaGenerator>(Mover, Vector3.zero));
			Assert.True(pg.ps.isPlaying);
			p.Do("wait 0.5");
			Assert.Equal(0, Dead(flock));
			List<Bogyo> held = flock.Where(b => b.freedom == 0.8f && b.blockedDir != Vector3.zero).ToList();
			Assert.NotEmpty(held);
			pg.transform.localPosition = new Vector3(0f, 0f, 500f);
			p.Do("wait 0.1");
			Assert.All(held, b => Assert.True(b.freedom == 1f && b.blockedDir == Vector3.zero));
		}
	}

	[Fact]
	public void WallHoldsFlyingBugsBehindItTillTheyAreLostButLetsTheFlockThroughOnTheGround()
	{
		using (Play p = Run()) {
			List<Bogyo> flock = Raj.boids.ToList();
			WallTrap wall = Trap<WallTrap>(null, Ahead(0f, 60f));
			p.Do("wait 1");
			Assert.True(Raj.transform.position.z > wall.transform.position.z + 10f);
			List<Bogyo> held = flock.Where(b => b.isAlive && Mathf.Abs(b.transform.position.z - wall.transform.position.z) < 5f).ToList();
			Assert.True(held.Count >= 3);
			p.Do("wait 1.5");
			Assert.True(Dead(held) >= 3);
		}
		using (Play p = Run()) {
			Dive(p);
			List<Bogyo> flock = Raj.boids.ToList();
			WallTrap wall = Trap<WallTrap>(null, Ahead(0f, 60f));
			p.Do("wait 1.5");
			Assert.Equal(0, Dead(flock));
			Assert.All(flock, b => Assert.True(b.transform.position.z > wall.transform.position.z));
		}
		using (Play p = Run()) {	// four times as deep, it holds them at its own back face
			List<Bogyo> flock = Raj.boids.ToList();
			WallTrap wall = Trap<WallTrap>(null, Ahead(0f, 60f));
			wall.transform.localScale = new Vector3(1f, 1f, 4f);
			p.Do("wait 0.8");
			float back = wall.transform.position.z - 8f;
			List<Bogyo> held = flock.Where(b => b.isAlive && Mathf.Abs(b.transform.position.z - back) < 20f).ToList();
			Assert.True(held.Count >= 3);
			Assert.All(held, b => Assert.InRange(b.transform.position.z - back, 0f, 5f));
		}
	}

	[Fact]
	public void InvulnerableBugsPassThroughTraps()
	{
		using (Play p = Run()) {
			List<Bogyo> flock = Raj.boids.ToList();
			Raj.SetInvulnerability(3f, 0f);
			Lay("TrapPredators", 100f);
			p.Do("wait 2.5");
			Assert.Equal(0, Dead(flock));
			p.Do("wait 1");
			Assert.All(flock, b => Assert.Equal(global::Raj.RajLayer, b.gameObject.layer));
			Lay("TrapPredators", 100f);
			p.Do("wait 2.5");
			Assert.True(Dead(flock) > 0);
		}
	}

	[Fact]
	public void LaserSetTargetHoldsABugOnTheGroundTillItDiesUnlessShieldedOrItRises()
	{
		using (Play p = Run()) {
			Dive(p);
			Laser laser = Trap<Laser>(Mover, new Vector3(-45f, -25f, 0f));
			laser.collider.enabled = false;	// out of reach: the test picks the targets
			p.Do("wait 0.1");
			Assert.False(laser.enabled);
			// rising out of the beam frees the bug and the smoke fades away
			Bogyo target = Raj.boids.Last();
			laser.SetTarget(target);
			Assert.True(target.inLaser && laser.lr.gameObject.activeSelf);
			p.Do("wait 0.7");
			Assert.NotNull(target.GetComponentInChildren<LaserSmoke>());
			p.Do("swipe 400 100 400 300 0.3", "wait 1");
			Assert.True(target.isAlive);
			Assert.False(target.inLaser);
			Assert.Equal(1f, target.freedom);
			Assert.False(laser.lr.gameObject.activeSelf);
			p.Do("wait 2.5");
			Assert.Null(target.GetComponentInChildren<LaserSmoke>());

			// held on the ground for its duration, it dies
			Dive(p);
			target = Raj.boids.Last();
			laser.SetTarget(target);
			p.Do("wait 1");
			Assert.True(target.isAlive);
			Assert.NotNull(target.GetComponentInChildren<LaserSmoke>());
			p.Do("wait 1.1");
			Assert.True(target.Killed);
			Assert.False(laser.lr.gameObject.activeSelf);
			Assert.False(laser.enabled);

			// a shield keeps the hold from ever killing
			PickupManager.Instance.pickupDict[Pickup.ePickupType.shield].UseWithoutPickup();
			target = Raj.boids.Last();
			laser.SetTarget(target);
			p.Do("wait 3");
			Assert.True(target.isAlive && target.inLaser && laser.lr.gameObject.activeSelf);
		}
	}
}
