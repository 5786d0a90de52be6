/*
 * Plays whole runs through the Play host. Player builds a returning player's seed and reseeds
 * Gamelogic.random. Begin taps from the menu through the booster menu into the run scene. Each
 * test then advances time with `wait`, steers with swipes, tilts and touches, and reads labels
 * through Shown and counters through Stat. The static properties Raj, X, Centre and Heroes read
 * the live Raj singleton, so they mean something only after Begin. The last group of tests builds
 * a StateMachine over a fake provider, which checks fragment choice without a run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The run jobs R1-R6 and R8-R12, played through the host from the booster menu, then the rules a
// run rests on. The track is drawn from Gamelogic.random, seeded here so every run is the same.
public class RunTests
{
	// A returning player (tutorial done unless the seed says otherwise; Buzz leading, Scout behind,
	// coins to spend) on a fixed track.
	static Play Player(params object[] seed)
	{
		// The returning player's keys come first and the caller's seed pairs are appended after
		// them.
		List<object> s = new List<object>(Play.Returning("Coins", 100000));
		s.AddRange(seed);
		// The default is added only when the caller's seed does not name the key, so
		// Player("settings_tutorial", 1) keeps the tutorial on.
		if (!s.Contains("settings_tutorial"))
			s.AddRange(new object[] { "settings_tutorial", 0 });
		Play p = new Play(s.ToArray());
		// A test that needs another track overwrites this after Player returns and before Begin,
		// as R2 does with 7 and R5 and R6 do with 20.
		Gamelogic.random = new System.Random(2);
		return p;
	}

	// From the main menu: the booster menu, the named boosters bought, start (the control-scheme
	// choice when the tutorial is on), then the run's first second.
	static string Begin(Play p, params string[] buy)
	{
		// The first wait lets the main menu come up before the first tap. The whole list goes to a
		// single Do call and runs in order.
		List<string> c = new List<string> { "wait 1", "tap PlayBtn", "wait 1" };
		foreach (string b in buy)
			c.Add("tap " + b + "Btn");
		c.Add("tap BoosterStartBtn");
		// The flag is read when Begin is called. Only a tutorial run gets the scheme choice, and
		// SlideBtn answers it.
		if (UserStats.settings_tutorial == 1)
			c.AddRange(new[] { "wait 1", "tap SlideBtn" });
		c.Add("wait 1");
		string s = p.Do(c.ToArray());
		Assert.Equal("MapGeneratorTest", EngineDriver.CurrentScene);
		return s;
	}

	// The text of a label or button as `show` prints it, or null when it is not shown.
	static string Shown(Play p, string name)
	{
		// A `show` line reads kind, name, then text. Splitting into at most three parts keeps
		// spaces inside the text, so `label Speed "80"` gives 80 once the quotes are trimmed.
		// Lines with fewer words are skipped, and the first match wins.
		foreach (string line in p.Do("show").Split('\n')) {
			string[] w = line.Split(new[] { ' ' }, 3);
			if (w.Length == 3 && (w[0] == "label" || w[0] == "button") && w[1] == name)
				return w[2].Trim('"');
		}
		return null;
	}

	/// <summary>
	/// The invariant culture makes "350.5" parse the same on any machine locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

	// Runs whole seconds until the condition holds (false after max seconds).
	static bool WaitFor(Play p, System.Func<bool> cond, int max)
	{
		// The condition is checked before each wait, so one that already holds costs no time. The
		// final check is the result, after at most max seconds.
		for (int i = 0; i < max && !cond(); i++)
			p.Do("wait 1");
		return cond();
	}

	// On the track seeded 20, runs through its first crossroads and swipes the flock back to the
	// centre line of the branch taken, as a player keeps it on the track.
	static void ThroughCrossroads(Play p)
	{
		Assert.True(WaitFor(p, () => MapGenerator.Instance.Current.name == "Crossroads(Clone)", 15));
		// The loop advances in 0.1 s steps, for up to 10 s, until the flock is off the crossroads
		// piece.
		for (int i = 0; i < 100 && MapGenerator.Instance.Current.name == "Crossroads(Clone)"; i++)
			p.Do("wait 0.1");
		// The flock gets up to ten corrections of a 20-pixel swipe and half a second each, until
		// it is within 4 of the centre line. Centre above X means the flock is left of centre, so
		// the swipe goes right.
		for (int i = 0; i < 10 && Mathf.Abs(Centre - X) > 4f; i++)
			p.Do(Centre > X ? "swipe 400 240 420 240 0.1" : "swipe 400 240 380 240 0.1", "wait 0.5");
	}

	/// <summary>
	/// The property shares the type's name, so the type itself is reached through global::.
	/// </summary>
	static Raj Raj { get { return global::Raj.Instance; } }
	static float X { get { return Raj.mc.mover.transform.position.x; } }
	static float Centre { get { return (SplineMover.leftX + SplineMover.rightX) / 2f; } }
	/// <summary>
	/// Each read builds a new list, so KillHeroes can kill the bugs while walking over it.
	/// </summary>
	static List<Bogyo> Heroes { get { return Raj.boids.Where(b => b.character.isHero).ToList(); } }

	static void KillHeroes()
	{
		foreach (Bogyo b in Heroes)
			b.killBogyo(Bogyo.KillType.fallDown);
	}

	[Fact]
	public void R1_RunStartsTrackGrowsSpeedRampsPassedPiecesRecycledWorldRecentres()
	{
		using (Play p = Player()) {
			Begin(p);
			Assert.True(Heroes.Count >= 1);
			// A run starts at speed 80. After the 43 s below it must be above 90.
			Assert.Equal(80, int.Parse(Shown(p, "Speed")));
			Assert.Equal("Start(Clone)", MapGenerator.Instance.Current.name);
			p.Do("wait 3");
			Assert.Matches("^[0-9]+m$", Shown(p, "NextSaveZone"));
			HashSet<string> pieces = new HashSet<string>();
			HashSet<States> ahead = new HashSet<States>();
			float maxZ = 0f;
			// The loop samples once a second for 43 s. It records the piece under the flock, the
			// state that made the newest piece ahead, and the farthest z the flock reached.
			for (int i = 0; i < 43; i++) {
				p.Do("wait 1");
				pieces.Add(MapGenerator.Instance.Current.name.Replace("(Clone)", ""));
				ahead.Add(((CachedFragment)MapGenerator.Instance.LastGeneratedFragment).CreatedBy.Type);
				maxZ = Mathf.Max(maxZ, Raj.transform.position.z);
			}
			// All four states must have made pieces ahead within those seconds, so the track
			// reaches Medium.
			Assert.Superset(new HashSet<States> { States.Easy, States.Relax, States.Win, States.Medium }, ahead);
			Assert.Contains(pieces, n => n.StartsWith("Easy"));
			Assert.Contains(pieces, n => n.StartsWith("Relax"));
			Assert.True(int.Parse(Shown(p, "Speed")) > 90);
			Assert.True(F(p.Stat("SessionDistance")) > 350f);
			Assert.Equal(p.Stat("SessionCoins"), Shown(p, "Coins"));
			Assert.Equal(p.Stat("SessionGems"), Shown(p, "Gems"));
			Assert.True(CachedFragment.RecycleBin.childCount > 0);
			// At least one teleport has recentred the world, so z stays under 2100 however far the
			// run goes. Every bug stays within 40 of the flock centre along z.
			Assert.True(int.Parse(p.Stat("TeleportCount")) >= 1);
			Assert.True(maxZ < 2100f);
			Assert.All(Raj.boids, b => Assert.InRange(b.transform.position.z - Raj.transform.position.z, -40f, 40f));

			// the piece under the flock reloaded after its decorations came in; a piece ahead with
			// an empty entry (a missing prefab)
			System.Func<CachedFragment> here = () => MapGenerator.Instance.Current.GetComponent<CachedFragment>();
			System.Func<CachedFragment> coming = () => (CachedFragment)MapGenerator.Instance.LastGeneratedFragment;
			// The wait lasts until the piece underfoot has its instances and the piece ahead has
			// more than one prefab but none placed yet.
			Assert.True(WaitFor(p, () => here().Instances.Count > 0 && coming().Prefabs.Count > 1 && coming().Instances.Count == 0, 20));
			CachedFragment empty = coming();
			// The list is copied before the null goes in, so only this fragment's list loses its
			// first prefab.
			empty.Prefabs = new List<GameObject>(empty.Prefabs);
			empty.Prefabs[0] = null;
			here().Reload();
			string log = "";
			// The run continues until the damaged piece has placed at least two entries. Any
			// exception text in the log fails the test, and the missing prefab must leave a null
			// in its slot.
			for (int i = 0; i < 15 && empty.Instances.Count < 2; i++)
				log += p.Do("wait 1");
			Assert.DoesNotContain("Exception", log);
			Assert.True(empty.Instances.Count > 1 && empty.Instances[0] == null);
		}
	}

	[Fact]
	public void R2_SteeringMovesTheFlockSidewaysWithinTheEdgesAndChangesHeight()
	{
		using (Play p = Player()) {
			Begin(p);
			float x0 = X;
			// A 300-pixel swipe to the right must move the flock more than 5 sideways.
			p.Do("swipe 400 240 700 240 0.3", "wait 0.5");
			Assert.True(X > x0 + 5f);
			// Two full-width swipes push the flock to the right edge, but it must stop at least
			// 8.4 short of it.
			p.Do("swipe 100 240 700 240 0.3", "wait 1", "swipe 100 240 700 240 0.3", "wait 1");
			Assert.True(X <= SplineMover.rightX - 8.4f);
			// A downward swipe takes the flock to the ground, and the reverse swipe lifts it back
			// to normal flight.
			p.Do("swipe 400 300 400 100 0.3", "wait 2");
			Assert.Equal(Raj.eHeightLevel.ground, Raj.currentHeightLevel);
			p.Do("swipe 400 100 400 300 0.3", "wait 2");
			Assert.Equal(Raj.eHeightLevel.normalFly, Raj.currentHeightLevel);
		}
		// at the crossroads the side the flock is on picks the branch
		foreach (int dir in new[] { -1, 1 }) {
			using (Play p = Player()) {
				// Seed 7 gives a crossroads within the first 8 s. Swiping 300 pixels to one side
				// picks that side's exit, which becomes the previous spline of the next piece.
				Gamelogic.random = new System.Random(7);
				Begin(p);
				Assert.True(WaitFor(p, () => MapGenerator.Instance.Current.name == "Crossroads(Clone)", 8));
				p.Do("swipe 400 240 " + (400 + dir * 300) + " 240 0.3");
				Assert.True(WaitFor(p, () => MapGenerator.Instance.Current.name != "Crossroads(Clone)", 5));
				Assert.Equal(dir < 0 ? Spline.eType.crossExitLeft : Spline.eType.crossExitRight, MapGenerator.Instance.Current.Spline.prevSpline.SplineType);
			}
		}
		using (Play p = Player("settings_control", 1)) {
			Begin(p);
			float x0 = X;
			// Scheme 1 steers by tilt: a tilt of -0.2 for a second moves the flock left.
			p.Do("tilt -0.2 1");
			Assert.True(X < x0 - 5f);
		}
		using (Play p = Player("settings_control", 2)) {
			Begin(p);
			float x0 = X;
			// Scheme 2 steers by holding a touch. Two seconds at the left edge must undo the
			// rightward move and pass the start by more than 5.
			p.Do("touch 700 240 1");
			Assert.True(X > x0 + 5f);
			p.Do("touch 50 240 2");
			Assert.True(X < x0 - 5f);
		}
	}

	[Fact]
	public void R3_CoinsAndGemsAreCollectedAndTheMagnetPullsCoins()
	{
		using (Play p = Player()) {
			Begin(p);
			p.Do("wait 3");
			// Within the first four seconds or so the start of the track yields at least five
			// coins and exactly one gem. The HUD mirrors both counters.
			Assert.True(int.Parse(p.Stat("SessionCoins")) >= 5);
			Assert.Equal("1", p.Stat("SessionGems"));
			Assert.Equal("1", Shown(p, "Gems"));
			Assert.Equal(p.Stat("SessionCoins"), Shown(p, "Coins"));
			// At the far edge, the coins caught in 10 s without a magnet set the baseline.
			p.Do("swipe 100 240 700 240 0.3", "wait 1");
			int c0 = int.Parse(p.Stat("SessionCoins"));
			p.Do("wait 10");
			int away = int.Parse(p.Stat("SessionCoins")) - c0;
			// The magnet is switched on directly, without a pickup on the track.
			PickupManager.Instance.pickupDict[Pickup.ePickupType.magnet].UseWithoutPickup();
			p.Do("wait 0.1");
			Assert.True(Coin.MagnetOn && Raj.GetComponent<CoinMagnetEffect>());
			c0 = int.Parse(p.Stat("SessionCoins"));
			p.Do("wait 10");
			// With the magnet on, the next 10 s must yield more than five coins above the
			// baseline.
			Assert.True(int.Parse(p.Stat("SessionCoins")) - c0 > away + 5);
		}
	}

	[Fact]
	public void R4_AFoodCubeAddsItsBugOrItFliesAwayWhenTheFlockIsFull()
	{
		using (Play p = Player()) {
			Begin(p);
			int n = Raj.boids.Count;
			p.Do("wait 2");
			// Within two seconds a food cube adds exactly one bug, and it is a common one.
			Assert.Equal(n + 1, Raj.boids.Count);
			Assert.Contains(Raj.boids, b => !b.character.isHero);
		}
		using (Play p = Player()) {
			Begin(p);
			int n = Raj.boids.Count;
			// Capping the flock at its present size makes it full before the cube arrives.
			Raj.maxBogyo = n;
			p.Do("wait 2");
			Assert.Equal(n, Raj.boids.Count);
			// the cube's bug left it (no parent) and flies off without joining
			Bogyo flying = Object.FindObjectsOfType<Bogyo>().Single(b => !b.isAlive && !b.character.isHero && b.transform.parent == null);
			p.Do("wait 2");
			// Unity's bool conversion makes a destroyed object false, so this checks that the
			// unparented bug is gone.
			Assert.False(flying);
		}
	}

	[Fact]
	public void R5_PickupsRunForTheirDurationAndCoinsFillTheLeadersAbility()
	{
		string[] timers = { "ShieldTime", "MagnetTime", "RocketTime", "ShootTime" };
		using (Play p = Player()) {
			Gamelogic.random = new System.Random(20);
			Begin(p);
			string ability = Shown(p, "AbilityButton");
			// The ability button is labelled with the leader's pickup ability.
			Assert.Equal(Raj.boids[0].character.pickupAbility.ToString(), ability);
			ThroughCrossroads(p);
			Assert.Equal("0", p.Stat("AllTimePowerUps"));
			string timer = null;
			// The assignment inside the condition keeps the first timer label that appears. Seed
			// 20 gives a pickup within 30 s after the crossroads.
			Assert.True(WaitFor(p, () => (timer = timers.FirstOrDefault(t => Shown(p, t) != null)) != null, 30));
			Assert.Equal("1", p.Stat("AllTimePowerUps"));
			p.Do("wait 5");
			// Five seconds into a pickup lasting about 10 s, its timer stands between 20% and 70%,
			// and six seconds later it is gone.
			Assert.InRange(int.Parse(Shown(p, timer).TrimEnd('%')), 20, 70);
			p.Do("wait 6");
			Assert.Null(Shown(p, timer));

			Assert.True(WaitFor(p, () => Shown(p, "AbilityFill") == "100%", 30));
			p.Do("tap AbilityButton");
			// While the ability is in use, its button is hidden.
			Assert.Null(Shown(p, "AbilityButton"));
			// The button's text is parsed back into the pickup type it names.
			Pickup used = PickupManager.Instance.pickupDict[(Pickup.ePickupType)System.Enum.Parse(typeof(Pickup.ePickupType), ability)];
			Assert.True(used.InUse);
			// The two arrays run in parallel and map a type to its timer label. For example,
			// speedBoost sits third, so its timer is RocketTime.
			string usedTimer = timers[new[] { Pickup.ePickupType.shield, Pickup.ePickupType.magnet, Pickup.ePickupType.speedBoost, Pickup.ePickupType.shoot }.ToList().IndexOf(used.PickupType)];
			Assert.InRange(int.Parse(Shown(p, usedTimer).TrimEnd('%')), 95, 100);
			// Eleven seconds cover the ability's 10 s. After that the button comes back with the
			// same ability.
			p.Do("wait 11");
			Assert.False(used.InUse);
			Assert.Equal(ability, Shown(p, "AbilityButton"));
		}
	}

	[Fact]
	public void R6_BugsKillAliensForScoreAndGoldenAliensGiveCoins()
	{
		using (Play p = Player()) {
			Gamelogic.random = new System.Random(20);
			Begin(p, "GoldenAlien");
			int picked = 0;
			// The handler counts only picked coins, not gems.
			Gamelogic.Instance.OnCoinPicked += t => { if (t == Coin.eCoinType.coin) picked++; };
			ThroughCrossroads(p);
			int before = int.Parse(p.Stat("SessionAliensKilled")), score = int.Parse(p.Stat("SessionScore")), coins = int.Parse(p.Stat("SessionCoins"));
			// The count restarts after the crossroads, so it covers the same span as the counters
			// read above.
			picked = 0;
			Assert.True(WaitFor(p, () => int.Parse(p.Stat("SessionAliensKilled")) >= before + 3, 30));
			int killed = int.Parse(p.Stat("SessionAliensKilled")) - before;
			// Each kill is worth at least 4 points, and there are 16 more on top. For example, 3
			// kills need at least 28.
			Assert.True(int.Parse(p.Stat("SessionScore")) - score >= 4 * killed + 16);
			// The coins gained must exceed the coins picked up, so some coins come from the kills.
			Assert.True(int.Parse(p.Stat("SessionCoins")) - coins > picked);
		}
	}

	[Fact]
	public void R8_ASaveZoneSavesTheCommonBugsAndTheNextDistanceStartsAgain()
	{
		using (Play p = Player()) {
			Begin(p);
			p.Do("wait 3");
			// The first save zone is announced between 250 m and 450 m away.
			Assert.InRange(F(Shown(p, "NextSaveZone").TrimEnd('m')), 250f, 450f);
			int commons = 0;
			// The condition runs once a second. Until the Win state begins, it records the number
			// of common bugs, so commons ends as the count just before the save zone.
			Assert.True(WaitFor(p, () => {
				if (MapGenerator.Instance.CurrentFragmentState == States.Win)
					return true;
				commons = Raj.boids.Count(b => !b.character.isHero);
				return false;
			}, 60));
			Assert.True(commons >= 1);
			Assert.Contains("sound stash", p.Do("show"));
			p.Do("wait 1");
			// After one more second every common bug counts as saved, at 10 points or more each,
			// and only heroes remain in the flock.
			Assert.Equal(commons, int.Parse(p.Stat("SessionBugsSaved")));
			Assert.True(int.Parse(p.Stat("SessionScore")) >= 10 * commons);
			Assert.DoesNotContain(Raj.boids, b => !b.character.isHero);
			// After the save zone the distance label comes back, counting from more than 250 m
			// again.
			Assert.True(WaitFor(p, () => Shown(p, "NextSaveZone") != null, 15));
			Assert.True(F(Shown(p, "NextSaveZone").TrimEnd('m')) > 250f);
		}
	}

	[Fact]
	public void R9_LosingTheLastHeroStartsSaveMeACreditRevivesWithoutOneTheRunEnds()
	{
		using (Play p = Player("SaveMeCredit", 1)) {
			Begin(p);
			p.Do("wait 2");
			KillHeroes();
			p.Do("wait 1");
			// With every hero dead, save-me offers a 4-second window at a price of one credit.
			Assert.Equal("4", Shown(p, "SaveMeTime"));
			Assert.Equal("1", Shown(p, "SaveMePrice"));
			// The credit is spent and one hero comes back. That hero is on the invulnerable layer,
			// with its respawn icon shown, and is back on the normal layer 6 s later.
			p.Do("tap SaveMeButton", "wait 0.5");
			Assert.Equal("0", p.Stat("SaveMeCredit"));
			Assert.Single(Heroes);
			Assert.Equal(global::Raj.InvulnerabilityLayer, Heroes[0].gameObject.layer);
			Assert.NotNull(Shown(p, "RespawnIcon"));
			p.Do("wait 6");
			Assert.Equal(global::Raj.RajLayer, Heroes[0].gameObject.layer);

			KillHeroes();
			// The second death finds no credit left, so tapping only sounds an error. The Results
			// scene follows once the window runs out.
			p.Do("wait 1", "tap SaveMeButton", "wait 0.1");
			Assert.Contains("sound error", p.Do("show"));
			Assert.Empty(Heroes);
			p.Do("wait 4");
			Assert.Equal("Results", EngineDriver.CurrentScene);
		}
		using (Play p = Player()) {
			// A relay hero revives one hero by itself without opening save-me, and its icon is
			// used up.
			Begin(p, "RelayHero");
			KillHeroes();
			p.Do("wait 1.5");
			Assert.Single(Heroes);
			Assert.Null(Shown(p, "RelayHeroIcon"));
			Assert.Null(Shown(p, "SaveMeTime"));
		}
		// "respawn:5" on hero 3: a dead hero 3 is still absent after 9 s and is back by 11 s.
		using (Play p = Player("Bug3_boosters", "respawn:5")) {
			Begin(p);
			Bogyo b3 = Heroes.FirstOrDefault(h => h.character.ID == 3);
			Assert.NotNull(b3);
			Assert.True(Heroes.Count > 1);
			b3.killBogyo(Bogyo.KillType.fallDown);
			p.Do("wait 9");
			Assert.DoesNotContain(Heroes, h => h.character.ID == 3);
			p.Do("wait 2");
			Assert.Contains(Heroes, h => h.character.ID == 3);
		}
	}

	[Fact]
	public void R10_PreRunBoostersActInTheRun()
	{
		using (Play p = Player()) {
			Begin(p, "HeadStart", "GoldenAlien", "TripleCoin", "ScoreBoost", "PowerupBoost", "RelayHero");
			foreach (string icon in new[] { "HeadStartIcon", "GoldenAlienIcon", "TripleCoinIcon", "ScoreBoostIcon", "PowerupBoostIcon", "RelayHeroIcon" })
				Assert.NotNull(Shown(p, icon));
			// The six boosters add five bugs that are not heroes to the flock.
			Assert.Equal(Heroes.Count + 5, Raj.boids.Count);
			Assert.Equal("x2", Shown(p, "ScoreMultiplier"));
			Assert.True(UserStats.CoinMultiplier >= 3f);
			p.Do("wait 2");
			// Head start puts the flock in boost flight, above its normal top speed, and brings
			// the first save zone nearer, within 200 m to 300 m.
			Assert.Equal(Raj.eHeightLevel.boostFly, Raj.currentHeightLevel);
			Assert.True(Raj.mc.speed > Raj.mc.maxSpeed);
			Assert.InRange(F(Shown(p, "NextSaveZone").TrimEnd('m')), 200f, 300f);
			Pickup shield = PickupManager.Instance.pickupDict[Pickup.ePickupType.shield];
			shield.UseWithoutPickup();
			// The pickup duration was 10 s in the rocket test. With the pre-run boost the shield
			// runs 15 s.
			Assert.Equal(15f, shield.ActDuration, 1);
		}
	}

	[Fact]
	public void R11_PauseResumeAfterTheCountdownAndQuitToTheMenu()
	{
		using (Play p = Player()) {
			Begin(p);
			p.Do("key Escape", "wait 0.1");
			Assert.NotNull(Shown(p, "ResumeButton"));
			// Escape pauses the game: the time scale is 0 and the distance stands still.
			Assert.Equal(0f, Time.timeScale);
			string d = p.Stat("SessionDistance");
			p.Do("wait 1");
			Assert.Equal(d, p.Stat("SessionDistance"));
			// A second Escape starts a 3-second countdown, and the distance stays still through
			// it. After 3.5 s in all the countdown is gone and the flock moves.
			p.Do("key Escape", "wait 0.1");
			Assert.Equal("3", Shown(p, "Countdown"));
			p.Do("wait 1");
			Assert.Equal(d, p.Stat("SessionDistance"));
			p.Do("wait 2.5");
			Assert.Null(Shown(p, "Countdown"));
			Assert.NotEqual(d, p.Stat("SessionDistance"));
			p.Do("tap PauseButton", "tap QuitButton", "wait 1");
			Assert.Equal("CharacterSelector", EngineDriver.CurrentScene);
			// Quitting to the character selector still counts the session as played.
			Assert.Equal("1", p.Saved("PlayedSessions"));
		}
	}

	[Fact]
	public void R12_TutorialRunRescuesALostFlockAndTurnsItselfOff()
	{
		using (Play p = Player("settings_tutorial", 1)) {
			Begin(p);
			Assert.True(WaitFor(p, () => Shown(p, "Info") == "TutorialSteer(Clone)", 5));
			// The tutorial's save point is read when the steering lesson shows.
			Vector3 save = Tutorial.Instance.SavePoint;
			p.Do("wait 1");
			// Losing every hero in the tutorial opens no save-me. The flock comes back placed near
			// the save point, within 60 ahead of it.
			KillHeroes();
			p.Do("wait 1.5");
			Assert.NotEmpty(Raj.boids);
			Assert.False(Raj.waitForSaveMe);
			Assert.True(Raj.mc.mover.transform.position.z < save.z + 60f);
			Assert.Equal("1", p.Saved("settings_tutorial"));
			// The saved tutorial flag stays 1 until the run reaches its save zone, where it turns
			// 0.
			Assert.True(WaitFor(p, () => p.Saved("settings_tutorial") == "0", 40));
			Assert.Equal(States.Win, MapGenerator.Instance.CurrentFragmentState);
		}
	}

	// ---- the rules a run rests on ----

	class Piece : IMapFragment
	{
		/// <summary>
		/// The name records which provider call made the piece.
		/// </summary>
		public string Name;
		public IState CreatedBy { get; set; }
		public float LengthOfExit { get; set; }
		public float LengthOfEntrance { get; set; }
		public float SplineLength { get; set; }
		public int UniqueID { get; set; }
		public bool DestroyOnRecycle { get; set; }
		public void OnCreated() { }
		public void OnRecreated() { }
		public void OnRecycled() { }
	}

	// Pieces of 300 with calm ends of 50, relax pieces of their length; lists what is laid.
	class Track : IMapFragmentProvider
	{
		public List<string> Laid = new List<string>();
		public IMapFragment GetFragment(FragmentDifficulty t) { return new Piece { Name = t.ToString(), LengthOfEntrance = 50, LengthOfExit = 50, SplineLength = 300 }; }
		public IMapFragment GetRelaxFragment(int length) { return new Piece { Name = "Relax" + length, SplineLength = length }; }
		/// <summary>
		/// The piece is returned as its own instance and its name is logged, so Laid lists the
		/// pieces in the order they are laid.
		/// </summary>
		public IMapFragment GetFragmentInstance(IMapFragment prefab) { Laid.Add(((Piece)prefab).Name); return prefab; }
		public IMapFragment LastFragment { get; set; }
		public IMapFragment LastGeneratedFragment { get; set; }
	}

	[Fact]
	public void StatesChooseFragmentsRelaxFillsGapsAndSaveZonesComeAtTheirDistance()
	{
		StateMachine sm = new StateMachine();
		Track track = new Track();
		sm.MapFragmentProvider = track;
		sm.SetState(States.Start, new StartState(States.Easy));
		sm.SetState(States.Easy, new EasyState(1000, 1001, 200));
		sm.SetState(States.Medium, new MediumState(1000, 1001, 120, 200, 2));
		sm.SetState(States.Hard, new HardState(1000, 1001, 120));
		sm.SetState(States.Relax, new RelaxState());
		sm.SetState(States.Win, new WinState(300));
		sm.SwitchTo(States.Start);
		// Forty calls run the machine through the Easy, Medium and Hard stretches and the Relax
		// and Win pieces between them.
		for (int i = 0; i < 40; i++)
			sm.Current.GetNextFragment();
		string laid = string.Join(",", track.Laid);
		// easy: a 100 relax pads each 50+50 gap to 200; after 1000 the save zone, then win pieces
		Assert.StartsWith("Start,Relax100,Easy,Relax100,Easy,Relax100,Easy,Save,Win,Relax100,Moderate,", laid);
		// the second (last) medium stretch pads to 120 only (20, rounded up to 25), then hard ones
		Assert.Contains("Save,Win,Relax25,Moderate", laid);
		Assert.Contains("Save,Win,Relax25,Hard,Relax25,Hard", laid);
		// The machine ends either in Hard or in a relax stretch that switches to Hard.
		Assert.Equal(States.Hard, sm.Current.Type == States.Relax ? ((RelaxState)sm.Current).SwitchTo : sm.Current.Type);

		// a relax stretch rounds up to 25 and takes the longest pieces first: 260 gives 200, 50, 25
		sm = new StateMachine();
		sm.MapFragmentProvider = track = new Track();
		RelaxState relax = new RelaxState { DesiredLength = 260, SwitchTo = States.Win };
		sm.SetState(States.Relax, relax);
		sm.SetState(States.Win, new WinState(300));
		sm.SwitchTo(States.Relax);
		// Relax pieces of 200, 50 and 25 make 275. Then the Win state lays its save piece.
		for (int i = 0; i < 4; i++)
			sm.Current.GetNextFragment();
		Assert.Equal(new[] { "Relax200", "Relax50", "Relax25", "Save" }, track.Laid);
		Assert.Equal(275f, relax.GeneratedLength);

		// ExclusiveRandom never returns the excluded value while another one exists. With a single
		// value, 0, it returns that value even though it is excluded.
		for (int i = 0; i < 50; i++)
			Assert.NotEqual(2, MapGenerator.ExclusiveRandom(4, 2));
		Assert.Equal(0, MapGenerator.ExclusiveRandom(1, 0));
	}

	[Fact]
	public void TheSaveZoneDistanceCountsDownWithTheFlight()
	{
		using (Play p = Player()) {
			Begin(p);
			p.Do("wait 3");
			EasyState easy = (EasyState)StateMachine.Instance.GetState(States.Easy);
			float a = F(Shown(p, "NextSaveZone").TrimEnd('m')), d = F(p.Stat("SessionDistance"));
			// The label shows a tenth of NextWinDist minus the distance flown. For example, at
			// 3000 a flight of up to 40 in the first seconds leaves a label between 260 m and 300
			// m.
			Assert.True(a < easy.NextWinDist * 0.1f && a > easy.NextWinDist * 0.1f - 40f);
			p.Do("wait 2");
			float b = F(Shown(p, "NextSaveZone").TrimEnd('m'));
			// Over two seconds the label drops by the session distance flown, to within 1.5.
			Assert.InRange(a - b, F(p.Stat("SessionDistance")) - d - 1.5f, F(p.Stat("SessionDistance")) - d + 1.5f);
		}
	}

	[Fact]
	public void PickupsLastTheirDurationAndHeroBoostersStretchAbilitiesAndFillThemFaster()
	{
		using (Play p = Player("Bug1_boosters", "powerupRocket:5;powerupFillrateRocket:5")) {
			Begin(p, "PowerupBoost");
			Assert.Equal(1, Raj.boids[0].character.ID);
			Assert.Equal(Pickup.ePickupType.speedBoost, Raj.boids[0].character.pickupAbility);
			Pickup rocket = PickupManager.Instance.pickupDict[Pickup.ePickupType.speedBoost];
			Pickup shield = PickupManager.Instance.pickupDict[Pickup.ePickupType.shield];
			// Both base durations are 10 s. Fill rate level 5 makes the rocket need 20 coins
			// against the shield's 40.
			Assert.Equal(10f, shield.Duration);
			Assert.Equal(10f, rocket.Duration);
			Assert.Equal(20, rocket.CoinNumberForAbility);
			Assert.Equal(40, shield.CoinNumberForAbility);
			int fill = int.Parse(Shown(p, "AbilityFill").TrimEnd('%'));
			// At 20 coins for a full bar each coin adds 5%. Six coins add 30%, and the gem adds
			// nothing.
			for (int i = 0; i < 6; i++)
				Gamelogic.Instance.CoinPicked(Coin.eCoinType.coin);
			Gamelogic.Instance.CoinPicked(Coin.eCoinType.gem);
			Assert.Equal(fill + 30 + "%", Shown(p, "AbilityFill"));
			// Twenty coins in all fill the bar.
			for (int i = 0; i < 14; i++)
				Gamelogic.Instance.CoinPicked(Coin.eCoinType.coin);
			Assert.Equal("100%", Shown(p, "AbilityFill"));
			p.Do("tap AbilityButton");
			// 10 s, 1.5 for the hero's level-5 booster, 1.5 for the pre-run boost
			Assert.Equal(22.5f, rocket.ActDuration, 0);
			Assert.Equal(Raj.eHeightLevel.boostFly, Raj.currentHeightLevel);
			// Twenty-three seconds outlast the 22.5 s. The rocket ends and the flock returns to
			// normal speed.
			p.Do("wait 23");
			Assert.False(rocket.InUse);
			Assert.True(Raj.NormalSpeeding);
		}
	}

	[Fact]
	public void AliensDieByBugsThatMayAttackOrWhileBowlingByBalls()
	{
		using (Play p = Player()) {
			Begin(p);
			p.Do("wait 3");
			// The alien's private trigger handler is called directly with a bug's collider. A kill
			// shows as the alien's collider being switched off.
			System.Reflection.MethodInfo touch = typeof(Alien).GetMethod("OnTriggerEnter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			System.Func<Bogyo, bool> kills = b => {
				Alien a = PrefabPool.Pop(Gamelogic.Instance.alienPrefab, null).GetComponent<Alien>();
				// The alien is placed 1000 ahead, so nothing but the invoked touch reaches it.
				a.transform.position = Raj.transform.position + Vector3.forward * 1000f;
				touch.Invoke(a, new object[] { b.collider });
				return !a.collider.enabled;
			};
			Bogyo leader = Raj.boids[0], other = Raj.boids[1];
			// The leader does not kill, and no bug kills while bowling is on. A bug moving 60
			// sideways does not kill either.
			Assert.False(kills(leader));
			Bowling.BowlingInUse = true;
			Assert.False(kills(other));
			Bowling.BowlingInUse = false;
			other.velocity = new Vector3(60f, 0f, 0f);
			Assert.False(kills(other));
			other.velocity = Vector3.zero;
			// The same still bug kills one alien, but the next alien it touches right after
			// survives. The one kill gives 1 alien and 4 points.
			Assert.True(kills(other));
			Assert.False(kills(other));
			p.Do("wait 1");
			Assert.Equal("1", p.Stat("SessionAliensKilled"));
			Assert.Equal("4", p.Stat("SessionScore"));

			// while bowling, an alien ahead on its path is shot down by a ball from the leader
			Alien ahead = PrefabPool.Pop(Gamelogic.Instance.alienPrefab, null).GetComponent<Alien>();
			AlienWaypoints path = new GameObject("Path").AddComponent<AlienWaypoints>();
			// The path component is disabled so that it only holds the two waypoints, 150 and 400
			// ahead of the flock.
			path.enabled = false;
			path.waypoints = new[] { new GameObject("A").transform, new GameObject("B").transform };
			path.waypoints[0].position = Raj.transform.position + Vector3.forward * 150f;
			path.waypoints[1].position = Raj.transform.position + Vector3.forward * 400f;
			ahead.SetWaypoints(path);
			Bowling.BowlingInUse = true;
			p.Do("wait 1.2");
			Assert.False(ahead.collider.enabled);
			Assert.Equal("2", p.Stat("SessionAliensKilled"));

			// its ball back in the pool and taken by another alien, a recentring of the world
			// leaves that ball to its new alien
			Bowling.BowlingInUse = false;
			// After 3.5 s the ball is back in the pool. The next Pop hands out that ball.
			p.Do("wait 3.5");
			GameObject ball = PrefabPool.Pop(Gamelogic.Instance.bowlingBallPrefab, null);
			Vector3 at = ball.transform.position;
			// Moving the first alien by 2000 must leave the ball where it is.
			ahead.OnTeleport(new Vector3(0f, 0f, 2000f));
			Assert.Equal(at, ball.transform.position);
		}
	}

	[Fact]
	public void InvulnerableBugsPassTrapsForTheirTime()
	{
		using (Play p = Player()) {
			Begin(p);
			// The invulnerable layer ignores traps but still collides with coins, and the normal
			// layer hits traps.
			Assert.True(Physics.GetIgnoreLayerCollision(global::Raj.InvulnerabilityLayer, RunScene.TrapLayer));
			Assert.False(Physics.GetIgnoreLayerCollision(global::Raj.RajLayer, RunScene.TrapLayer));
			Assert.False(Physics.GetIgnoreLayerCollision(global::Raj.InvulnerabilityLayer, RunScene.CoinLayer));
			// Invulnerability starts after a 0.5 s delay and lasts 2 s. At 0.3 s the bugs are
			// normal, at 0.8 s invulnerable, and at 2.8 s normal again.
			Raj.SetInvulnerability(2f, 0.5f);
			p.Do("wait 0.3");
			Assert.All(Raj.boids, b => Assert.Equal(global::Raj.RajLayer, b.gameObject.layer));
			p.Do("wait 0.5");
			Assert.All(Raj.boids, b => Assert.Equal(global::Raj.InvulnerabilityLayer, b.gameObject.layer));
			p.Do("wait 2");
			Assert.All(Raj.boids, b => Assert.Equal(global::Raj.RajLayer, b.gameObject.layer));
		}
	}

	// The schemes the settings screen does not offer (keyboard, combi, second swipe), switched on
	// in the mover controller as its Start would: each moves the flock sideways.
	[Theory]
	[InlineData(MoverController.ControlType.kbd2, "hold RightArrow 1", "hold LeftArrow 2")]
	[InlineData(MoverController.ControlType.combi, "touch 750 240 1", "touch 50 240 2")]
	[InlineData(MoverController.ControlType.swype2, "swipe 300 240 600 240 0.5", "swipe 600 240 100 240 0.5")]
	public void OtherControlSchemesSteerToo(MoverController.ControlType scheme, string right, string left)
	{
		using (Play p = Player()) {
			Begin(p);
			System.Reflection.BindingFlags own = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			// The private scheme field is set, combi also runs its own init, and then Start runs
			// again so the scheme takes effect.
			typeof(MoverController).GetField("controlIndex", own).SetValue(Raj.mc, scheme);
			if (scheme == MoverController.ControlType.combi)
				typeof(MoverController).GetMethod("combiControl_init", own).Invoke(Raj.mc, null);
			typeof(MoverController).GetMethod("Start", own).Invoke(Raj.mc, null);
			float x0 = X;
			p.Do(right, "wait 0.5");
			Assert.True(X > x0 + 5f);
			p.Do(left, "wait 0.5");
			Assert.True(X < x0 - 5f);
		}
	}
}
