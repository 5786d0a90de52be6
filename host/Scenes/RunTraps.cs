using System.Collections.Generic;
using UnityEngine;

// The traps and enemies of the run scene (R7), each a pooled prefab placed in a fragment like any
// other content. Fragment space: x across the track (-40..40), z along it, y 0 the flying height and
// -25 the ground. Traps sit on RunScene.TrapLayer (Default), which coins ignore and invulnerable bugs
// pass through; their colliders are triggers kept apart from each other, so only bugs touch them.
public static class RunTraps
{
	// Trap fragments go to hard (medium and hard stretches), a fire task to the tutorial; the UFO
	// that plants the mines is logic.UFO_prefab.
	public static void Build(Gamelogic logic, List<MapFragment> hard, List<MapFragment> tutorial)
	{
		GameObject coin = logic.coinPrefab;
		logic.UFO_prefab = Ufo();

		// two alternative mine fields: the one with the higher roll plants, the other stands down
		MapFragment f = RunScene.Fragment("TrapMines", 300f, 30f, 30f);
		RunScene.Place(f, MineField(-25f, 0f), new Vector3(0f, 0f, 150f));
		RunScene.Place(f, MineField(0f, 25f), new Vector3(0f, 0f, 150f));
		RunScene.Coins(f, coin, 0f, 40f, 6, 12f);
		hard.Add(f);

		f = RunScene.Fragment("TrapFire", 300f, 30f, 30f);
		Place(f, Flamer(), new Vector3(-40f, 0f, 90f), 90f);
		RunScene.Coins(f, coin, 25f, 60f, 6, 12f);
		Place(f, TimedFire(), new Vector3(40f, 0f, 210f), -90f);
		RunScene.Coins(f, coin, -25f, 180f, 6, 12f);
		hard.Add(f);

		f = RunScene.Fragment("TrapPlasma", 300f, 30f, 30f);
		RunScene.Place(f, PlasmaGenerator(), new Vector3(-15f, 0f, 90f));
		RunScene.Place(f, PlasmaWeb(), new Vector3(22f, 0f, 210f));
		RunScene.Coins(f, coin, -25f, 180f, 6, 12f);
		hard.Add(f);

		f = RunScene.Fragment("TrapWalls", 300f, 30f, 30f);
		GameObject wall = Wall();
		RunScene.Place(f, wall, new Vector3(-20f, 0f, 100f));
		RunScene.Place(f, wall, new Vector3(20f, 0f, 220f));
		hard.Add(f);

		f = RunScene.Fragment("TrapPredators", 300f, 30f, 30f);
		RunScene.Place(f, PredatorSide(), new Vector3(0f, 0f, 100f));
		RunScene.Place(f, PredatorUnder(), new Vector3(20f, 0f, 220f));
		RunScene.Coins(f, coin, -25f, 180f, 6, 12f);
		hard.Add(f);

		f = RunScene.Fragment("TrapHoming", 300f, 30f, 30f);
		RunScene.Place(f, Homing(), new Vector3(-50f, 0f, 150f));
		RunScene.Coins(f, coin, 0f, 60f, 6, 12f);
		hard.Add(f);

		f = RunScene.Fragment("TrapLaser", 300f, 30f, 30f);
		RunScene.Place(f, Laser(), new Vector3(-45f, -25f, 150f));
		RunScene.Coins(f, coin, 0f, 100f, 8, 12f);
		hard.Add(f);

		f = RunScene.Fragment("TutorialFire", 300f, 50f, 50f);
		Place(f, TimedFire(), new Vector3(-40f, 0f, 150f), 90f);
		RunScene.Coins(f, coin, 20f, 120f, 6, 12f);
		tutorial.Add(f);
	}

	// Places prefab at pos turned yaw degrees about y (its local z then points across the track).
	static void Place(MapFragment f, GameObject prefab, Vector3 pos, float yaw)
	{
		RunScene.Place(f, prefab, pos);
		CachedFragment cf = f.GetComponent<CachedFragment>();
		cf.rotList[cf.posList.LastIndexOf(pos)] = Quaternion.Euler(0f, yaw, 0f);
	}

	// ---- the UFO and its mines ----

	static GameObject Ufo()
	{
		GameObject go = Kit.Prefab("UFO");
		UFO u = go.AddComponent<UFO>();
		go.AddComponent<Teleporter>();
		Kit.Model(go.transform, "ufo");
		u.szirena = Kit.Add<ParticleSystem>("Siren", go.transform);
		u.szirena.playOnAwake = false;
		u.minePivot = Kit.Obj("MinePivot", go.transform).transform;
		u.minePivot.localPosition = new Vector3(0f, -3f, 0f);
		u.ray = Kit.Obj("Ray", go.transform);
		Kit.Model(u.ray.transform, "ray");
		u.minePrefab = Mine();
		return go;
	}

	// A mine hanging at flying height: its trigger, the blast, and the body under its visual.
	static GameObject Mine()
	{
		GameObject go = Kit.Prefab("Mine");
		Mine m = go.AddComponent<Mine>();
		go.AddComponent<Teleporter>();
		Kit.Box(go, new Vector3(8f, 8f, 8f), Vector3.zero, RunScene.TrapLayer);
		m.ps = Burst("Blast", go.transform);
		m.visual = Kit.Obj("Visual", go.transform).transform;
		m.mineIdle = Kit.Anim(m.visual.gameObject, 1f, "mineIdle");
		Kit.Model(Kit.Obj("Body", m.visual).transform, "mine");
		return m.gameObject;
	}

	// A field whose plant points lie in two rows across x from x1 to x2; the UFO comes in once the
	// flock is 100 units past the start point 200 units before the field.
	static GameObject MineField(float x1, float x2)
	{
		GameObject go = Kit.Prefab("MineField");
		MineField mf = go.AddComponent<MineField>();
		mf.ufoStartPos = Kit.Obj("UfoStart", go.transform).transform;
		mf.ufoStartPos.localPosition = new Vector3(0f, 40f, -200f);
		mf.bombs = new List<Transform>();
		for (int row = 0; row < 2; row++)
			for (float x = x1; x <= x2; x += 12.5f) {
				Transform b = Kit.Obj("Bomb", go.transform).transform;
				b.localPosition = new Vector3(x, 0f, row * 40f);
				mf.bombs.Add(b);
			}
		return go;
	}

	// ---- fire ----

	// Fire from the track side along local z, 50 long, reaching both heights; it starts when seen.
	static GameObject Flamer()
	{
		GameObject go = Jet("Flamer");
		Flamer fl = go.AddComponent<Flamer>();
		fl.ps = Burst("Flames", go.transform);
		fl.effectPivot = Kit.Obj("Nozzle", go.transform).transform;
		return go;
	}

	// Timed fire from the track side along local z: off, growing, full, dying, from a random start.
	static GameObject TimedFire()
	{
		GameObject go = Jet("FixedTimedFire");
		FixedTimedFire ft = go.AddComponent<FixedTimedFire>();
		ft.enabled = false;
		ft.CurrentState = FixedTimedFire.States.Random;
		ft.EffectPivot = Kit.Obj("Nozzle", go.transform).transform;
		ft.Effect = Kit.Add<FixedTimeFireTrapEffectController>("Effect", go.transform);
		ft.Effect.ps = Burst("Flames", ft.Effect.transform);
		return go;
	}

	// A fire nozzle whose model tells a ScriptEnabler when it is seen, with the flame's box.
	static GameObject Jet(string name)
	{
		GameObject go = Kit.Prefab(name);
		go.AddComponent<MeshRenderer>().material = Kit.Mat(name);
		go.AddComponent<ScriptEnabler>();
		Kit.Box(go, new Vector3(16f, 40f, 50f), new Vector3(0f, -10f, 25f), RunScene.TrapLayer);
		return go;
	}

	// ---- plasma ----

	// A tower: a bug below its magnet level bumps into it, one above is pulled in and dies (three
	// at most).
	static GameObject PlasmaGenerator()
	{
		GameObject go = Kit.Prefab("PlasmaGenerator");
		PlasmaGenerator pg = go.AddComponent<PlasmaGenerator>();
		go.layer = RunScene.TrapLayer;
		CapsuleCollider c = go.AddComponent<CapsuleCollider>();
		c.isTrigger = true;
		c.radius = 8f;
		c.height = 50f;
		c.center = new Vector3(0f, -5f, 0f);
		Kit.Model(go.transform, "plasmaGenerator");
		pg.killPivot = Kit.Obj("KillPivot", go.transform).transform;
		pg.killPivot.localPosition = new Vector3(0f, 15f, 0f);
		pg.magnetLevel = Kit.Obj("MagnetLevel", go.transform).transform;
		pg.magnetLevel.localPosition = new Vector3(0f, -12f, 0f);
		pg.ps = Burst("Plasma", go.transform);
		pg.plate = Kit.Obj("Plate", go.transform).transform;
		Kit.Model(pg.plate, "plate");
		return go;
	}

	// A web 30 wide that opens as the flock nears and locks up to three bugs in plasma cubes.
	static GameObject PlasmaWeb()
	{
		GameObject go = Kit.Prefab("PlasmaWeb");
		PlasmaWeb w = go.AddComponent<PlasmaWeb>();
		Kit.Box(go, new Vector3(30f, 40f, 4f), new Vector3(0f, -10f, 0f), RunScene.TrapLayer);
		w.animated = Kit.Anim(Kit.Obj("Web", go.transform), 1f, "PokIdle", "PokFeszit");
		w.armature = Kit.Obj("Armature", w.animated.transform).transform;
		for (int i = 0; i < 4; i++)
			Kit.Obj("Bone", Kit.Obj("Bone", w.armature).transform);
		Kit.Model(w.animated.transform, "web");
		w.plasmaCubePrefab = Kit.Prefab("PlasmaCube");
		Kit.Model(w.plasmaCubePrefab.transform, "plasmaCube");
		return go;
	}

	// ---- walls ----

	// Half the track wide, ground to flying height: a flying bug is held behind it and lost once
	// out of sight; a flock on the ground (or boost-flying) gets through.
	static GameObject Wall()
	{
		GameObject go = Kit.Prefab("WallTrap");
		go.AddComponent<WallTrap>();
		Kit.Box(go, new Vector3(40f, 40f, 4f), new Vector3(0f, -10f, 0f), RunScene.TrapLayer);
		Kit.Model(go.transform, "wall");
		return go;
	}

	// ---- predators ----

	// Springs when a bug crosses its trigger 15 before it: a jaw sweeps across the track at flying
	// height and back and eats what it touches; a flock on the ground passes under.
	static GameObject PredatorSide()
	{
		GameObject go = Predator<PredatorFromSide>("PredatorFromSide");
		PredatorFromSide p = go.GetComponent<PredatorFromSide>();
		p.TriggerPrefab = AmbushTrigger();
		p.EffectPrefab = Jaw(new Vector3(20f, 20f, 16f), Vector3.zero);
		p.AttackFrom = new Vector3(-60f, 0f, 0f);
		p.AttackTo = new Vector2(60f, 0f);
		return go;
	}

	// The same from below: a jaw 24 wide rises from the ground to flying height and drops back.
	static GameObject PredatorUnder()
	{
		GameObject go = Predator<PredatorFromUnder>("PredatorFromUnder");
		PredatorFromUnder p = go.GetComponent<PredatorFromUnder>();
		p.TriggerPrefab = AmbushTrigger();
		p.EffectPrefab = Jaw(new Vector3(24f, 30f, 16f), Vector3.zero);
		return go;
	}

	// A predator's root: no children of its own (its Awake clears them), a kinematic body that
	// gathers its trigger's and jaw's contacts.
	static GameObject Predator<T>(string name) where T : Component
	{
		GameObject go = Kit.Prefab(name);
		go.AddComponent<T>();
		Rigidbody r = go.AddComponent<Rigidbody>();
		r.isKinematic = true;
		r.useGravity = false;
		return go;
	}

	static Collider AmbushTrigger()
	{
		GameObject go = Kit.Prefab("AmbushTrigger");
		return Kit.Box(go, new Vector3(80f, 40f, 10f), new Vector3(0f, -10f, -15f), RunScene.TrapLayer);
	}

	static GameObject Jaw(Vector3 size, Vector3 center)
	{
		GameObject go = Kit.Prefab("Jaw");
		Kit.Box(go, size, center, RunScene.TrapLayer);
		Kit.Model(go.transform, "jaw");
		return go;
	}

	// ---- homing enemy ----

	// A turret beside the track: when a bug crosses a line 150 before it, it aims at one, sends the
	// missile after it and blasts every bug within 15 three seconds later.
	static GameObject Homing()
	{
		GameObject go = Kit.Prefab("HomingEnemy");
		Kit.Box(go, new Vector3(80f, 40f, 10f), new Vector3(50f, -10f, -150f), RunScene.TrapLayer);
		HomingEnemy h = go.AddComponent<HomingEnemy>();
		h.visual = Kit.Obj("Visual", go.transform).transform;
		Kit.Model(h.visual, "turret");
		h.missile = Burst("Missile", go.transform).transform;
		Burst("Blast", h.missile);
		Kit.Model(h.missile, "missile");
		h.missile.gameObject.SetActive(false);
		return go;
	}

	// ---- laser ----

	// A ground turret: a bug running into its reach across the track (Bogyo.OnTriggerEnter calls
	// SetTarget) is held on the ground in its beam for two seconds and killed
	// (smoking after half a second); a shield resets the hold, rising out of the beam frees the bug.
	static GameObject Laser()
	{
		GameObject go = Kit.Prefab("Laser");
		Kit.Box(go, new Vector3(100f, 30f, 20f), new Vector3(45f, 0f, 0f), RunScene.TrapLayer);
		Laser l = go.AddComponent<Laser>();
		Kit.Model(go.transform, "laserTurret");
		l.pivot = Kit.Obj("Pivot", go.transform).transform;
		l.pivot.localPosition = new Vector3(0f, 3f, 2f);
		l.lr = Kit.Add<LineRenderer>("Beam", go.transform);
		l.lr.material = Kit.Mat("beam");
		l.lr.gameObject.SetActive(false);
		l.smokePrefab = Kit.Prefab("LaserSmoke");
		l.smokePrefab.AddComponent<ParticleSystem>();
		l.smokePrefab.AddComponent<LaserSmoke>();
		return go;
	}

	// ---- small parts ----

	// A particle effect named name that waits to be played.
	static ParticleSystem Burst(string name, Transform parent)
	{
		ParticleSystem ps = Kit.Add<ParticleSystem>(name, parent);
		ps.playOnAwake = false;
		return ps;
	}
}
