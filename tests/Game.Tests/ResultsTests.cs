/*
 * Ends runs by writing session figures into UserStats through Play.EndSession, then loads the
 * results scene and reads what it shows, saves and prints as stats. Ended starts a Play from seed
 * pairs and ends one run, and EndRun can be called again on the same Play, so totals and bests add
 * up across calls. Shown parses show's output into one element's text. The audio cases build an
 * AudioManager with chosen effects in a scene of its own. They watch its AudioSource channels
 * directly, while Do waits move engine time forward.
 */
using System.Collections.Generic;
using OnePF;
using UnityEngine;
using Xunit;

// The results scene (S1-S5) and the audio (X2).
public class ResultsTests
{
	// A run that just ended as Gamelogic.EndSession ends one: the session folds into the saved stats
	// and the results scene loads.
	static Play Ended(int score, float scoreMulti = 1f, int coins = 0, float coinMulti = 1f, int bonus = 0,
		float distance = 0f, int aliens = 0, int saved = 0, int gems = 0, params object[] seed)
	{
		Play p = new Play(seed);
		EndRun(p, score, scoreMulti, coins, coinMulti, bonus, distance, aliens, saved, gems);
		return p;
	}

	static void EndRun(Play p, int score, float scoreMulti = 1f, int coins = 0, float coinMulti = 1f, int bonus = 0,
		float distance = 0f, int aliens = 0, int saved = 0, int gems = 0)
	{
		// false ends the run as a normal finish rather than a quit from the pause menu.
		Play.EndSession(false, score, scoreMulti, coins, coinMulti, bonus, distance, aliens, saved, gems);
		Application.LoadLevel("Results");
		// 0.4 s gets the results scene going. Several cases read this first state, such as the
		// score before it counts up.
		p.Do("wait 0.4");
	}

	// The text `show` prints for the label or button named name; null when it is not on screen.
	static string Shown(Play p, string name)
	{
		// For the line label ScoreText "450", the first space is at index 5 and the opening quote
		// pair at 15. The name is Substring(6, 9), which is ScoreText, and the text is
		// Substring(17, 3), which is 450. Lines with no quoted text never match, so such an
		// element reads as null.
		foreach (string line in p.Do("show").Split('\n')) {
			int q = line.IndexOf(" \"");
			if (q > 0 && line.Substring(line.IndexOf(' ') + 1, q - line.IndexOf(' ') - 1) == name)
				return line.Substring(q + 2, line.Length - q - 3);
		}
		return null;
	}

	[Fact]
	public void S1_AFinishedRunShowsItsResults_TotalsAndBestsSavedAndReported()
	{
		using Play p = new Play("settings_tutorial", 0, "Coins", 1000, "ScoreLevel", 10);
		// A fixed seed makes the game's random source repeat the same sequence on every run.
		Gamelogic.random = new System.Random(2);
		p.Do("wait 1", "tap AchievementsBtn", "tap PlayBtn", "wait 1", "tap BoosterStartBtn", "wait 4");
		// Walking a copy keeps the loop valid if a kill removes the hero from boids.
		foreach (Bogyo b in new List<Bogyo>(Raj.Instance.boids))	// the heroes run into a trap
			if (b.character.isHero)
				b.killBogyo(Bogyo.KillType.fallDown);
		p.Do("wait 6");
		Assert.Equal("Results", EngineDriver.CurrentScene);
		p.Do("wait 3");
		// The expected figures come from the session stats: score and coins are each their value
		// times its multiplier, truncated to int.
		int score = (int)(UserStats.SessionScore * UserStats.ScoreMultiplier), coins = (int)(UserStats.SessionCoins * UserStats.CoinMultiplier);
		Assert.True(coins > 0 && UserStats.SessionDistance > 10f);
		Assert.Equal(score.ToString(), Shown(p, "ScoreText"));
		Assert.Equal(coins.ToString(), Shown(p, "CoinsText"));
		Assert.Equal(UserStats.SessionAliensKilled.ToString(), Shown(p, "AliensKilled"));
		Assert.Equal(UserStats.SessionBugsSaved.ToString(), Shown(p, "BugsSavedText"));
		Assert.Equal(((int)UserStats.SessionDistance).ToString(), Shown(p, "SessionDistance"));
		Assert.Equal(score.ToString(), p.Saved("BestScore"));
		// No best was saved before, so the run's score becomes BestScore, and the run's coins are
		// added to the seeded 1000.
		Assert.Equal((1000 + coins).ToString(), p.Saved("Coins"));
		Assert.Equal("1", p.Saved("PlayedSessions"));
		string board = p.Do("tap CompeteBtn");
		Assert.Contains(Leaderboards.LeaderboardID_BestRunDistance + " best " + (int)UserStats.SessionDistance, board);
		Assert.Contains(Leaderboards.LeaderboardID_MostCoins + " best " + coins, board);
	}

	[Fact]
	public void Results_ScoreCountsUpWithItsMultiplier_CoinsAndBonusShown()
	{
		using Play p = Ended(score: 450, scoreMulti: 2f, coins: 100, coinMulti: 2f, bonus: 50, distance: 1500.7f, aliens: 7, saved: 12);
		// At first the score shows unmultiplied, 450. Once counted it reads 450 × 2 = 900. Coins
		// show 100 × 2 = 200, the bonus appears apart as +50, and the distance 1500.7 is truncated
		// to 1500.
		Assert.Equal("450", Shown(p, "ScoreText"));
		p.Do("wait 3");
		Assert.Equal("900", Shown(p, "ScoreText"));
		Assert.Equal("x2", Shown(p, "MultiplierLbl"));
		Assert.Equal("200", Shown(p, "CoinsText"));
		Assert.Equal("+50", Shown(p, "CoinBonusValueText"));
		Assert.Equal("1500", Shown(p, "SessionDistance"));
	}

	[Fact]
	public void S2_LevelUpDrawsCreditsAndRecordsAGift_ContinueShowsResults()
	{
		using Play p = Ended(score: 1000);
		// A score of 1000 passes the first level's limit, so the results open on the level-up
		// screen (level 2, with Continue) and show no score yet.
		Assert.Equal("2", Shown(p, "LevelText"));
		Assert.NotNull(Shown(p, "ContinueBtn"));
		Assert.Null(Shown(p, "ScoreText"));
		// This map links each gift name in the reward text to the stat it credits.
		Dictionary<string, string> counts = new Dictionary<string, string> {
			{ "Coins", "Coins" }, { "Crystals", "Gems" }, { "Golden Alien", "bGoldenAlienCount" },
			{ "Triple Coin", "bDoubleCoinCount" }, { "Score Booster", "bScoreMultiCount" } };
		Dictionary<string, int> before = new Dictionary<string, int>();
		foreach (string stat in counts.Values)
			before[stat] = int.Parse(p.Stat(stat));
		p.Do("wait 3.5");
		string reward = Shown(p, "RewardText");
		int n = int.Parse(reward.Split(' ')[0]);
		// The reward text begins with the amount, then the gift name. The first of C, G, T or S
		// finds the name, so "3 Golden Alien" gives n = 3 on bGoldenAlienCount.
		string stat1 = counts[reward.Substring(reward.IndexOfAny(new[] { 'C', 'G', 'T', 'S' }))];
		foreach (string stat in counts.Values)
			Assert.Equal(before[stat] + (stat == stat1 ? n : 0), int.Parse(p.Stat(stat)));
		Assert.Equal(p.Stat(stat1), p.Saved(stat1));
		// The drawn gift is recorded as a single set bit in MysteryBox1.
		Assert.True(OneBit(int.Parse(p.Saved("MysteryBox1"))));
		Assert.Equal("2", p.Saved("ScoreLevel"));
		p.Do("tap ContinueBtn", "wait 2");
		Assert.Null(Shown(p, "RewardText"));
		Assert.Equal("1000", Shown(p, "ScoreText"));
		Assert.NotNull(Shown(p, "MainMenuBtn"));
	}

	[Fact]
	public void S3_HeroUnlockProgressShowsCrystalsAndTheUnlockedIcon()
	{
		using Play p = Ended(score: 10, gems: 5, seed: new object[] { "Gems", 30, "nextUnlockingHeroID", 4 });
		Assert.Equal("35 / 100", Shown(p, "HeroUnlockInfo"));
		Assert.Null(GameObject.Find("UnlockedIcon"));
		Assert.NotNull(GameObject.Find("HeroIcon4"));
		Assert.Null(GameObject.Find("HeroIcon1"));
		// 35 + 65 reaches 100, and the unlocked icon appears.
		EndRun(p, score: 10, gems: 65);
		Assert.Equal("100 / 100", Shown(p, "HeroUnlockInfo"));
		Assert.NotNull(GameObject.Find("UnlockedIcon"));
	}

	[Theory]
	[InlineData("MainMenuBtn", "PlayBtn")]
	[InlineData("RestartBtn", "BoosterInfoBtn")]
	[InlineData("HeroRoomBtn", "SheetBackBtn")]
	public void S4_ButtonsLoadTheMenuAtTheirScreen(string button, string shownThen)
	{
		using Play p = Ended(score: 100, seed: Play.Returning());
		p.Do("wait 1");
		Assert.Null(Shown(p, shownThen));
		p.Do("tap " + button, "wait 1");
		Assert.StartsWith("scene CharacterSelector", p.Do("show"));
		Assert.NotNull(Shown(p, shownThen));
	}

	[Fact]
	public void S5_ShareRefused_CompeteShowsLeaderboards_DoubleCoinsRefusedUnlessBought()
	{
		using Play p = Ended(score: 100);
		p.Do("wait 1");
		// Share fails its login. Compete shows the leaderboards and records that the user signed
		// in to the social network.
		Assert.Contains("RESULTS FB LOGIN FAILED", p.Do("tap ShareBtn"));
		Assert.Contains("[Leaderboards]", p.Do("tap CompeteBtn"));
		Assert.Equal("True", p.Stat("wasUserAuthenticatedWithSocialNetwork"));
		p.Do("tap DoubleCoinBtn", "wait 0.5");
		// The refused double coin purchase shows a popup that hides the main menu button and saves
		// HDC as 0.
		Assert.Equal("Purchase failed", Shown(p, "InfoTitle"));
		Assert.Null(Shown(p, "MainMenuBtn"));
		Assert.Equal("0", p.Saved("HDC"));
		p.Do("tap InfoOkBtn", "wait 1");
		Assert.Null(Shown(p, "InfoTitle"));
		Assert.NotNull(Shown(p, "MainMenuBtn"));
		// With the next purchase allowed to succeed, HasDoubleCoin becomes True, HDC is saved as
		// 1, and the button leaves the screen.
		BillingTestControl.SucceedNextPurchase();
		p.Do("tap DoubleCoinBtn", "wait 0.5");
		Assert.Equal("True", p.Stat("HasDoubleCoin"));
		Assert.Equal("1", p.Saved("HDC"));
		Assert.Null(Shown(p, "DoubleCoinBtn"));
		EndRun(p, score: 100);	// owned and saved: the next results come in without it
		p.Do("wait 2");
		Assert.NotNull(Shown(p, "MainMenuBtn"));
		Assert.Null(Shown(p, "DoubleCoinBtn"));
	}

	[Fact]
	public void X2_CountingLoopsUntilTheScoreIsCounted_SoundMutedBySettings()
	{
		using Play p = Ended(score: 500, seed: new object[] { "settings_soundOn", 0 });
		// With sound off the counting loop still plays, but muted, while the score counts up, and
		// it has stopped a second later.
		Assert.Contains("sound counting muted\n", p.Do("wait 0.2", "show"));
		Assert.Contains("sound counting muted\n", p.Do("wait 0.3", "show"));
		Assert.DoesNotContain("sound counting", p.Do("wait 1", "show"));
		// a sound stopped while paused stays stopped on resume
		using Play q = Ended(score: 500);
		Assert.Contains("sound counting\n", q.Do("wait 0.2", "show"));
		// Output captures what the engine prints while the audio calls run directly.
		q.Output(() => { AudioManager.Pause(true); AudioManager.Stop(AudioManager.SFX.counting); AudioManager.Pause(false); });
		Assert.DoesNotContain("sound counting", q.Do("show"));
	}

	[Fact]
	public void SessionEnd_AddsTotals_KeepsBests_ComparesTheMultipliedScore()
	{
		using Play p = Ended(score: 333, scoreMulti: 1.5f, aliens: 9, saved: 4, distance: 800f, gems: 3);
		EndRun(p, score: 400, aliens: 2, saved: 6, distance: 300f, gems: 1);
		Assert.Equal("499", p.Saved("BestScore"));
		Assert.Equal("9", p.Saved("BestAliensKilled"));
		Assert.Equal("11", p.Saved("TotalAliensKilled"));
		Assert.Equal("6", p.Saved("BestBugsSaved"));
		Assert.Equal("10", p.Saved("TotalBugsSaved"));
		Assert.Equal("800", p.Saved("BestDistance"));
		Assert.Equal("1100", p.Saved("TotalDistance"));
		Assert.Equal("3", p.Saved("BestSessionGems"));
		Assert.Equal("2", p.Saved("PlayedSessions"));
	}

	/// <summary>
	/// The rows trace as follows. 100 × 2 with 999 distance earns no bonus: 200. 100 × 3 plus the
	/// 50 bonus at 1000 distance gives 350. 100 × 1 plus 50 gives 150, with no multiplier icon. The
	/// shown CoinsText leaves out the bonus.
	/// </summary>
	[Theory]
	[InlineData(100, 2f, 50, 999f, 200, "Coin2x")]
	[InlineData(100, 3f, 50, 1000f, 350, "Coin3x")]
	[InlineData(100, 1f, 50, 5000f, 150, null)]
	public void Coins_MultiplierOnCollectedOnly_BonusFrom1000Distance(int coins, float multi, int bonus, float distance, int added, string icon)
	{
		using Play p = Ended(score: 10, coins: coins, coinMulti: multi, bonus: bonus, distance: distance, seed: new object[] { "Coins", 0 });
		Assert.Equal(added.ToString(), p.Saved("Coins"));
		Assert.Equal(added.ToString(), p.Saved("BestSessionCoins"));
		Assert.Equal(((int)(coins * multi)).ToString(), Shown(p, "CoinsText"));
		foreach (string x in new[] { "Coin2x", "Coin3x", "Coin6x" })
			Assert.Equal(x == icon, GameObject.Find(x) != null);
	}

	[Fact]
	public void ScoreLevel_RisesAtItsLimit_BoxByLevel_MaxLevelStops()
	{
		using Play p = new Play("Gems", 0, "nextUnlockingHeroID", -1);
		// Each row pairs a level with the one MysteryBox key that reaching the next level must
		// set. Levels 1 to 6 set MysteryBox1, and level 50 sets MysteryBox0.
		int[,] levelBox = { { 1, 1 }, { 6, 1 }, { 7, 2 }, { 11, 2 }, { 12, 3 }, { 20, 3 }, { 21, 4 }, { 34, 4 }, { 35, 5 }, { 49, 5 }, { 50, 0 } };
		for (int i = 0; i < levelBox.GetLength(0); i++) {
			int level = levelBox[i, 0], limit = ScoreLevels.Instance.levels[level].scoreLimit;
			// The level is set directly before each step, so every row starts from its own level,
			// whatever the previous row reached.
			UserStats.ScoreLevel = level;
			// One point short of the limit keeps the level, and the limit is shown as the score to
			// reach.
			EndRun(p, score: limit - 1);
			Assert.Equal("Score to next level: " + limit, Shown(p, "ScoreLevelInfo"));
			for (int b = 0; b <= 5; b++)
				PlayerPrefs.DeleteKey("MysteryBox" + b);
			EndRun(p, score: limit);
			Assert.Equal((level + 1).ToString(), p.Saved("ScoreLevel"));
			for (int b = 0; b <= 5; b++)
				Assert.Equal(b == levelBox[i, 1], PlayerPrefs.GetInt("MysteryBox" + b, 0) != 0);
		}
		// After level 50 rises to 51, the cap shows, and even a score of 1000000 keeps the level
		// at 51 with the max message.
		Assert.NotNull(GameObject.Find("Cap"));
		EndRun(p, score: 1000000);
		Assert.Equal("Max Level reached! Congrats!", Shown(p, "ScoreLevelInfo"));
		Assert.Equal("51", p.Saved("ScoreLevel"));
	}

	[Fact]
	public void MysteryBox_NoRepeatUntilEveryGiftDrawn_ExcludedNeverDrawn_ThenResets()
	{
		using Play p = Ended(score: 10);
		HashSet<MysteryGift> drawn = new HashSet<MysteryGift>();
		// Eight draws from scoreLevels1 give eight different gifts and fill the mask to 255, eight
		// bits. The ninth draw starts over with only its own bit.
		for (int i = 0; i < 8; i++)
			Assert.True(drawn.Add(MysteryBox.Instance.GetMysteryGift(eMysteryBox.scoreLevels1, eMysteryGift.none, true)));
		Assert.Equal(255, PlayerPrefs.GetInt("MysteryBox1"));
		MysteryBox.Instance.GetMysteryGift(eMysteryBox.scoreLevels1, eMysteryGift.none, true);
		Assert.True(OneBit(PlayerPrefs.GetInt("MysteryBox1")));
		drawn.Clear();
		// With gem excluded, scoreLevels2 never yields a gem. Its first six draws are all
		// different, later ones may repeat, and only six distinct gifts ever appear.
		for (int i = 0; i < 12; i++) {
			MysteryGift g = MysteryBox.Instance.GetMysteryGift(eMysteryBox.scoreLevels2, eMysteryGift.gem, true);
			Assert.NotEqual(eMysteryGift.gem, g.gift);
			Assert.True(drawn.Add(g) || i >= 6);
		}
		Assert.Equal(6, drawn.Count);
	}

	/// <summary>
	/// mask &amp; (mask − 1) clears the lowest set bit, so zero means exactly one bit was set: 4
	/// &amp; 3 = 0, while 6 &amp; 5 = 4.
	/// </summary>
	static bool OneBit(int mask) { return mask != 0 && (mask & (mask - 1)) == 0; }

	[Fact]
	public void Audio_FreeChannels_PriorityTakeOver_DelayLoopClipsSingleton()
	{
		using Play p = new Play();
		// Click and coin fill both channels, so gem (priority 0, like click) finds no room. Error
		// (200) takes click's channel, and coin (128) keeps playing. All clips are over by 1.5 s.
		AudioSource[] ch = Audio(2);
		AudioManager.Play(AudioManager.SFX.click);
		AudioManager.Play(AudioManager.SFX.coin);
		Assert.All(ch, c => Assert.True(c.isPlaying));
		AudioManager.Play(AudioManager.SFX.gem);
		Assert.DoesNotContain(ch, c => c.clip.name == "gem0");
		AudioManager.Play(AudioManager.SFX.error);
		Assert.Contains(ch, c => c.isPlaying && c.clip.name == "error0");
		Assert.DoesNotContain(ch, c => c.isPlaying && c.clip.name == "click0");
		Assert.Contains(ch, c => c.isPlaying && c.clip.name == "coin0");
		p.Do("wait 1.5");
		Assert.All(ch, c => Assert.False(c.isPlaying));

		// Reward starts only after its 0.3 s delay.
		AudioManager.Play(AudioManager.SFX.reward);
		Assert.All(ch, c => Assert.False(c.isPlaying));
		p.Do("wait 0.5");
		Assert.Contains(ch, c => c.isPlaying && c.clip.name == "reward0");
		// Music is a singleton, so the second Play starts no second channel. It loops, so it still
		// plays at 2 s past its 1 s clip.
		AudioManager.Play(AudioManager.SFX.music);
		AudioManager.Play(AudioManager.SFX.music);
		Assert.Single(ch, c => c.clip != null && c.clip.name == "music0" && c.isPlaying && c.loop);
		p.Do("wait 2");
		Assert.Single(ch, c => c.clip.name == "music0" && c.isPlaying);
		// The shake's three 0.3 s clips play in turn. Sampling every 0.05 s for 2 s hears them in
		// order, and then only the music is left.
		AudioManager.Play(AudioManager.SFX.shake);
		List<string> heard = new List<string>();
		for (int i = 0; i < 40; i++) {
			foreach (AudioSource c in ch)
				if (c.isPlaying && c.clip.name.StartsWith("shake") && !heard.Contains(c.clip.name))
					heard.Add(c.clip.name);
			p.Do("wait 0.05");
		}
		Assert.Equal(new[] { "shake0", "shake1", "shake2" }, heard);
		Assert.Single(ch, c => c.isPlaying);
	}

	[Fact]
	public void Audio_StopAndPause_MuteBySettings()
	{
		using Play p = new Play();
		AudioSource[] ch = Audio(4);
		// Four channels hold music, counting, and gem delayed by 0.3 s.
		AudioManager.Play(AudioManager.SFX.music);
		AudioManager.Play(AudioManager.SFX.counting);
		AudioManager.PlayDelayed(AudioManager.SFX.gem, 0.3f);
		// A plain pause stops all but the music, which is not pausable.
		AudioManager.Pause(true);
		Assert.Single(ch, c => c.isPlaying);
		Assert.True(System.Array.Find(ch, c => c.isPlaying).clip.name == "music0");
		AudioManager.Pause(false);
		// Resuming brings back the music and the counting.
		Assert.Equal(2, System.Array.FindAll(ch, c => c.isPlaying).Length);
		// The second argument pauses the music as well.
		AudioManager.Pause(true, true);
		Assert.All(ch, c => Assert.False(c.isPlaying));
		AudioManager.Pause(false);
		AudioManager.Stop(AudioManager.SFX.counting);
		AudioManager.Stop(AudioManager.SFX.gem);
		// Stopping gem before its delay runs out keeps it from starting, so only the music plays.
		p.Do("wait 0.5");
		Assert.Single(ch, c => c.isPlaying);
		// Sound off mutes the click played after it but leaves the music as it was. Music off only
		// mutes the music once it is played again.
		UserStats.settings_soundOn = 0;
		AudioManager.Play(AudioManager.SFX.click);
		Assert.True(System.Array.Find(ch, c => c.isPlaying && c.clip.name == "click0").mute);
		Assert.False(System.Array.Find(ch, c => c.isPlaying && c.clip.name == "music0").mute);
		UserStats.settings_musicOn = 0;
		AudioManager.Stop(AudioManager.SFX.music);
		AudioManager.Play(AudioManager.SFX.music);
		Assert.True(System.Array.Find(ch, c => c.isPlaying && c.clip.name == "music0").mute);
	}

	// The channels of an AudioManager of the given channel count, in a scene of its own, with effects to test: simple
	// ones (click 1 s, priority 0; coin 1 s, 128; gem 1 s, 0; error 0.5 s, 200), a delayed one (reward, 0.3 s), looping music
	// (singleton, not pausable), a looping counting and a shake of three clips played in turn.
	static AudioSource[] Audio(int channels)
	{
		EngineDriver.RegisterScene("Audio", () => { });
		EngineDriver.LoadScene("Audio");
		// The object stays inactive until every effect is attached and ChannelsCount is set, so
		// AudioManager's Awake runs only when it is activated below.
		GameObject go = new GameObject("TestAudio");
		go.SetActive(false);
		Dictionary<AudioManager.SFX, SoundEffect> fx = new Dictionary<AudioManager.SFX, SoundEffect>();
		foreach (AudioManager.SFX s in new[] { AudioManager.SFX.click, AudioManager.SFX.coin, AudioManager.SFX.gem,
			AudioManager.SFX.error, AudioManager.SFX.reward, AudioManager.SFX.music, AudioManager.SFX.counting, AudioManager.SFX.shake }) {
			GameObject c = new GameObject(s.ToString());
			c.transform.parent = go.transform;
			SoundEffect se = fx[s] = c.AddComponent<SoundEffect>();
			se.sfx = s;
			se.clips = new[] { EngineDriver.MakeAudioClip(s + "0", 1f) };
		}
		fx[AudioManager.SFX.click].priority = 0;
		fx[AudioManager.SFX.gem].priority = 0;
		fx[AudioManager.SFX.error].priority = 200;
		fx[AudioManager.SFX.error].clips[0] = EngineDriver.MakeAudioClip("error0", 0.5f);
		fx[AudioManager.SFX.reward].delay = 0.3f;
		fx[AudioManager.SFX.music].playDuration = 1000f;
		fx[AudioManager.SFX.music].singleton = true;
		fx[AudioManager.SFX.music].pausable = false;
		fx[AudioManager.SFX.counting].playDuration = 1000f;
		fx[AudioManager.SFX.shake].clips = new[] { EngineDriver.MakeAudioClip("shake0", 0.3f),
			EngineDriver.MakeAudioClip("shake1", 0.3f), EngineDriver.MakeAudioClip("shake2", 0.3f) };
		fx[AudioManager.SFX.shake].playAllClip = true;
		AudioManager am = go.AddComponent<AudioManager>();
		am.ChannelsCount = channels;
		go.SetActive(true);
		// The channels are the AudioSource components on the manager's own object.
		return am.GetComponents<AudioSource>();
	}
}
