/*
 * Builds the Results scene's objects under one "Results" root and fills the fields of the
 * components it adds: a ResultsScreen with its result panels and bottom button bars, a MysteryGUI
 * with its gift objects and animations, a MysteryBox, an InfoPopup and an AudioManager with the
 * scene's sound effects. Build makes the hierarchy and sets references and starting states. Hero
 * data comes from MenuScene.HeroPrefab through Heroes, which also fixes how many hero icons and
 * crystal objects are made.
 */
using UnityEngine;

// The Results scene: the results screen with its panels and buttons, the mystery box and its GUI,
// the info popup and the audio. Achievements come from the menu scene (kept across loads).
public static class ResultsScene
{
	public static void Build()
	{
		Transform root = Kit.Obj("Results").transform;

		// ResultsScreen sits under the root, and its panels and buttons are made as its own
		// children, so fields like resultsPanel and bottom1 are all reached through this one
		// component.
		ResultsScreen rs = Kit.Add<ResultsScreen>("ResultsScreen", root);
		Transform t = rs.transform;

		rs.resultsPanel = Kit.Obj("ResultsPanel", t);
		Transform panel = rs.resultsPanel.transform;
		rs.cupPanel = Kit.Obj("CupPanel", panel);
		rs.scorePanel = Kit.Obj("ScorePanel", panel);
		rs.ScoreText = Kit.Label("ScoreText", rs.scorePanel.transform, "0");
		rs.multiplierObj = Kit.Obj("Multiplier", rs.scorePanel.transform).transform;
		rs.multiplierLbl = Kit.Label("MultiplierLbl", rs.multiplierObj, "x1");
		rs.coinPanel = Kit.Obj("CoinPanel", panel);
		Transform coins = rs.coinPanel.transform;
		rs.CoinsText = Kit.Label("CoinsText", coins, "0");
		rs.CoinBonusLbl = Kit.Obj("CoinBonusLbl", coins);
		rs.CoinBonusValueText = Kit.Label("CoinBonusValueText", coins);
		rs.coin2x = Kit.Obj("Coin2x", coins);
		rs.coin3x = Kit.Obj("Coin3x", coins);
		rs.coin6x = Kit.Obj("Coin6x", coins);
		// The three coin multiplier markers start hidden, so none of them shows until something
		// turns one on.
		rs.coin2x.SetActive(false);
		rs.coin3x.SetActive(false);
		rs.coin6x.SetActive(false);
		rs.corePanel = Kit.Obj("CorePanel", panel);
		Transform core = rs.corePanel.transform;
		rs.AliensKilled = Kit.Label("AliensKilled", core, "0");
		rs.BugsSavedText = Kit.Label("BugsSavedText", core, "0");
		rs.GemsText = Kit.Label("GemsText", core, "0");
		rs.SessionDistance = Kit.Label("SessionDistance", core, "0");
		rs.ScoreLevel = Kit.Label("ScoreLevel", core);
		rs.ScoreLevelInfo = Kit.Label("ScoreLevelInfo", core);
		rs.hintPanel = Kit.Obj("HintPanel", panel);

		rs.heroUnlockPanel = Kit.Obj("HeroUnlockPanel", panel);
		Transform unlock = rs.heroUnlockPanel.transform;
		// heroIcons and heroCrytals get the same length as heroPrefabs and are filled in the same
		// loop, so index i in each array belongs to the same hero. Their object names use the
		// prefab's ID rather than i.
		rs.heroPrefabs = Heroes();
		rs.heroIcons = new GameObject[rs.heroPrefabs.Length];
		rs.heroCrytals = new GameObject[rs.heroPrefabs.Length];
		for (int i = 0; i < rs.heroPrefabs.Length; i++) {
			rs.heroIcons[i] = Kit.Obj("HeroIcon" + rs.heroPrefabs[i].ID, unlock);
			rs.heroCrytals[i] = Kit.Obj("HeroCrystals" + rs.heroPrefabs[i].ID, unlock);
		}
		rs.heroUnlockInfo = Kit.Label("HeroUnlockInfo", unlock);
		rs.unlockedIcon = Kit.Obj("UnlockedIcon", unlock);

		// Bottom1 holds the buttons shown first; Bottom2, with only the continue button, is a
		// second bar made inactive right away.
		rs.bottom1 = Kit.Obj("Bottom1", t);
		Transform b1 = rs.bottom1.transform;
		rs.mainMenuButton = Kit.Button("MainMenuBtn", b1, "Main menu");
		rs.restartButton = Kit.Button("RestartBtn", b1, "Restart");
		rs.heroRoomButton = Kit.Button("HeroRoomBtn", b1, "Hero room");
		rs.shareBtn = Kit.Button("ShareBtn", b1, "Share");
		rs.share_stuff = Kit.Obj("ShareStuff", b1);
		rs.brag_stuff = Kit.Obj("BragStuff", b1);
		rs.competeBtn = Kit.Button("CompeteBtn", b1, "Compete");
		rs.competeText = Kit.Label("CompeteText", b1, "Compete with friends");
		rs.sunburst_friends = Kit.Obj("SunburstFriends", b1);
		rs.sunburst = Kit.Obj("Sunburst", b1);
		rs.doubleCoinBtn = Kit.Button("DoubleCoinBtn", b1, "Double coins");

		rs.bottom2 = Kit.Obj("Bottom2", t);
		rs.bottom2.SetActive(false);
		rs.continueBtn = Kit.Button("ContinueBtn", rs.bottom2.transform, "Continue");

		MysteryGUI mg = Kit.Add<MysteryGUI>("MysteryGUI", root);
		Transform m = mg.transform;
		mg.panel = Kit.Obj("MysteryPanel", m);
		// Label returns a component, but congrats is stored as its GameObject so it can be shown
		// and hidden as a whole.
		mg.congrats = Kit.Label("Congrats", m, "Level up!").gameObject;
		mg.levelText = Kit.Label("LevelText", m);
		mg.rewardText = Kit.Label("RewardText", m);
		mg.cap = Kit.Obj("Cap", m);
		mg.sunBurstRay = Kit.Obj("SunBurstRay", m);
		mg.alienShake = Kit.Obj("AlienShake", m);
		// The shaking alien is not kept in a field; it is reached only as a child of alienShake.
		Kit.Anim(Kit.Obj("Alien", mg.alienShake.transform), 1f, "shake");
		mg.giftAnim = Kit.Anim(Kit.Obj("Gift", m), 1f, "gift");
		mg.gift_headStart = Kit.Obj("GiftHeadStart", m);
		mg.gift_goldenAlien = Kit.Obj("GiftGoldenAlien", m);
		mg.gift_doubleCoin = Kit.Obj("GiftDoubleCoin", m);
		mg.gift_scoreMulti = Kit.Obj("GiftScoreMulti", m);
		mg.gift_powerupBoost = Kit.Obj("GiftPowerupBoost", m);
		mg.gift_relayHero = Kit.Obj("GiftRelayHero", m);
		mg.gift_coin = Kit.Obj("GiftCoin", m);
		mg.gift_gem1 = Kit.Obj("GiftGem1", m);
		mg.gift_gem2 = Kit.Obj("GiftGem2", m);
		mg.gift_gem3 = Kit.Obj("GiftGem3", m);
		mg.gift_gem4 = Kit.Obj("GiftGem4", m);
		mg.gift_diploma = Kit.Obj("GiftDiploma", m);

		// MysteryBox gets no fields set here; only its object is created under the root.
		Kit.Add<MysteryBox>("MysteryBox", root);

		InfoPopup ip = Kit.Add<InfoPopup>("InfoPopup", root);
		ip.titleLbl = Kit.Label("InfoTitle", ip.transform);
		ip.messageLbl = Kit.Label("InfoMessage", ip.transform);
		ip.okBtn = Kit.Button("InfoOkBtn", ip.transform, "OK");

		Transform audio = Kit.Add<AudioManager>("AudioManager", root).transform;
		Kit.Sfx(audio, AudioManager.SFX.click, 0.2f);
		Kit.Sfx(audio, AudioManager.SFX.back, 0.2f);
		Kit.Sfx(audio, AudioManager.SFX.buy, 0.5f);
		Kit.Sfx(audio, AudioManager.SFX.error, 0.5f);
		Kit.Sfx(audio, AudioManager.SFX.scoring, 1.5f);
		// The reward sound waits 0.2 seconds after it is asked to play.
		Kit.Sfx(audio, AudioManager.SFX.reward, 1f).delay = 0.2f;
		Kit.Sfx(audio, AudioManager.SFX.reward_flop, 0.5f);
		// the counting loops until ResultsScreen stops it; one at a time
		SoundEffect counting = Kit.Sfx(audio, AudioManager.SFX.counting, 0.1f);
		counting.playDuration = 1000f;
		counting.singleton = true;
		// the box rattles through its clips in random order
		SoundEffect shake = Kit.Sfx(audio, AudioManager.SFX.shake, 0.3f, 0.2f, 0.4f);
		// With both flags set, shake plays all of its clips, picking them in random order.
		shake.playAllClip = true;
		shake.playRandomClip = true;
		shake.priority = 64;
	}

	/// <summary>
	/// Makes five entries, one MenuScene.HeroPrefab call for each id from 0 to 4, so every hero
	/// array in Build has five slots.
	/// </summary>
	static Character[] Heroes()
	{
		Character[] heroes = new Character[5];
		for (int id = 0; id < heroes.Length; id++)
			heroes[id] = MenuScene.HeroPrefab(id);
		return heroes;
	}
}
