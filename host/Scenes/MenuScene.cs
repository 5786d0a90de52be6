/*
 * Builds the menu scene's object tree by hand. Build makes two cameras, an audio manager with one
 * sound per effect, and a GUI root, then passes that root to one helper per menu. Each helper
 * creates objects through Kit and fills its component's public fields with the buttons, labels and
 * objects it has just made. Hero data sits in parallel static arrays indexed by hero id 0 to 4,
 * which HeroPrefab reads for each id. Object names set here are exactly what the host's show
 * command prints and what its tap command matches, so renaming a button changes the command a
 * player types.
 */
using System.Collections.Generic;
using UnityEngine;

// The menu scene "CharacterSelector": main menu, hero carousel and info panel, team, hero room,
// booster menu, shop, settings and popups, with blank placeholder art.
public static class MenuScene
{
	/// <summary>
	/// The four hero arrays are parallel and indexed by id, so they must keep the same length
	/// (five, matching the loops in MainMenu and Selector) and the same order.
	/// </summary>
	static readonly string[] heroNames = { "Hopper", "Buzz", "Glow", "Scout", "Shell" };
	static readonly string[] heroDescrs = {
		"Jumps far and gathers coins with a magnet.",
		"Fast flyer who rides rockets.",
		"Shines a shield over the flock.",
		"The first bug of every flock.",
		"Hard shell, good aim."
	};
	/// <summary>
	/// HeroPrefab copies the entry for its id into crystalPrice; for example, hero 2 gets 200 and
	/// hero 3 gets 0.
	/// </summary>
	static readonly int[] crystalPrices = { 150, 50, 200, 0, 100 };
	/// <summary>
	/// Magnet appears twice (ids 0 and 3), so both of those heroes get the same pair of magnet
	/// boosters in HeroPrefab.
	/// </summary>
	static readonly Pickup.ePickupType[] abilities = {
		Pickup.ePickupType.magnet, Pickup.ePickupType.speedBoost, Pickup.ePickupType.shield,
		Pickup.ePickupType.magnet, Pickup.ePickupType.shoot
	};

	public static void Build()
	{
		// The main camera sits at z -20, the same spot the selector's CamPos is given below.
		Camera main = Kit.Add<Camera>("Main Camera");
		main.transform.position = new Vector3(0f, 0f, -20f);
		Camera gui = Kit.Add<Camera>("GUI Camera");
		gui.transform.position = new Vector3(0f, 0f, -1000f);
		// Swipes count in the middle band of the screen (given in GUI world space, as in the editor).
		Vector3 swypeMin = gui.ScreenToWorldPoint(new Vector3(0f, Screen.height * 0.2f, 10f));
		// Both corners are taken at depth 10 in front of the GUI camera, so they lie in one plane.
		// The same pair goes to both the selector and the sheet, so the two respond over the same
		// band.
		Vector3 swypeMax = gui.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height * 0.8f, 10f));

		// The effect objects are children of the AudioManager object, so they exist before any
		// component wakes.
		Audio(Kit.Add<AudioManager>("AudioManager").transform);
		Kit.Add<Achievements>("Achievements");
		Kit.Add<AsyncLoader>("AsyncLoader");

		// Roots are walked in creation order, so the GUI tree is listed before the
		// CharacterSelector root made later by Selector. The order of the calls below sets the
		// order of objects under GUI, which is the order show prints them in.
		Transform ui = Kit.Obj("GUI").transform;
		MoneyMenu money = Kit.Add<MoneyMenu>("MoneyMenu", ui);
		money.coinBtn = Kit.Button("CoinsBtn", money.transform);

		MainMenu(ui);
		Selector(swypeMin, swypeMax, gui);
		Boosters(ui);
		Shop(ui);
		Sheet(ui, swypeMin, swypeMax, gui);

		// The steering buttons are named with a Settings prefix, so they differ from the booster
		// menu's TiltBtn, TapBtn and SlideBtn, and each can be tapped by its own name with no #k
		// suffix.
		SettingsMenu settings = Kit.Add<SettingsMenu>("SettingsMenu", ui);
		settings.backBtn = Kit.Button("SettingsBackBtn", settings.transform, "Back");
		settings.musicBtn = Kit.Button("MusicBtn", settings.transform);
		settings.soundBtn = Kit.Button("SoundBtn", settings.transform);
		settings.tutorialBtn = Kit.Button("TutorialBtn", settings.transform);
		settings.swipeBtn = Kit.Button("SettingsSwipeBtn", settings.transform, "Swipe");
		settings.tiltBtn = Kit.Button("SettingsTiltBtn", settings.transform, "Tilt");
		settings.tapBtn = Kit.Button("SettingsTapBtn", settings.transform, "Tap");

		QuitPopup quit = Kit.Add<QuitPopup>("QuitPopup", ui);
		Kit.Label("QuitLbl", quit.transform, "Quit the game?");
		quit.yesBtn = Kit.Button("QuitYesBtn", quit.transform, "Yes");
		quit.noBtn = Kit.Button("QuitNoBtn", quit.transform, "No");

		// panels and prizes are parallel lists: the i-th prize label is made under the i-th panel.
		PrizesPopup prizes = Kit.Add<PrizesPopup>("PrizesPopup", ui);
		prizes.bgrPanel = Kit.Obj("PrizesPanel", prizes.transform);
		prizes.sunburst = Kit.Obj("PrizesSunburst", prizes.transform);
		prizes.alienShake = Kit.Obj("AlienShake", prizes.transform);
		// The shaking model gets only the one clip, named "shake".
		Kit.Add<Animation>("AlienModel", prizes.alienShake.transform).AddClip(Kit.Clip("shake", 1f), "shake");
		prizes.panels = new List<GameObject>();
		prizes.prizes = new List<GameObject>();
		// The loop names panels and labels from 1, giving PrizePanel1 with Prize1Lbl up to
		// PrizePanel3 with Prize3Lbl.
		string[] prizeTexts = { "Score level 6: a booster box", "Score level 15: a gem box", "Score level 51: the diploma" };
		for (int i = 0; i < prizeTexts.Length; i++) {
			prizes.panels.Add(Kit.Obj("PrizePanel" + (i + 1), prizes.transform));
			prizes.prizes.Add(Kit.Label("Prize" + (i + 1) + "Lbl", prizes.panels[i].transform, prizeTexts[i]).gameObject);
		}
		prizes.menuButton = Kit.Button("PrizesBackBtn", prizes.transform, "Back");

		HeroPreviewPopup preview = Kit.Add<HeroPreviewPopup>("HeroPreviewPopup", ui);
		Kit.Label("PreviewLbl", preview.transform, "Try two heroes in your next run!");
		// The two hero-name labels are left blank here.
		preview.hero1Name = Kit.Label("PreviewHero1Lbl", preview.transform);
		preview.hero2Name = Kit.Label("PreviewHero2Lbl", preview.transform);
		preview.playBtn = Kit.Button("PreviewPlayBtn", preview.transform, "Play");
		preview.closeBtn = Kit.Button("PreviewCloseBtn", preview.transform, "Close");

		InfoPopup info = Kit.Add<InfoPopup>("InfoPopup", ui);
		info.titleLbl = Kit.Label("InfoTitleLbl", info.transform);
		info.messageLbl = Kit.Label("InfoMessageLbl", info.transform);
		info.okBtn = Kit.Button("InfoOkBtn", info.transform, "OK");
	}

	// One SoundEffect per AudioManager.SFX, each with a silent clip named after it; music and
	// nature loop.
	static void Audio(Transform parent)
	{
		// Each SFX value gets its own SoundEffect. Kit.Sfx is given a single length, so each clip
		// is named after the effect itself, for example "music", which is the name show prints on
		// a "sound" line.
		foreach (AudioManager.SFX sfx in System.Enum.GetValues(typeof(AudioManager.SFX))) {
			// Only these three effects get a 30-second clip, a playDuration of 1000 and singleton
			// set; every other effect gets a half-second clip and a playDuration of -1.
			bool loop = sfx == AudioManager.SFX.music || sfx == AudioManager.SFX.menu_music || sfx == AudioManager.SFX.nature;
			SoundEffect se = Kit.Sfx(parent, sfx, loop ? 30f : 0.5f);
			se.playDuration = loop ? 1000f : -1f;
			se.singleton = loop;
		}
	}

	static void MainMenu(Transform ui)
	{
		MainMenu m = Kit.Add<MainMenu>("MainMenu", ui);
		Transform t = m.transform;
		m.scorePanel = Kit.Obj("ScorePanel", t);
		m.bestScore = Kit.Label("BestScoreLbl", m.scorePanel.transform);
		m.scoreLevel = Kit.Label("ScoreLevelLbl", m.scorePanel.transform);
		m.teamMultiBtn = Kit.Button("TeamMultiBtn", t, "Prizes");
		m.teamMultiLbl = Kit.Label("TeamMultiLbl", t);
		m.prev = Kit.Button("PrevBtn", t, "<");
		m.next = Kit.Button("NextBtn", t, ">");
		m.start = Kit.Button("PlayBtn", t, "Play");
		m.heroRoomBtn = Kit.Button("HeroRoomBtn", t, "Hero Room");
		m.shopBtn = Kit.Button("ShopBtn", t, "Shop");
		m.settings = Kit.Button("SettingsBtn", t, "Settings");
		m.achievements = Kit.Button("AchievementsBtn", t, "Achievements");
		m.friendsBtn = Kit.Button("FriendsBtn", t, "Friends");
		m.everyPlayBtn = Kit.Button("EveryplayBtn", t, "Replays");
		m.fbBtn = Kit.Button("FacebookBtn", t, "Facebook");
		m.twitterBtn = Kit.Button("TwitterBtn", t, "Twitter");
		m.youtubeBtn = Kit.Button("YouTubeBtn", t, "YouTube");
		m.socialButtons = Kit.Obj("SocialButtons", t);
		m.sunburst = Kit.Obj("Sunburst", t);
		m.webView = Kit.Obj("WebView", t);
		m.adLayer = Kit.Obj("AdLayer", t);
		// The ad layer starts inactive, so Walk skips it and its subtree, and show does not list
		// it until something activates it.
		m.adLayer.SetActive(false);

		TeamPanel team = Kit.Add<TeamPanel>("TeamPanel", t);
		team.slotButtons = new UIButton[3];
		// This makes Slot1Btn, Slot2Btn and Slot3Btn, in that order.
		for (int i = 0; i < 3; i++)
			team.slotButtons[i] = Kit.Button("Slot" + (i + 1) + "Btn", team.transform);

		CharacterInfoPanel p = Kit.Add<CharacterInfoPanel>("CharacterInfoPanel", t);
		m.characterInfoPanel = p.gameObject;
		Transform pt = p.transform;
		p.nameLbl = Kit.Label("HeroNameLbl", pt);
		p.descriptionLbl = Kit.Label("HeroDescrLbl", pt);
		p.crystalInfo = Kit.Label("CrystalsLbl", pt);
		p.equipInfo = Kit.Label("EquipInfoLbl", pt);
		p.equipButton = Kit.Button("EquipBtn", pt);
		p.buyButton = Kit.Button("BuyHeroBtn", pt, "Buy");
		p.priceText = Kit.Text("HeroPriceText", p.buyButton.transform);
		p.buySunburst = Kit.Obj("BuySunburst", p.buyButton.transform);
		p.leaderInfoLbl = Kit.Label("LeaderInfoLbl", pt);
		p.leaderTrueBtn = Kit.Button("LeaderBtn", pt, "Leader");
		p.leaderFalseBtn = Kit.Button("SetLeaderBtn", pt, "Set Leader");
		p.leaderSunburst = Kit.Obj("LeaderSunburst", p.leaderFalseBtn.transform);
		p.warningSign = Kit.Add<PackedSprite>("WarningSign", pt);
		p.justUnlocked = Kit.Label("JustUnlockedLbl", pt, "Unlocked!").gameObject;
		// These three arrays are indexed by bug id. The crystal entry for
		// CharacterStats.defaultBugID stays null, in line with HeroPrefab, which gives that hero
		// no crystal prefab and no SKU; any reader of crystalsByBugID must allow a null entry
		// there.
		p.crystalsByBugID = new GameObject[5];
		p.skillIconsByBugID = new GameObject[5];
		p.heroBgrsByBugID = new GameObject[5];
		for (int id = 0; id < 5; id++) {
			if (id != CharacterStats.defaultBugID)
				p.crystalsByBugID[id] = Kit.Obj("Crystal" + id, pt);
			p.skillIconsByBugID[id] = Kit.Obj("SkillIcon" + id, pt);
			p.heroBgrsByBugID[id] = Kit.Obj("HeroBgr" + id, pt);
		}
	}

	static void Selector(Vector3 swypeMin, Vector3 swypeMax, Camera gui)
	{
		// The selector is made as a scene root, not under the GUI object.
		CharacterSelector s = Kit.Add<CharacterSelector>("CharacterSelector");
		Transform t = s.transform;
		s.guiCamera = gui;
		s.swypeAreaMin = swypeMin;
		s.swypeAreaMax = swypeMax;
		s.camPos = Kit.Obj("CamPos", t).transform;
		// CamPos matches the main camera's start position. LeftPos and RightPos sit 30 units to
		// either side of ShowPos, which stays at the origin turned 180 degrees about y.
		s.camPos.position = new Vector3(0f, 0f, -20f);
		s.camAnim = Kit.Add<Animation>("CamAnim", t);
		s.camAnim.AddClip(Kit.Clip("intro", 2f), "intro");
		s.showPos = Kit.Obj("ShowPos", t).transform;
		s.showPos.rotation = Quaternion.Euler(0f, 180f, 0f);
		s.leftPos = Kit.Obj("LeftPos", t).transform;
		s.leftPos.position = new Vector3(-30f, 0f, 0f);
		s.rightPos = Kit.Obj("RightPos", t).transform;
		s.rightPos.position = new Vector3(30f, 0f, 0f);
		s.bgr2 = Kit.Obj("Bgr2", t);
		// Bgr2 is built but starts inactive.
		s.bgr2.SetActive(false);
		s.CharactersPrefabs = new Character[5];
		s.highPolyMeshes = new Mesh[5];
		s.highResMaterials = new Material[5];
		// Each hero id gets a prefab plus a high-poly mesh and material stored at the same index.
		for (int id = 0; id < 5; id++) {
			s.CharactersPrefabs[id] = HeroPrefab(id);
			s.highPolyMeshes[id] = Kit.Mesh("HeroMeshHigh" + id);
			s.highResMaterials[id] = Kit.Mat("HeroMaterialHigh" + id);
		}
	}

	// The hero prefab of the given id (0-4): the character with its boosters, the bug with its model
	// and animations, and a collider for taps. Hero 3 is the default bug.
	public static Character HeroPrefab(int id)
	{
		// The hero is a prefab root, so it is a template; the scene works on copies made by
		// Instantiate.
		GameObject go = Kit.Prefab("Hero" + id);
		// This collider keeps its default non-trigger setting, unlike the boxes from Kit.Box, and
		// is two units on each side.
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(2f, 2f, 2f);
		Bogyo bogyo = go.AddComponent<Bogyo>();
		bogyo.visual = Kit.Add<Animation>("Visual", go.transform).transform;
		// One blank one-second clip is added per eBugAnim value, named after that value. The clips
		// go on the Animation of the "Visual" child, which is reached through the legacy animation
		// property of its transform.
		foreach (eBugAnim a in System.Enum.GetValues(typeof(eBugAnim)))
			bogyo.visual.animation.AddClip(Kit.Clip(a.ToString(), 1f), a.ToString());
		SkinnedMeshRenderer body = Kit.Add<SkinnedMeshRenderer>("Body", bogyo.visual);
		body.sharedMesh = Kit.Mesh("HeroMesh" + id);
		body.material = Kit.Mat("HeroMaterial" + id);

		Character c = go.AddComponent<Character>();
		c.ID = id;
		c.Name = heroNames[id];
		c.Descr = heroDescrs[id];
		c.isHero = true;
		c.crystalPrice = crystalPrices[id];
		c.pickupAbility = abilities[id];
		c.Price = new Price();
		// Only heroes other than the default bug get a "hero_<id>" SKU and a crystal prefab
		// carrying a collider.
		if (id != CharacterStats.defaultBugID) {
			c.SKU = "hero_" + id;
			GameObject crystal = Kit.Prefab("Crystal" + id);
			crystal.AddComponent<BoxCollider>();
			c.crystalPrefab = crystal;
		}
		c.boosters = go.AddComponent<CharacterBoosters>();
		// Three boosters are common to every hero. The ability adds two, id parity adds one, and
		// heroes other than the default add coinMultiplier. For example, id 1 (speedBoost, odd)
		// gets respawn, scoreMultiplier, coinBonus, powerupRocket, powerupFillrateRocket and
		// pickupFreq, plus coinMultiplier unless it is the default bug.
		List<Booster.eBoosterType> types = new List<Booster.eBoosterType> {
			Booster.eBoosterType.respawn, Booster.eBoosterType.scoreMultiplier, Booster.eBoosterType.coinBonus
		};
		// An ability outside these four cases adds no powerup boosters; every entry in abilities
		// matches one of the cases.
		switch (c.pickupAbility) {
		case Pickup.ePickupType.magnet:
			types.AddRange(new[] { Booster.eBoosterType.powerupMagnet, Booster.eBoosterType.powerupFillrateMagnet });
			break;
		case Pickup.ePickupType.speedBoost:
			types.AddRange(new[] { Booster.eBoosterType.powerupRocket, Booster.eBoosterType.powerupFillrateRocket });
			break;
		case Pickup.ePickupType.shield:
			types.AddRange(new[] { Booster.eBoosterType.powerupShield, Booster.eBoosterType.powerupFillrateShield });
			break;
		case Pickup.ePickupType.shoot:
			types.AddRange(new[] { Booster.eBoosterType.powerupShoot, Booster.eBoosterType.powerupFillrateShoot });
			break;
		}
		types.Add(id % 2 == 0 ? Booster.eBoosterType.gemFreq : Booster.eBoosterType.pickupFreq);
		if (id != CharacterStats.defaultBugID)
			types.Add(Booster.eBoosterType.coinMultiplier);
		// Each type becomes its own Booster component on the hero root, added in list order.
		foreach (Booster.eBoosterType bt in types)
			go.AddComponent<Booster>().type = bt;
		return c;
	}

	/// <summary>
	/// preRun, preRunNames and preRunPrices are parallel arrays of six, matching the six cards
	/// built in Boosters. Each name also forms the object names, such as TripleCoinCard and
	/// TripleCoinBtn.
	/// </summary>
	static readonly Booster.eBoosterType[] preRun = {
		Booster.eBoosterType.headStart, Booster.eBoosterType.goldenAlien, Booster.eBoosterType.coinMultiplier,
		Booster.eBoosterType.scoreMultiplier, Booster.eBoosterType.powerupDurationBoost, Booster.eBoosterType.relayHero
	};
	static readonly string[] preRunNames = { "HeadStart", "GoldenAlien", "TripleCoin", "ScoreBoost", "PowerupBoost", "RelayHero" };
	static readonly int[] preRunPrices = { 1000, 1500, 2000, 2000, 1500, 3000 };

	static void Boosters(Transform ui)
	{
		BoosterMenu b = Kit.Add<BoosterMenu>("BoosterMenu", ui);
		Transform t = b.transform;
		b.mainScreen = Kit.Obj("BoosterMainScreen", t);
		b.bothScreen = Kit.Obj("BoosterBothScreen", t);
		b.gemObj = Kit.Obj("BoosterGem", t);
		b.coinObj = Kit.Obj("BoosterCoin", t);
		b.hintView = Kit.Add<HintView>("HintView", t);
		b.hintView.hintLbl = Kit.Label("HintLbl", b.hintView.transform);
		b.boosterCards = new BoosterCard[6];
		GameObject[] icons = new GameObject[6];
		for (int i = 0; i < 6; i++) {
			BoosterCard card = Kit.Add<BoosterCard>(preRunNames[i] + "Card", b.mainScreen.transform);
			card.boosterType = preRun[i];
			card.price = preRunPrices[i];
			// Card i takes the eHint value i + 1, so card 0 carries value 1 and card 5 carries
			// value 6. Reordering preRun changes which hint each card carries.
			card.hint = (eHint)(i + 1);
			// The lookbehind skips the first character and puts a space before every later
			// capital, so "HeadStart" becomes "Head Start" and "PowerupBoost" becomes "Powerup
			// Boost".
			string title = System.Text.RegularExpressions.Regex.Replace(preRunNames[i], "(?<=.)([A-Z])", " $1");
			Kit.Label(preRunNames[i] + "Lbl", card.transform, title);
			card.countLbl = Kit.Label(preRunNames[i] + "CountLbl", card.transform);
			card.priceLbl = Kit.Label(preRunNames[i] + "PriceLbl", card.transform);
			card.buyBtn = Kit.Button(preRunNames[i] + "Btn", card.transform, "Buy");
			card.activeMarker = Kit.Label(preRunNames[i] + "ActiveLbl", card.transform, "Active").gameObject;
			b.boosterCards[i] = card;
			// The icons are stored by index and handed to named fields below, so preRun's order
			// must match those six assignments.
			icons[i] = Kit.Label(preRunNames[i] + "Icon", b.bothScreen.transform, title).gameObject;
		}
		b.headStartIcon = icons[0];
		b.goldenAlienIcon = icons[1];
		b.tripleCoinIcon = icons[2];
		b.scoreBoostIcon = icons[3];
		b.powerupBoostIcon = icons[4];
		b.relayHeroIcon = icons[5];
		b.smallicons_startPos = Kit.Obj("SmallIconsStart", b.bothScreen.transform).transform;
		b.backButton = Kit.Button("BoosterBackBtn", t, "Back");
		b.startButton = Kit.Button("BoosterStartBtn", t, "Start");
		b.infoBtn = Kit.Button("BoosterInfoBtn", t, "Info");
		b.boosterInfo = Kit.Obj("BoosterInfo", t);
		Kit.Label("BoosterInfoLbl", b.boosterInfo.transform, "Boosters help you in the next run. One of each is used per run.");
		b.infoCloseBtn = Kit.Button("BoosterInfoCloseBtn", b.boosterInfo.transform, "Close");
		b.REC_panel = Kit.Obj("RecPanel", t);
		b.rec_on_btn = Kit.Button("RecOnBtn", b.REC_panel.transform, "Rec: On");
		b.rec_pause_btn = Kit.Button("RecOffBtn", b.REC_panel.transform, "Rec: Off");
		b.loadingScreen = Kit.Obj("LoadingScreen", t);
		Kit.Label("LoadingLbl", b.loadingScreen.transform, "Loading...");
		b.lbl_loading = Kit.Add<PackedSprite>("LoadingSprite", b.loadingScreen.transform);
		// The loading screen is filled first and then turned off, so its children exist but are
		// hidden from show until something activates it.
		b.loadingScreen.SetActive(false);

		b.csScreen = Kit.Obj("ControlScreen", t);
		Transform cs = b.csScreen.transform;
		b.cs_panel = Kit.Obj("ControlPanel", cs);
		b.cs_label = Kit.Label("ControlLbl", cs, "How do you want to steer?").gameObject;
		b.tilt_device = Kit.Obj("TiltDevice", cs);
		b.tap_device = Kit.Obj("TapDevice", cs);
		b.slide_device = Kit.Obj("SlideDevice", cs);
		b.tiltButton = Kit.Button("TiltBtn", cs, "Tilt");
		b.tapButton = Kit.Button("TapBtn", cs, "Tap");
		b.slideButton = Kit.Button("SlideBtn", cs, "Slide");
	}

	static void Shop(Transform ui)
	{
		ShopMenu s = Kit.Add<ShopMenu>("ShopMenu", ui);
		Transform t = s.transform;
		s.panel = Kit.Obj("ShopPanel", t);
		s.shopTabBtn = Kit.Button("CoinsTabBtn", t, "Coins");
		s.earncoinsTabBtn = Kit.Button("EarnTabBtn", t, "Earn Coins");
		s.boostersTabBtn = Kit.Button("BoostersTabBtn", t, "Boosters");
		s.exit = Kit.Button("ShopExitBtn", t, "Back");
		s.topArrow = Kit.Obj("ShopTopArrow", t);
		s.bottomArrow = Kit.Obj("ShopBottomArrow", t);
		s.shopScroll = Kit.Add<UIScrollList>("CoinsList", s.panel.transform);
		s.earnCoinsScroll = Kit.Add<UIScrollList>("EarnList", s.panel.transform);
		s.boostersScroll = Kit.Add<UIScrollList>("BoostersList", s.panel.transform);
		// Every shop and earn item gets an icon object under ShopIcons, named after its enum id
		// plus "Icon".
		Transform icons = Kit.Obj("ShopIcons", t).transform;

		// Both templates are prefab records of the same shape; one serves the coin tab and one the
		// booster tab.
		s.shopItemTemplate = ShopRecord("ShopItem");
		s.boosterItemTemplate = ShopRecord("BoosterItem");
		s.shopItems = new List<ShopItem>();
		int[] coins = { 1000, 3000, 7500, 20000, 50000, 150000 };
		for (int i = 0; i < 6; i++)
			s.shopItems.Add(Item(icons, eShopItem.coinPack1 + i, "Coin Pack " + (i + 1), coins[i] + " coins", "bvsa_coinpack" + (i + 1), 99 + 200 * i, coins[i]));
		s.shopItems.Add(Item(icons, eShopItem.saveMeCredit, "Save-Me Pack", "10 save-me credits", "bvsa_packof10revivals", 99, 10));
		s.boosterItems = new List<ShopItem> {
			Item(icons, eShopItem.coinDoubler, "Coin Doubler", "Every coin counts twice, for good", "bvsa_doublecoins", 299, 0),
			Item(icons, eShopItem.boosterPack, "Booster Pack", "One of each booster", "bvsa_boosterpack", 99, 0),
			Item(icons, eShopItem.superBoosterPack, "Super Booster Pack", "Five of each booster", "bvsa_superboosterpack", 399, 0)
		};

		// The earn-coins record is built inline because its template carries reward and
		// availability fields instead of an owned marker and a price text.
		EarnCoinsItemTemplate r = ListItem<EarnCoinsItemTemplate>("EarnItem");
		GameObject ec = r.gameObject;
		r.defaultIcon = Kit.Obj("DefaultIcon", ec.transform);
		r.NameLbl = Kit.Label("ItemNameLbl", ec.transform);
		r.DescrLbl = Kit.Label("ItemDescrLbl", ec.transform);
		r.rewardInfo = Kit.Label("RewardLbl", ec.transform);
		r.coinIcon = Kit.Obj("CoinIcon", ec.transform);
		r.gemIcon = Kit.Obj("GemIcon", ec.transform);
		r.notAvailableMarker = Kit.Obj("NotAvailable", ec.transform);
		r.button = Kit.Button("EarnBtn", ec.transform, "Get");
		s.earnCoinsItemTemplate = ec;
		// Each earn item's reward is a coin Price; gameOffers carries a reward of 0.
		s.earnCoinsItems = new List<EarnCoinsItem> {
			Earn(icons, eEarnCoinsItem.dailyVideo, "Daily Video", "Watch today's video", 500),
			Earn(icons, eEarnCoinsItem.sponsoredVideo, "Video", "Watch a video", 100),
			Earn(icons, eEarnCoinsItem.gameOffers, "Offers", "Try other games", 0),
			Earn(icons, eEarnCoinsItem.completeSurvey, "Survey", "Answer a short survey", 1000),
			Earn(icons, eEarnCoinsItem.likeOnFB, "Like", "Like us on Facebook", 250),
			Earn(icons, eEarnCoinsItem.followOnTwitter, "Follow", "Follow us on Twitter", 250),
			Earn(icons, eEarnCoinsItem.subscribeOnYouTube, "Subscribe", "Subscribe on YouTube", 250)
		};
	}

	// A list record prefab named name: its container and its template T.
	static T ListItem<T>(string name) where T : Component
	{
		// The container and the template component share the prefab's root object, so the
		// template's gameObject is the record itself.
		GameObject go = Kit.Prefab(name);
		go.AddComponent<UIListItemContainer>();
		return go.AddComponent<T>();
	}

	// A shop list record prefab (coin or booster tab).
	static GameObject ShopRecord(string name)
	{
		ShopItemTemplate r = ListItem<ShopItemTemplate>(name);
		GameObject go = r.gameObject;
		r.defaultIcon = Kit.Obj("DefaultIcon", go.transform);
		r.NameLbl = Kit.Label("ItemNameLbl", go.transform);
		r.DescrLbl = Kit.Label("ItemDescrLbl", go.transform);
		r.ownedMarker = Kit.Label("OwnedLbl", go.transform, "Owned").gameObject;
		r.button = Kit.Button("BuyBtn", go.transform, "Buy");
		r.priceText = Kit.Text("ItemPriceText", r.button.transform);
		return go;
	}

	static ShopItem Item(Transform icons, eShopItem id, string name, string descr, string sku, int cents, int value)
	{
		// The cents argument is stored as Price and value as Value; the booster items pass 0 for
		// value.
		return new ShopItem { ID = id, Name = name, Description = descr, SKU = sku, Price = cents, Value = value, Icon = Kit.Obj(id + "Icon", icons) };
	}

	static EarnCoinsItem Earn(Transform icons, eEarnCoinsItem id, string name, string descr, int coins)
	{
		return new EarnCoinsItem { ID = id, Name = name, Description = descr, icon = Kit.Obj(id + "Icon", icons), reward = new Price { currency = eCurrency.coin, price = coins } };
	}

	static void Sheet(Transform ui, Vector3 swypeMin, Vector3 swypeMax, Camera gui)
	{
		CharacterSheet s = Kit.Add<CharacterSheet>("CharacterSheet", ui);
		Transform t = s.transform;
		s.guiCamera = gui;
		s.swypeAreaMin = swypeMin;
		s.swypeAreaMax = swypeMax;
		s.camPos = Kit.Obj("SheetCamPos", t).transform;
		// The sheet's camera and hero spot sit 100 units above the selector's stage at the origin,
		// with the hero turned 180 degrees to face the camera 40 units in front of it.
		s.camPos.position = new Vector3(0f, 100f, -40f);
		s.refCharPos = Kit.Obj("SheetHeroPos", t).transform;
		s.refCharPos.position = new Vector3(0f, 100f, 0f);
		s.refCharPos.rotation = Quaternion.Euler(0f, 180f, 0f);
		s.anim = Kit.Add<Animation>("SheetAnim", t);
		s.anim.AddClip(Kit.Clip("open", 0.5f), "open");
		s.exitBtn = Kit.Button("SheetBackBtn", t, "Back");
		s.buyBtn = Kit.Button("SheetBuyBtn", t, "Buy");
		s.priceText = Kit.Text("SheetPriceText", s.buyBtn.transform);
		s.buyBtnPriceText = Kit.Label("SheetPriceLbl", s.buyBtn.transform);
		s.buyBtnPriceCoin = Kit.Add<PackedSprite>("SheetPriceCoin", s.buyBtn.transform);
		s.buyBtnPriceGem = Kit.Add<PackedSprite>("SheetPriceGem", s.buyBtn.transform);
		s.sunburst = Kit.Obj("SheetSunburst", t);
		s.topArrow = Kit.Obj("SheetTopArrow", t);
		s.bottomArrow = Kit.Obj("SheetBottomArrow", t);
		s.scrollList = Kit.Add<UIScrollList>("SkillList", t);
		s.nametags = new List<Nametag>();
		// This makes five nametags, one per hero slot, each with its label and a world offset
		// three units up.
		for (int i = 0; i < 5; i++) {
			Nametag n = Kit.Add<Nametag>("Nametag" + (i + 1), t);
			n.nameLbl = Kit.Label("Nametag" + (i + 1) + "Lbl", n.transform);
			n.worldOffset = new Vector3(0f, 3f, 0f);
			s.nametags.Add(n);
		}
		s.defaultCard = SkillCard();
	}

	// The hero-room card prefab: one booster of the shown hero, with its upgrade button.
	static CharacterSheetCard SkillCard()
	{
		// The skill card is a list record prefab; CharacterSheet keeps it as defaultCard.
		CharacterSheetCard card = ListItem<CharacterSheetCard>("SkillCard");
		GameObject go = card.gameObject;
		card.nameLbl = Kit.Label("SkillNameLbl", go.transform);
		card.levelLbl = Kit.Label("SkillLevelLbl", go.transform);
		card.valueLbl = Kit.Label("SkillValueLbl", go.transform);
		card.priceLbl = Kit.Label("SkillPriceLbl", go.transform);
		card.upgradeBtn = Kit.Button("UpgradeBtn", go.transform, "Upgrade");
		card.infoBtn = Kit.Button("SkillInfoBtn", go.transform, "?");
		card.descr = Kit.Add<UIListItemContainer>("SkillDescr", go.transform);
		card.descrLbl = Kit.Label("SkillDescrLbl", card.descr.transform);
		// The description container is filled and then turned off, so a card starts with its
		// description hidden.
		card.descr.gameObject.SetActive(false);
		return card;
	}
}
