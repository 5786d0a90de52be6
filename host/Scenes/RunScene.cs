using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;

// The run scene MapGeneratorTest: Raj's flock with its mover and camera rig, the track generator
// with its fragment prefabs, pickups, the HUD, the tutorial, light and sound. The track runs along
// +z; a fragment's content is laid out in its own space (x across, z along) and streamed in from
// the pool as the camera nears it. Traps and enemies come from RunTraps, camera rigs and toys from
// RunToys.
public static class RunScene
{
	public const float TrackWidth = 80f;

	// Layers: bugs on Raj (Invulnerability while invulnerable), coins, food, pickups and aliens on
	// Coin, traps and enemies on Default, which invulnerable bugs pass through.
	public static readonly int CoinLayer = LayerMask.NameToLayer("Coin");
	public static readonly int BugLayer = LayerMask.NameToLayer("Raj");
	public static readonly int InvulnerableLayer = LayerMask.NameToLayer("Invulnerability");
	public const int TrapLayer = 0;

	public static void Build()
	{
		int[][] apart = { new[] { BugLayer, BugLayer }, new[] { BugLayer, InvulnerableLayer }, new[] { InvulnerableLayer, InvulnerableLayer },
			new[] { CoinLayer, CoinLayer }, new[] { CoinLayer, TrapLayer }, new[] { InvulnerableLayer, TrapLayer } };
		foreach (int[] p in apart)
			Physics.IgnoreLayerCollision(p[0], p[1]);

		Audio();
		GameObject moverGo = Kit.Obj("SplineMover");
		SplineMover mover = moverGo.AddComponent<SplineMover>();
		moverGo.AddComponent<Teleporter>();
		IngameMenu menu = Hud();

		Gamelogic logic = Kit.Add<Gamelogic>("Gamelogic");
		logic.ingameMenu = menu;
		GameObject gem = Gem("Crystal");
		logic.heroCharacters = new Character[5];
		for (int id = 0; id < 5; id++) {
			logic.heroCharacters[id] = MenuScene.HeroPrefab(id);
			logic.heroCharacters[id].crystalPrefab = gem;
			logic.heroCharacters[id].gameObject.AddComponent<Teleporter>();
		}
		logic.commonCharacters = new[] { Bug("Bug1"), Bug("Bug2"), Bug("Bug3") };
		logic.coinPrefab = CoinPrefab();
		logic.foodPrefab = FoodPrefab();
		logic.alienPrefab = AlienPrefab();
		logic.bowlingBallPrefab = Kit.Prefab("BowlingBall");
		Kit.Model(logic.bowlingBallPrefab.transform, "ball");

		Raj raj = RajRig();
		MapGenerator gen = Generator(raj, mover, logic, gem);

		PickupManager pm = Kit.Add<PickupManager>("PickupManager");
		pm.defaultPickupSpawnTime = 15f;
		pm.pickupPrefabs = new Pickup[] {
			PickupPrefab<CoinMagnet>("Magnet", Pickup.ePickupType.magnet),
			PickupPrefab<Shield>("Shield", Pickup.ePickupType.shield),
			PickupPrefab<SpeedBoostPickup>("Rocket", Pickup.ePickupType.speedBoost),
			PickupPrefab<Bowling>("Bowling", Pickup.ePickupType.shoot)
		};
		((CoinMagnet)pm.pickupPrefabs[0]).EffectPrefab = Kit.Prefab("MagnetEffect");

		Tutorial tut = Kit.Add<Tutorial>("Tutorial");
		tut.fader = Kit.Anim(Kit.Obj("Fader", tut.transform), 1f, "fade");
		Kit.Anim(Kit.Add<LightEffect>("LightEffect").gameObject, 0.5f, "darkFlash");
		gen.kamuFAK = Kit.Add<KamuGrassGenerator>("Grass");
		gen.kamuFAK.grassPrefab = Kit.Prefab("GrassTuft");
		gen.kamuFAK.spacing = 100f;
		Kit.Model(gen.kamuFAK.grassPrefab.transform, "grass");
		RunToys.Build();
	}

	// ---- the flock ----

	// Raj with its mover controller, formations and effects; under it the camera rig.
	static Raj RajRig()
	{
		GameObject go = Kit.Obj("Raj");
		Raj raj = go.AddComponent<Raj>();
		go.AddComponent<MoverController>();
		go.AddComponent<TeleportManager>();
		go.AddComponent<Teleporter>();
		raj.FWD = Kit.Obj("FWD", go.transform).transform;
		raj.skillParticle = Kit.Obj("SkillParticle", go.transform);
		raj.shieldParticle = Kit.Obj("ShieldParticle", go.transform);
		raj.magnetParticle = Kit.Obj("MagnetParticle", go.transform);
		raj.rocketParticle = Kit.Obj("RocketParticle", go.transform);
		raj.heroFormation = new Transform[3];
		for (int i = 0; i < 3; i++) {
			raj.heroFormation[i] = Kit.Obj("HeroPlace" + i, go.transform).transform;
			raj.heroFormation[i].localPosition = new Vector3(i == 2 ? -6f : i * 6f, 0f, 0f);	// the leader on the centre line
		}
		// an arrow pointing ahead: the leader at its tip, the others in pairs behind
		raj.arrowFormation = new Transform[raj.maxBogyo];
		for (int i = 0; i < raj.maxBogyo; i++) {
			raj.arrowFormation[i] = Kit.Obj("ArrowPlace" + i, go.transform).transform;
			int row = (i + 1) / 2;
			raj.arrowFormation[i].localPosition = new Vector3(row * (i % 2 == 0 ? 4f : -4f), 0f, 10f - row * 5f);
		}

		Transform target = Kit.Obj("CamTarget", go.transform).transform;
		Cam cam = Kit.Add<Cam>("Cam", go.transform);
		cam.CamTarget = target;
		cam.camPoses = new[] { Pose("Cam21", target, new Vector3(0f, 35f, -70f), 20f), Pose("Cam32", target, new Vector3(0f, 15f, -50f), 8f) };
		Camera main = Kit.Add<Camera>("Main Camera", target);
		main.farClipPlane = 1500f;
		main.transform.localPosition = cam.camPoses[0].localPosition;
		cam.cointarget = Kit.Obj("CoinTarget", main.transform).transform;
		cam.cointarget.localPosition = new Vector3(-20f, 12f, 30f);
		cam.pickuptarget = Kit.Add<FixedCam>("PickupTarget", main.transform);
		return raj;
	}

	static Transform Pose(string name, Transform parent, Vector3 pos, float pitch)
	{
		Transform t = Kit.Obj(name, parent).transform;
		t.localPosition = pos;
		t.localRotation = Quaternion.Euler(pitch, 0f, 0f);
		return t;
	}

	// A common bug prefab: the character, the bug itself (Bogyo), a trigger to touch things with,
	// its model.
	static Character Bug(string name)
	{
		GameObject go = Kit.Prefab(name);
		Character c = go.AddComponent<Character>();
		c.Name = name;
		Bogyo b = go.AddComponent<Bogyo>();
		Kit.Box(go, Vector3.one * 4f, Vector3.zero, BugLayer);
		go.AddComponent<Teleporter>();
		b.visual = Kit.Obj("Visual", go.transform).transform;
		Kit.Anim(b.visual.gameObject, 1f, "idle", "fly", "run", "attack");
		Kit.Model(b.visual, "bug");
		return c;
	}

	// ---- the track ----

	static MapGenerator Generator(Raj raj, SplineMover mover, Gamelogic logic, GameObject gem)
	{
		List<MapFragment> easy = new List<MapFragment>(), hard = new List<MapFragment>(), tutorial = new List<MapFragment>();
		GameObject coin = logic.coinPrefab, food = logic.foodPrefab;

		MapFragment start = Fragment("Start", 200f, 0f, 100f);
		Coins(start, coin, 0f, 60f, 6, 12f);
		Place(start, gem, new Vector3(0f, 0f, 140f));
		Place(start, food, new Vector3(0f, 0f, 175f));

		MapFragment f = Fragment("EasyCoins", 300f, 50f, 50f);
		Coins(f, coin, 0f, 60f, 8, 12f);
		Coins(f, coin, -20f, 180f, 6, 12f);
		Coins(f, coin, 20f, 180f, 6, 12f);
		easy.Add(f);
		f = Fragment("EasyFood", 300f, 50f, 50f);
		Coins(f, coin, 0f, 60f, 6, 12f);
		Place(f, food, new Vector3(0f, 0f, 150f));
		Coins(f, coin, 0f, 190f, 6, 12f);
		easy.Add(f);
		f = Fragment("EasyAliens", 300f, 50f, 50f);
		Coins(f, coin, 0f, 60f, 6, 12f);
		Aliens(f, new Vector3(-5f, 0f, 150f), new Vector3(5f, 0f, 350f));
		Aliens(f, new Vector3(15f, 0f, 200f), new Vector3(-5f, 0f, 400f));
		easy.Add(f);
		f = Fragment("EasyGem", 300f, 50f, 50f);
		Coins(f, coin, 0f, 60f, 6, 12f);
		Place(f, gem, new Vector3(0f, 0f, 150f));
		Coins(f, coin, 0f, 180f, 6, 12f);
		easy.Add(f);
		easy.Add(Crossroads(coin, gem));

		f = Fragment("HardZigzag", 300f, 30f, 30f);
		for (int i = 0; i < 4; i++)
			Coins(f, coin, i % 2 == 0 ? -20f : 20f, 40f + i * 60f, 4, 12f);
		Place(f, food, new Vector3(0f, 0f, 270f));
		hard.Add(f);
		f = Fragment("HardAliens", 300f, 30f, 30f);
		Coins(f, coin, 0f, 40f, 6, 12f);
		for (int i = 0; i < 3; i++)
			Aliens(f, new Vector3(-20f + i * 20f, 0f, 120f + i * 40f), new Vector3(0f, 0f, 320f + i * 40f));
		hard.Add(f);
		f = Fragment("HardFood", 300f, 30f, 30f);
		Place(f, food, new Vector3(-20f, 0f, 100f));
		Place(f, food, new Vector3(20f, 0f, 200f));
		Coins(f, coin, 0f, 120f, 6, 12f);
		hard.Add(f);

		f = Fragment("TutorialSteer", 300f, 50f, 50f);
		Coins(f, coin, -20f, 60f, 6, 12f);
		Coins(f, coin, 20f, 180f, 6, 12f);
		tutorial.Add(f);
		f = Fragment("TutorialFood", 300f, 50f, 50f);
		Place(f, food, new Vector3(0f, 0f, 150f));
		tutorial.Add(f);
		f = Fragment("TutorialAlien", 300f, 50f, 50f);
		Aliens(f, new Vector3(-10f, 0f, 150f), new Vector3(0f, 0f, 350f));
		tutorial.Add(f);

		RunTraps.Build(logic, hard, tutorial);

		MapGenerator gen = Kit.Add<MapGenerator>("MapGenerator");
		gen.raj = raj;
		gen.MinSaveZoneDist = 3000;
		gen.MaxSaveZoneDist = 4500;
		gen.StartFragment = start;
		gen.EasyFragments = easy.ToArray();
		gen.HardFragments = hard.ToArray();
		gen.RelaxFragments = new[] { Fragment("Relax25", 25f, 0f, 0f), Fragment("Relax50", 50f, 0f, 0f), Fragment("Relax100", 100f, 0f, 0f), Fragment("Relax200", 200f, 0f, 0f) };
		f = Fragment("Win1", 150f, 0f, 50f);
		Coins(f, coin, 0f, 20f, 10, 12f);
		MapFragment win2 = Fragment("Win2", 150f, 0f, 50f);
		Coins(win2, coin, -15f, 20f, 10, 12f);
		gen.WinFragments = new[] { f, win2 };
		gen.SaveFragments = new[] { Fragment("SaveZone", 200f, 0f, 100f) };
		gen.TutorialSequence = tutorial.ToArray();
		gen.gameObject.AddComponent<SplineComposer>().mover = mover;
		FragmentBasedAlgorithmParam param = gen.gameObject.AddComponent<FragmentBasedAlgorithmParam>();
		string[] names = System.Enum.GetNames(typeof(FragmentDifficulty));
		int[] counts = { 1, 8, 12, 1000, 1000, 1000, 1000, 1000 };
		param.DifficultySettings = new DifficultyTable[names.Length];
		for (int i = 0; i < names.Length; i++)
			param.DifficultySettings[i] = new DifficultyTable { Name = names[i], FragmentCount = counts[i] };
		return gen;
	}

	// A fragment prefab: a straight spline of the given length along z (a node every 25 units, each
	// facing +z), its path renderers and an empty content list. Entrance and exit are the calm
	// lengths at its ends that the states count before they put a relax piece between fragments.
	public static MapFragment Fragment(string name, float length, float entrance, float exit)
	{
		GameObject go = Kit.Prefab(name);
		MapFragment mf = go.AddComponent<MapFragment>();
		mf.lengthOfEntrance = entrance;
		mf.lengthOfExit = exit;
		Spline s = go.AddComponent<Spline>();
		s.width = TrackWidth;
		Nodes(s, Vector3.zero, Vector3.forward * length);
		s.path_renderer = Kit.Model(go.transform, "path");
		s.pathEdge_renderer = Kit.Model(go.transform, "pathEdge");
		CachedFragment cf = go.AddComponent<CachedFragment>();
		cf.posList = new List<Vector3>();
		cf.rotList = new List<Quaternion>();
		cf.scaleList = new List<Vector3>();
		return mf;
	}

	// Nodes from a to b (fragment space), about every 25 units, each facing +z.
	static void Nodes(Spline s, Vector3 a, Vector3 b)
	{
		int n = System.Math.Max(1, (int)System.Math.Round((b.z - a.z) / 25f));
		for (int i = 0; i <= n; i++) {
			SplineNode node = Kit.Add<SplineNode>("Node" + i, s.transform);
			node.transform.localPosition = Vector3.Lerp(a, b, (float)i / n);
			node.transform.localRotation = Quaternion.Euler(0f, -90f, 0f);
			s.nodes.Add(node);
		}
	}

	// A crossroads: the track forks after 150 units into a left and a right branch of 100 that
	// drift 45 apart; the side the flock is on there picks the branch. Coins lie on the left one,
	// a gem on the right one.
	static MapFragment Crossroads(GameObject coin, GameObject gem)
	{
		MapFragment f = Fragment("Crossroads", 150f, 50f, 50f);
		f.GetComponent<Spline>().SplineType = Spline.eType.crossEnter;
		for (int side = -1; side <= 1; side += 2) {
			Spline exit = Kit.Add<Spline>(side < 0 ? "ExitLeft" : "ExitRight", f.transform);
			exit.SplineType = side < 0 ? Spline.eType.crossExitLeft : Spline.eType.crossExitRight;
			Nodes(exit, new Vector3(side * 5f, 0f, 150f), new Vector3(side * 45f, 0f, 250f));
		}
		Coins(f, coin, 0f, 50f, 4, 12f);
		Coins(f, coin, -35f, 200f, 4, 12f);
		Place(f, gem, new Vector3(35f, 0f, 220f));
		return f;
	}

	// Adds a pooled instance of prefab at pos (fragment space) to the fragment's content, kept in
	// order of z as the fragment streams it in.
	public static void Place(MapFragment f, GameObject prefab, Vector3 pos)
	{
		CachedFragment cf = f.GetComponent<CachedFragment>();
		int i = cf.posList.Count;
		while (i > 0 && cf.posList[i - 1].z > pos.z)
			i--;
		cf.Prefabs.Insert(i, prefab);
		cf.posList.Insert(i, pos);
		cf.rotList.Insert(i, Quaternion.identity);
		cf.scaleList.Insert(i, Vector3.one);
	}

	// A row of count coins along z at x, step apart, from z.
	public static void Coins(MapFragment f, GameObject coin, float x, float z, int count, float step)
	{
		for (int i = 0; i < count; i++)
			Place(f, coin, new Vector3(x, 0f, z + i * step));
	}

	// An alien path from a to b (fragment space) in the fragment's content; the path takes its alien
	// from the pool when the fragment streams it in.
	public static void Aliens(MapFragment f, Vector3 a, Vector3 b)
	{
		AlienWaypoints aw = Kit.Prefab("AlienPath").AddComponent<AlienWaypoints>();
		Place(f, aw.gameObject, Vector3.zero);
		aw.waypoints = new Transform[2];
		for (int i = 0; i < 2; i++) {
			aw.waypoints[i] = Kit.Obj("Waypoint" + i, aw.transform).transform;
			aw.waypoints[i].position = i == 0 ? a : b;
			aw.waypoints[i].localScale = new Vector3(3f, 1f, 1f);
		}
	}

	// ---- track content ----

	// A prefab named name carrying T in a trigger box of edge size on layer.
	static T Item<T>(string name, float size, int layer = 0) where T : Component
	{
		GameObject go = Kit.Prefab(name);
		T c = go.AddComponent<T>();
		Kit.Box(go, Vector3.one * size, Vector3.zero, layer);
		return c;
	}

	static GameObject CoinPrefab()
	{
		Coin c = Item<Coin>("Coin", 6f);
		c.coinType = Coin.eCoinType.coin;
		Kit.Model(Kit.Obj("Visual", c.transform).transform, "coin");
		return c.gameObject;
	}

	static GameObject Gem(string name)
	{
		Coin c = Item<Coin>(name, 6f);
		c.coinType = Coin.eCoinType.gem;
		Transform v = Kit.Obj("Visual", c.transform).transform;
		Kit.Anim(Kit.Model(v, "gem").gameObject, 1f, "spin");
		return c.gameObject;
	}

	static GameObject FoodPrefab()
	{
		Food food = Item<Food>("Food", 8f, CoinLayer);
		food.visualAnimation = Kit.Anim(Kit.Obj("Cube", food.transform), 1f, "hover");
		Kit.Model(food.visualAnimation.transform, "cube");
		food.ps = Kit.Add<ParticleSystem>("Burst", food.transform);
		return food.gameObject;
	}

	static GameObject AlienPrefab()
	{
		Alien a = Item<Alien>("Alien", 8f, CoinLayer);
		a.visual = Kit.Obj("Visual", a.transform).transform;
		a.anims = Kit.Anim(a.visual.gameObject, 1f, "idle", "run1", "run2", "killed");
		Kit.Model(a.visual, "alien");
		a.killerPivot = Kit.Obj("KillerPivot", a.transform).transform;
		a.killerPivot.localPosition = new Vector3(0f, 2f, -3f);
		a.goldMaterial = Kit.Mat("gold");
		a.goldenCoinRewards = new[] { 5, 10, 25 };
		a.goldenCoinProbabilityParams = new[] { 0.6f, 0.9f, 1f };
		return a.gameObject;
	}

	static Pickup PickupPrefab<T>(string name, Pickup.ePickupType type) where T : Pickup
	{
		T p = Item<T>(name, 8f, CoinLayer);
		p.PickupType = type;
		p.DefaultDuration = 10f;
		p.DefaultCoinNumberForAbility = 40;
		Kit.Model(Kit.Anim(Kit.Obj("Visual", p.transform), 1f, "float").transform, name);
		return p;
	}

	// ---- the HUD ----

	// The HUD on the GUI camera: pause menu, save-me panel, labels, pickup timers, the ability
	// button and the icons of the active pre-run boosters.
	static IngameMenu Hud()
	{
		GameObject go = Kit.Obj("GUI Camera");
		go.AddComponent<Camera>().depth = 1f;
		IngameMenu m = go.AddComponent<IngameMenu>();
		Transform t = go.transform;
		m.pauseButton = Kit.Button("PauseButton", t, "II");
		m.pauseMenu = Kit.Obj("PauseMenu", t);
		m.resumeButton = Kit.Button("ResumeButton", m.pauseMenu.transform, "Resume");
		m.quitButton = Kit.Button("QuitButton", m.pauseMenu.transform, "Quit");
		m.saveMePanel = Kit.Obj("SaveMePanel", t);
		m.SaveMeButton = Kit.Button("SaveMeButton", m.saveMePanel.transform, "Save me");
		m.saveMeTimeLabel = Kit.Label("SaveMeTime", m.saveMePanel.transform);
		m.saveMePriceLabel = Kit.Label("SaveMePrice", m.saveMePanel.transform);
		m.respawnIcon = Kit.Label("RespawnIcon", t, "respawn").gameObject;
		m.speedLabel = Kit.Label("Speed", t);
		m.coinsLabel = Kit.Label("Coins", t);
		m.gemsLabel = Kit.Label("Gems", t);
		m.scoreMultiplierLabel = Kit.Label("ScoreMultiplier", t);
		m.nextSaveZoneLabel = Kit.Label("NextSaveZone", t);
		m.infoLabel = Kit.Label("Info", t);
		m.countdownLabel = Kit.Label("Countdown", t);
		m.leaderLabel = Kit.Label("Leader", t);
		m.popupLabel = Kit.Label("Popup", t);

		m.pickupGUI = Kit.Add<PickupGUI>("PickupGUI", t);
		m.pickupGUI.transform.localPosition = new Vector3(350f, 200f, 10f);
		m.pickupGUI.shield = Bar("ShieldTime", m.pickupGUI.transform);
		m.pickupGUI.magnet = Bar("MagnetTime", m.pickupGUI.transform);
		m.pickupGUI.rocket = Bar("RocketTime", m.pickupGUI.transform);
		m.pickupGUI.shoot = Bar("ShootTime", m.pickupGUI.transform);
		m.pickupAbilityGUI = Kit.Add<PickupAbilityGUI>("PickupAbilityGUI", t);
		m.pickupAbilityGUI.button = Kit.Button("AbilityButton", m.pickupAbilityGUI.transform);
		m.pickupAbilityGUI.progressbar = Bar("AbilityFill", m.pickupAbilityGUI.transform);

		IngameBoostersGUI b = Kit.Add<IngameBoostersGUI>("IngameBoostersGUI", t);
		b.startPos = Kit.Obj("StartPos", b.transform).transform;
		b.headStartIcon = Kit.Label("HeadStartIcon", b.transform, "head start").gameObject;
		b.goldenAlienIcon = Kit.Label("GoldenAlienIcon", b.transform, "golden alien").gameObject;
		b.tripleCoinIcon = Kit.Label("TripleCoinIcon", b.transform, "coins x3").gameObject;
		b.scoreBoostIcon = Kit.Label("ScoreBoostIcon", b.transform, "score boost").gameObject;
		b.powerupBoostIcon = Kit.Label("PowerupBoostIcon", b.transform, "power-up boost").gameObject;
		b.relayHeroIcon = Kit.Label("RelayHeroIcon", b.transform, "relay hero").gameObject;
		return m;
	}

	// A circular progress bar whose label (named name) shows its fill.
	static CircularProgressbar Bar(string name, Transform parent)
	{
		CircularProgressbar bar = Kit.Add<CircularProgressbar>(name + "Bar", parent);
		bar.label = Kit.Label(name, bar.transform);
		return bar;
	}

	// ---- small parts ----

	// The sounds of a run, one SoundEffect per AudioManager.SFX with a silent clip; flap and run
	// loop while the flock flies or runs.
	static void Audio()
	{
		Transform t = Kit.Add<AudioManager>("AudioManager").transform;
		foreach (AudioManager.SFX sfx in System.Enum.GetValues(typeof(AudioManager.SFX))) {
			bool loop = sfx == AudioManager.SFX.flap || sfx == AudioManager.SFX.run || sfx == AudioManager.SFX.music;
			Kit.Sfx(t, sfx, loop ? 30f : sfx == AudioManager.SFX.stash ? 2f : 0.5f).singleton = loop;
		}
	}
}
