/*
 * Drives the menu scene through Play. Its Do method types host commands and returns everything
 * they print, and each case checks the printed screen, the saved prefs and the stats after each
 * step. Each Play is built from seed pairs saved before launch, so the first screen already
 * reflects them. Play.Returning adds a leading hero and a next hero to unlock, so the carousel has
 * a team. Open, ShortOfCoins and BackToMain fold the command sequences the cases repeat. Cases
 * wait after launch before tapping, because the intro camera move keeps the GUI camera off for a
 * while, as M1 checks.
 */
using UnityEngine;
using Xunit;

// The menu jobs M1-M13 and X1, played through the host's typed commands. A fresh game starts with
// Scout (hero 3) alone, no coins and no gems; most cases seed a returning player (Play.Returning).
public class MenuTests
{
	// The screen a tap on button opens once the main menu has come up.
	static string Open(Play p, string button)
	{
		// Do joins every command's output, and only show prints the screen, so the result is the
		// new screen. The first wait lets the menu come up before the tap, and the second lets the
		// screen change finish.
		return p.Do("wait 1", "tap " + button, "wait 1", "show");
	}

	// A tap on button short of coins: an error sound, then the shop.
	static void ShortOfCoins(Play p, string button)
	{
		// The error sound appears right after the tap, but the shop's coins tab only shows after a
		// further wait, so two Do calls are needed.
		Assert.Contains("sound error", p.Do("tap " + button, "show"));
		Assert.Contains("button CoinsTabBtn", p.Do("wait 1", "show"));
	}

	// The commands lead back to the main menu.
	static void BackToMain(Play p, params string[] commands)
	{
		// The output of the commands is joined with a separate show. With no commands, BackToMain
		// only checks the current screen, as M5's second case uses it.
		Assert.Contains("button PlayBtn", p.Do(commands) + p.Do("show"));
	}

	[Fact]
	public void M1_MainMenuShowsScoresTeamMultiplierCoinsAndMusic()
	{
		// The seeded stats must show on the menu labels as they are. The booster string on hero 3,
		// Scout, the one hero of a fresh game, is expected to read as x2 in TeamMultiLbl.
		using (Play p = new Play("BestScore", 1234, "ScoreLevel", 7, "Coins", 500, "Bug3_boosters", "scoreMultiplier:4")) {
			string s = p.Do("wait 1", "show");
			Assert.Contains("scene CharacterSelector", s);
			Assert.Contains("label BestScoreLbl \"1234\"", s);
			Assert.Contains("label ScoreLevelLbl \"7\"", s);
			Assert.Contains("label TeamMultiLbl \"x2\"", s);
			Assert.Contains("button CoinsBtn \"500\"", s);
			Assert.Contains("sound menu_music", s);
			Assert.Contains("sound nature", s);
		}
		// a first launch: no coins or gems yet; the intro camera move plays before the GUI comes up
		using (Play p = new Play()) {
			p.Do("wait 0.5");
			// At 0.5 s the intro camera animation still plays and the GUI camera is off. By 2.5 s
			// the GUI camera is on and the coins read 0.
			Assert.True(CharacterSelector.Instance.camAnim.isPlaying);
			Assert.False(CharacterSelector.Instance.guiCamera.enabled);
			Assert.Contains("button CoinsBtn \"0\"", p.Do("wait 2", "show"));
			// Gems has no menu label, so it is read through the stats command.
			Assert.Equal("0", p.Stat("Gems"));
			Assert.True(CharacterSelector.Instance.guiCamera.enabled);
		}
	}

	[Fact]
	public void M2_CarouselButtonsAndSwipeChangeTheShownHero()
	{
		// Bug0_STATUS 1 makes Hopper (hero 0) owned but outside the team, so his card offers
		// Equip. Shell, still locked, shows 0 of 100 crystals and a buy button.
		using (Play p = new Play(Play.Returning("Bug0_STATUS", 1))) {
			string s = p.Do("wait 1", "show");
			Assert.Contains("label HeroNameLbl \"Buzz\"", s);
			Assert.Contains("button EquipBtn \"Unequip\"", s);
			Assert.Contains("label LeaderInfoLbl \"Buzz is the Leader\"", s);

			s = p.Do("tap NextBtn", "wait 1", "show");
			Assert.Contains("label HeroNameLbl \"Hopper\"", s);
			Assert.Contains("button EquipBtn \"Equip\"", s);
			Assert.Contains("label EquipInfoLbl \"Hopper is not in team\"", s);

			s = p.Do("tap NextBtn", "wait 1", "show");
			Assert.Contains("label HeroNameLbl \"Shell\"", s);
			Assert.Contains("label CrystalsLbl \"0/100\"", s);
			Assert.Contains("text HeroPriceText \"N/A\"", s);
			Assert.Contains("button BuyHeroBtn", s);

			// A 400 px swipe to the left moves the carousel back one hero, from Shell to Hopper.
			s = p.Do("swipe 600 240 200 240 0.3", "wait 1", "show");
			Assert.Contains("label HeroNameLbl \"Hopper\"", s);

			s = p.Do("tap PrevBtn", "wait 1", "tap PrevBtn", "wait 1", "tap PrevBtn", "wait 1", "show");
			Assert.Contains("label HeroNameLbl \"Scout\"", s);
			Assert.Contains("label LeaderInfoLbl \"Tap to set as Leader\"", s);
		}
	}

	[Fact]
	public void M3_TeamEquipLeaderFullTeamAndLastHero()
	{
		// The team starts as Buzz leading and Scout behind, with Hopper and Glow owned but not
		// equipped. Hopper's booster string makes the multiplier x2 only while he is in the team;
		// unequipping him below brings it back to x1.
		using (Play p = new Play(Play.Returning("Bug0_STATUS", 1, "Bug2_STATUS", 1, "Bug0_boosters", "scoreMultiplier:4"))) {
			string s = p.Do("wait 1", "tap NextBtn", "wait 1", "tap EquipBtn", "show");
			Assert.Contains("label EquipInfoLbl \"Hopper in team now!\"", s);
			Assert.Contains("label TeamMultiLbl \"x2\"", s);
			Assert.Contains("button Slot3Btn \"Hopper\"", s);

			// Setting Hopper as leader moves him to slot 1 and saves his status as 2, the value
			// the leader has in these asserts.
			s = p.Do("tap SetLeaderBtn", "show");
			Assert.Contains("label LeaderInfoLbl \"Hopper is the Leader\"", s);
			Assert.Contains("button Slot1Btn \"Hopper\"", s);
			Assert.Equal("2", p.Saved("Bug0_STATUS"));

			// With Hopper, Buzz and Scout equipped the team is full, so equipping Glow is refused
			// with an error sound.
			s = p.Do("tap PrevBtn", "wait 1", "tap PrevBtn", "wait 1", "tap EquipBtn", "show");
			Assert.Contains("label HeroNameLbl \"Glow\"", s);
			Assert.Contains("label EquipInfoLbl \"Team is full! Unequip first.\"", s);
			Assert.Contains("sound error", s);

			s = p.Do("tap NextBtn", "wait 1", "tap NextBtn", "wait 1", "tap EquipBtn", "show");
			Assert.Contains("button EquipBtn \"Equip\"", s);
			Assert.Contains("label TeamMultiLbl \"x1\"", s);
			Assert.Equal("1", p.Saved("Bug0_STATUS"));

			// After Hopper and Buzz are unequipped, Scout is the last hero. Unequipping him is
			// refused, and he is saved as status 2, the leader's value.
			s = p.Do("tap PrevBtn", "wait 1", "tap EquipBtn", "tap PrevBtn", "wait 1", "tap PrevBtn", "wait 1", "tap EquipBtn", "show");
			Assert.Contains("label HeroNameLbl \"Scout\"", s);
			Assert.Contains("label EquipInfoLbl \"Hey, you need a Hero!\"", s);
			Assert.Contains("sound error", s);
			Assert.Equal("2", p.Saved("Bug3_STATUS"));
		}
	}

	[Fact]
	public void M4_EnoughGemsUnlockTheNextHeroIntoTheTeam()
	{
		// The 100 seeded gems match Shell's 0/100 crystal count from M2, so the launch unlocks
		// Shell. Gems drop from 100 to 0, nextUnlockingHeroID resets to 0, and Shell (hero 4) is
		// saved as leader with status 2. The old team moves down: Buzz goes from 2 to 3 and Scout
		// from 3 to 4.
		using (Play p = new Play("nextUnlockingHeroID", 4, "Gems", 100, "Bug1_STATUS", 2, "Bug3_STATUS", 3)) {
			string s = p.Do("wait 1", "show");
			Assert.Contains("label HeroNameLbl \"Shell\"", s);
			Assert.Contains("label LeaderInfoLbl \"Shell is the Leader\"", s);
			Assert.Contains("label JustUnlockedLbl", s);
			Assert.Equal("0", p.Stat("Gems"));
			Assert.Equal("0", p.Stat("nextUnlockingHeroID"));
			Assert.Equal("2", p.Saved("Bug4_STATUS"));
			Assert.Equal("3", p.Saved("Bug1_STATUS"));
			Assert.Equal("4", p.Saved("Bug3_STATUS"));
		}
	}

	[Fact]
	public void M5_HeroRoomUpgradesSlidesAndGoesBack()
	{
		using (Play p = new Play(Play.Returning("Coins", 700))) {
			string s = Open(p, "HeroRoomBtn");
			Assert.Contains("label SkillNameLbl \"Rocket Time\"", s);
			Assert.Contains("label SkillLevelLbl \"Level 0/5\"", s);

			// The first Rocket Time level costs 500 coins (700 to 200). It is saved on the leading
			// hero's booster string as respawn:1.
			s = p.Do("tap UpgradeBtn", "show");
			Assert.Contains("label SkillLevelLbl \"Level 1/5\"", s);
			Assert.Contains("label SkillValueLbl \"60\"", s);
			Assert.Equal("200", p.Stat("Coins"));
			Assert.Equal("respawn:1", p.Saved("Bug1_boosters"));

			// A 160 px swipe to the left slides to the next skill, and the previous one leaves the
			// screen.
			s = p.Do("swipe 600 240 440 240 0.3", "wait 1", "show");
			Assert.Contains("label SkillNameLbl \"Shield Time\"", s);
			Assert.DoesNotContain("Rocket Time", s);

			// 200 coins are too few for the Shield Time upgrade, so the tap leads to the shop and
			// the coins stay at 200.
			ShortOfCoins(p, "UpgradeBtn");
			Assert.Equal("200", p.Stat("Coins"));

			// Leaving the shop returns to the hero room sheet, whose back button reaches the main
			// menu.
			BackToMain(p, "tap ShopExitBtn", "wait 1", "tap SheetBackBtn", "wait 1");
		}
		// back while the camera still moves in, on the room's first opening
		using (Play p = new Play()) {
			// Escape comes straight after the tap, with no wait, while the room's first camera
			// move is still running. The output must carry no error, and the main menu must come
			// back.
			string s = p.Do("wait 1", "tap HeroRoomBtn", "key Escape", "wait 1");
			Assert.DoesNotContain("Error", s);
			BackToMain(p);
		}
	}

	[Fact]
	public void M6_BoosterMenuBuysDiscardsAndStartsTheRun()
	{
		// With the tutorial setting off, Play opens the booster menu. The second case, a fresh
		// game, gets a control choice instead.
		using (Play p = new Play("settings_tutorial", 0, "Coins", 1500)) {
			p.Do("wait 1");
			// One second after launch the run scene is fully loaded and held back from activating.
			Assert.True(AsyncLoader.Instance.isSceneReadyToActivate);
			Assert.Equal(1f, AsyncLoader.Instance.progress);
			string s = p.Do("tap PlayBtn", "wait 1", "tap HeadStartBtn", "show");
			Assert.Contains("label HeadStartCountLbl \"1\"", s);
			Assert.Contains("label HeadStartIcon \"Head Start\"", s);
			// A Head Start costs 1000 here (1500 to 500), and the count is saved at once.
			Assert.Equal("500", p.Stat("Coins"));
			Assert.Equal("1", p.Saved("bHeadStartCount"));

			ShortOfCoins(p, "GoldenAlienBtn");

			BackToMain(p, "tap ShopExitBtn", "wait 1", "tap BoosterBackBtn", "wait 1");
			// Leaving the booster menu leaves no booster active.
			Assert.Empty(BoosterManager.activeBoosters);

			s = p.Do("tap PlayBtn", "wait 1", "tap BoosterStartBtn", "show");
			Assert.Contains("scene MapGeneratorTest", s);
			// Starting the run takes the bought Head Start out of the saved count and makes it an
			// active booster.
			Assert.Equal("0", p.Saved("bHeadStartCount"));
			Assert.Contains(Booster.eBoosterType.headStart, BoosterManager.activeBoosters);
		}
		using (Play p = new Play()) {
			string s = Open(p, "PlayBtn");
			Assert.Contains("button TiltBtn \"Tilt\"", s);
			Assert.DoesNotContain("BoosterStartBtn", s);
			Assert.Contains("scene MapGeneratorTest", p.Do("tap TiltBtn", "show"));
			// Choosing Tilt saves control setting 1 and starts the run at once; M8 shows value 2
			// for a different control.
			Assert.Equal("1", p.Saved("settings_control"));
		}
	}

	[Fact]
	public void M7_ShopRefusesPurchasesAndCreditsEarnItemsOnce()
	{
		using (Play p = new Play("Coins", 100)) {
			string s = Open(p, "ShopBtn");
			Assert.Contains("label ItemNameLbl \"Coin Pack 1\"", s);
			Assert.Contains("label ItemNameLbl \"Save-Me Pack\"", s);
			Assert.Contains("text ItemPriceText \"BUY\"", s);

			// The purchase is refused: an info popup and an error sound appear, and the coins stay
			// at 100.
			s = p.Do("tap BuyBtn", "wait 0.2", "show");
			Assert.Contains("label InfoTitleLbl \"Purchase failed\"", s);
			Assert.Contains("sound error", s);
			Assert.Equal("100", p.Stat("Coins"));

			s = p.Do("tap InfoOkBtn", "tap EarnTabBtn", "wait 1", "show");
			Assert.Contains("label ItemNameLbl \"Like\"", s);
			Assert.DoesNotContain("Video", s);

			// The Like item is credited when tapped: 100 + 250 = 350 coins. It then leaves the
			// list, and ECILike is saved as 1.
			s = p.Do("tap EarnBtn#3", "show");
			Assert.Contains("[OpenURL] http://www.facebook.com/", s);
			Assert.DoesNotContain("\"Like\"", s);
			Assert.Equal("350", p.Stat("Coins"));
			Assert.Equal("1", p.Saved("ECILike"));

			s = p.Do("tap BoostersTabBtn", "wait 1", "show");
			Assert.Contains("label ItemNameLbl \"Coin Doubler\"", s);

			BackToMain(p, "tap ShopExitBtn", "wait 1");
			// After a restart the saved flag still keeps Like off the earn tab, so it can be
			// credited only once.
			p.Restart();
			Assert.DoesNotContain("\"Like\"", p.Do("wait 1", "tap ShopBtn", "tap EarnTabBtn", "wait 1", "show"));
		}
	}

	[Fact]
	public void M8_SettingsToggleAndSave()
	{
		using (Play p = new Play()) {
			string s = Open(p, "SettingsBtn");
			Assert.Contains("button MusicBtn \"Music: On\"", s);

			// SettingsTapBtn sets the control to lr1, saved as 2. Music turned off leaves
			// menu_music playing muted rather than stopped.
			s = p.Do("tap MusicBtn", "tap SoundBtn", "tap TutorialBtn", "tap SettingsTapBtn", "show");
			Assert.Contains("button MusicBtn \"Music: Off\"", s);
			Assert.Contains("button SoundBtn \"Sound: Off\"", s);
			Assert.Contains("button TutorialBtn \"Tutorial: Off\"", s);
			Assert.Contains("sound menu_music muted", s);
			Assert.Equal("0", p.Saved("settings_musicOn"));
			Assert.Equal("0", p.Saved("settings_soundOn"));
			Assert.Equal("0", p.Saved("settings_tutorial"));
			Assert.Equal("2", p.Saved("settings_control"));
			Assert.Equal(MoverController.ControlType.lr1, SettingsMenu.Control);

			BackToMain(p, "tap SettingsBackBtn", "wait 1");
		}
	}

	[Fact]
	public void M9_AchievementsAndFriendsSignInAndShowTheirUI()
	{
		using (Play p = new Play("Gems", 50)) {
			// Tapping Achievements signs the local user in and prints the achievements UI. The
			// achievement tied to character 1 is expected at 100% with 50 gems saved.
			string s = p.Do("wait 1", "tap AchievementsBtn");
			Assert.Contains("[Achievements]", s);
			Assert.Contains(Achievements.UnlockAchievementIDsByCharacterID[1] + " 100%", s);
			Assert.True(Social.localUser.authenticated);
			Assert.Contains("[Leaderboards]", p.Do("tap FriendsBtn"));
		}
	}

	[Fact]
	public void M10_PrizesAndQuitPopupsOpenAndClose()
	{
		using (Play p = new Play()) {
			// The prizes popup covers the main menu, so PlayBtn is absent until its back button is
			// tapped.
			string s = Open(p, "TeamMultiBtn");
			Assert.Contains("label Prize1Lbl", s);
			Assert.DoesNotContain("PlayBtn", s);
			BackToMain(p, "tap PrizesBackBtn", "wait 1");

			// On the main menu, Escape opens the quit popup, a second Escape closes it, and
			// QuitYesBtn quits.
			s = p.Do("key Escape", "wait 1", "show");
			Assert.Contains("label QuitLbl \"Quit the game?\"", s);
			Assert.DoesNotContain("PlayBtn", s);
			BackToMain(p, "key Escape", "wait 1");

			Assert.Contains("[Quit]", p.Do("key Escape", "wait 1", "tap QuitYesBtn"));
		}
	}

	[Fact]
	public void M11_BuyingALockedHeroIsRefused()
	{
		using (Play p = new Play(Play.Returning())) {
			// Hopper is not owned in the returning seed, and with 0 of 150 crystals the buy is
			// refused. He stays locked, and Bug0_STATUS is never written.
			string s = p.Do("wait 1", "tap NextBtn", "wait 1", "tap BuyHeroBtn", "wait 0.2", "show");
			Assert.Contains("label HeroNameLbl \"Hopper\"", s);
			Assert.Contains("sound error", s);
			Assert.Contains("button BuyHeroBtn", s);
			Assert.Contains("label CrystalsLbl \"0/150\"", s);
			Assert.Null(p.Saved("Bug0_STATUS"));
		}
	}

	[Fact]
	public void M12_HeroPreviewStartsARunWithTwoLockedHeroes()
	{
		// One played session with no gems brings up the preview of two locked heroes. Playing it
		// stores their IDs, 1 and 4, and opens the booster menu, from which the run starts.
		using (Play p = new Play("PlayedSessions", 1, "Gems", 0, "settings_tutorial", 0)) {
			string s = p.Do("wait 1", "show");
			Assert.Contains("label PreviewHero1Lbl \"Buzz\"", s);
			Assert.Contains("label PreviewHero2Lbl \"Shell\"", s);

			s = p.Do("tap PreviewPlayBtn", "wait 1", "show");
			Assert.Contains("button BoosterStartBtn", s);
			Assert.Equal(1, HeroPreviewPopup.previewHeroID1);
			Assert.Equal(4, HeroPreviewPopup.previewHeroID2);
			Assert.Contains("scene MapGeneratorTest", p.Do("tap BoosterStartBtn", "show"));
		}
	}

	[Fact]
	public void M13_SocialButtonsOpenLinksAndRecordingIsHidden()
	{
		using (Play p = new Play("settings_tutorial", 0)) {
			// Each social button prints an opened link and leaves the menu in place. No recording
			// button appears on the main menu or the booster menu.
			string s = p.Do("wait 1", "tap FacebookBtn", "tap TwitterBtn", "tap YouTubeBtn", "show");
			Assert.Contains("[OpenURL] http://www.facebook.example/", s);
			Assert.Contains("[OpenURL] http://www.twitter.example/", s);
			Assert.Contains("[OpenURL] http://www.youtube.example/", s);
			Assert.DoesNotContain("EveryplayBtn", s);
			Assert.DoesNotContain("RecO", p.Do("tap PlayBtn", "wait 1", "show"));
		}
	}

	[Fact]
	public void X1_StatsSettingsHeroesAndLevelsSurviveARestart()
	{
		// The steps trace as follows: music off, a Head Start for 1000 (5000 to 4000), one hero
		// room upgrade for 500 (to 3500), then Hopper equipped. After a restart the stats print
		// the same, and the menu shows Hopper, muted music and the upgrade level.
		using (Play p = new Play(Play.Returning("settings_tutorial", 0, "Coins", 5000, "Bug0_STATUS", 1))) {
			p.Do("wait 1", "tap SettingsBtn", "wait 1", "tap MusicBtn", "tap SettingsBackBtn", "wait 1",
				"tap PlayBtn", "wait 1", "tap HeadStartBtn", "tap BoosterBackBtn", "wait 1",
				"tap HeroRoomBtn", "wait 1", "tap UpgradeBtn", "tap SheetBackBtn", "wait 1",
				"tap NextBtn", "wait 1", "tap EquipBtn");
			string before = p.Do("stats");
			Assert.Contains("Coins 3500", before);

			p.Restart();
			Assert.Equal(before, p.Do("stats"));
			string s = p.Do("wait 1", "show");
			Assert.Contains("button Slot3Btn \"Hopper\"", s);
			Assert.Contains("sound menu_music muted", s);
			s = p.Do("tap HeroRoomBtn", "wait 1", "show");
			Assert.Contains("label SkillLevelLbl \"Level 1/5\"", s);
		}
	}
}
