/*
 * Runs the booster screen shown before a run. Awake wires the buttons and then hides the object,
 * so Start only subscribes to each card's events once Show first activates it. Show either sends a
 * tutorial player straight on, or adds the boosters the player still owns and passes the visible
 * parts to ShopMenu.showingRecords. Start consumes one of each owned booster, then opens the
 * control-choice screen or activates the loaded scene. Back or Escape discards the card selections
 * and returns to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoosterMenu : MonoBehaviour {

	public BoosterCard[] boosterCards;
	public GameObject gemObj;
	public GameObject coinObj;

	public UIButton startButton;
	public UIButton backButton;
	public PackedSprite lbl_loading;

	public GameObject bothScreen;
	public GameObject mainScreen;
	public GameObject loadingScreen;

	public HintView hintView;

	public GameObject REC_panel;
	public UIButton rec_pause_btn;
	public UIButton rec_on_btn;

	public UIButton infoBtn;
	public UIButton infoCloseBtn;
	public GameObject boosterInfo;

	public GameObject headStartIcon;
	public GameObject goldenAlienIcon;
	public GameObject tripleCoinIcon;
	public GameObject scoreBoostIcon;
	public GameObject powerupBoostIcon;
	public GameObject relayHeroIcon;
	public Transform smallicons_startPos;
	/// <summary>
	/// Sets the left-to-right order of the small icons. Every entry must have a key in iconDict, or
	/// RefreshSmallIcons throws KeyNotFoundException.
	/// </summary>
	List<Booster.eBoosterType> orderedList = new List<Booster.eBoosterType> {
		Booster.eBoosterType.headStart,
		Booster.eBoosterType.goldenAlien,
		Booster.eBoosterType.coinMultiplier,
		Booster.eBoosterType.scoreMultiplier,
		Booster.eBoosterType.powerupDurationBoost,
		Booster.eBoosterType.relayHero
	};
	Dictionary<Booster.eBoosterType, GameObject> iconDict;

	// control screen
	public GameObject csScreen;
	public GameObject cs_panel;
	public GameObject tilt_device;
	public GameObject tap_device;
	public GameObject slide_device;
	public UIButton tiltButton;
	public UIButton tapButton;
	public UIButton slideButton;
	public GameObject cs_label;

	public static BoosterMenu Instance { get; private set; }

	void Awake() {
		// The static Instance is set before the object deactivates itself, so other menus can
		// reach it while it is hidden.
		Instance = this;
		gemObj.SetActive (false);
		coinObj.SetActive(false);

		startButton.SetInputDelegate(OnStartButton);
		backButton.SetInputDelegate(OnBackButton);

		rec_on_btn.SetInputDelegate(OnRecBtn);
		rec_pause_btn.SetInputDelegate(OnRecBtn);
		// The record flag resets on every Awake, so the pause button is the one shown first.
		Gamelogic.rec_on = false;

		if(EveryplayService.IsSupported){
			REC_panel.gameObject.SetActive(true);
			//record mode
			rec_on_btn.gameObject.SetActive(Gamelogic.rec_on);
			rec_pause_btn.gameObject.SetActive(!Gamelogic.rec_on);
		}else{
			REC_panel.gameObject.SetActive(false);
		}


		// booster info
		boosterInfo.gameObject.SetActive(false);
		infoBtn.gameObject.SetActive(true);
		infoBtn.SetInputDelegate(OnInfoButton);
		infoCloseBtn.SetInputDelegate(OnInfoCloseButton);

		Vector3 lp = transform.localPosition;
		// Only x and y are zeroed, so the menu's depth (z) is kept.
		lp.x = lp.y = 0;
		transform.localPosition = lp;

		iconDict = new Dictionary<Booster.eBoosterType, GameObject>();
		iconDict.Add(Booster.eBoosterType.headStart, headStartIcon);
		iconDict.Add(Booster.eBoosterType.goldenAlien, goldenAlienIcon);
		iconDict.Add(Booster.eBoosterType.coinMultiplier, tripleCoinIcon);
		iconDict.Add(Booster.eBoosterType.scoreMultiplier, scoreBoostIcon);
		iconDict.Add(Booster.eBoosterType.powerupDurationBoost, powerupBoostIcon);
		iconDict.Add(Booster.eBoosterType.relayHero, relayHeroIcon);

		// control screen
		tiltButton.SetInputDelegate (OnTiltButton);
		tapButton.SetInputDelegate (OnTapButton);
		slideButton.SetInputDelegate (OnSlideButton);
		csScreen.SetActive (false);

		// The menu stays inactive until Show is called.
		gameObject.SetActive(false);
	}

	void Start() {
		// Each card gets the shared hintView, and its two events are routed back to this menu.
		for(int i=0; i<boosterCards.Length; i++) {
			boosterCards[i].notEnoughMoney += BoosterMenu_notEnoughMoney;
			boosterCards[i].activeBoostersChanged += BoosterMenu_activeBoostersChanged;
			boosterCards[i].hintView = hintView;
		}

		hintView.SetCategory(eHint.boosterDefault);

		RefreshSmallIcons();
	}

	void Update() {
		// Update runs only while the menu is active, so Escape only acts while it is visible.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			backToMainMenu();
		}
	}

	void BoosterMenu_activeBoostersChanged (BoosterCard obj) {
		RefreshSmallIcons();
	}

	/// <summary>
	/// Packs the icons of active boosters from smallicons_startPos, 91 world units apart. Inactive
	/// ones leave no gap, so if only goldenAlien and scoreMultiplier are active, they sit at the
	/// start and at start+91.
	/// </summary>
	public void RefreshSmallIcons() {
		float dx = 0;
		for(int i=0; i<orderedList.Count; i++) {
			GameObject icon = iconDict[orderedList[i]];
			if (BoosterManager.Instance.IsBoosterActive(orderedList[i])) {
				icon.SetActive(true);
				icon.transform.position = smallicons_startPos.position + dx*Vector3.right;
				dx += 91;
			} else {
				icon.SetActive(false);
			}
		}
	}

	void BoosterMenu_notEnoughMoney (BoosterCard obj) {
		// Handing this GameObject to ShopMenu.Show comes before Hide, which switches this whole
		// menu off.
		GoToShop();
	}

	public void GoToShop() {
		ShopMenu.Instance.Show(gameObject);
		Hide();
	}

	void OnInfoButton(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.click);
			
			infoBtn.gameObject.SetActive(false);
			boosterInfo.gameObject.SetActive(true);
		}
	}

	void OnInfoCloseButton(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.click);
			
			boosterInfo.gameObject.SetActive(false);
			infoBtn.gameObject.SetActive(true);
		}
	}

	void OnStartButton(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.click);
			addCountingBoosters(true);
			goToIngame();
		}
	}

	/// <summary>
	/// For each booster with a nonzero owned count, its type is added to
	/// BoosterManager.activeBoosters, and the Contains check keeps it from being listed twice. With
	/// use true the count also drops by one, so a headStart count of 3 becomes 2. With use false,
	/// from Show, the counts are left as they are.
	/// </summary>
	void addCountingBoosters(bool use) {
		if (UserStats.bHeadStartCount != 0) {
			if (use)
				UserStats.bHeadStartCount--;
			if(!BoosterManager.activeBoosters.Contains(Booster.eBoosterType.headStart)) {
				BoosterManager.activeBoosters.Add(Booster.eBoosterType.headStart);
			}
		}
		if (UserStats.bGoldenAlienCount != 0) {
			if (use)
				UserStats.bGoldenAlienCount--;
			if (!BoosterManager.activeBoosters.Contains(Booster.eBoosterType.goldenAlien)) {
				BoosterManager.activeBoosters.Add(Booster.eBoosterType.goldenAlien);
			}
		}
		if (UserStats.bDoubleCoinCount != 0) {
			if (use)
				UserStats.bDoubleCoinCount--;
			if (!BoosterManager.activeBoosters.Contains(Booster.eBoosterType.coinMultiplier)) {
				BoosterManager.activeBoosters.Add(Booster.eBoosterType.coinMultiplier);
			}
		}
		if (UserStats.bScoreMultiCount != 0) {
			if (use)
				UserStats.bScoreMultiCount--;
			if (!BoosterManager.activeBoosters.Contains(Booster.eBoosterType.scoreMultiplier)) {
				BoosterManager.activeBoosters.Add(Booster.eBoosterType.scoreMultiplier);
			}
		}
		if (UserStats.bPowerupBoostCount != 0) {
			if (use)
				UserStats.bPowerupBoostCount--;
			if (!BoosterManager.activeBoosters.Contains(Booster.eBoosterType.powerupDurationBoost)) {
				BoosterManager.activeBoosters.Add(Booster.eBoosterType.powerupDurationBoost);				
			}
		}
		if (UserStats.bRelayHeroCount != 0) {
			if (use)
				UserStats.bRelayHeroCount--;
			if (!BoosterManager.activeBoosters.Contains(Booster.eBoosterType.relayHero)) {
				BoosterManager.activeBoosters.Add(Booster.eBoosterType.relayHero);				
			}
		}

		// Stats are saved only when counts were actually decremented.
		if (use) {
			// always save stats right after stuff has been used up
			UserStats.SaveStats();			
		}
	}

	void goToIngame(){		
		// These parts are switched off first, so only the control screen or the loading screen
		// stays visible.
		bothScreen.SetActive(false);
		mainScreen.SetActive(false);
		backButton.gameObject.SetActive(false);
		startButton.gameObject.SetActive(false);
		REC_panel.SetActive(false);

		// When the tutorial setting is 1, the scene is not activated here. It waits until one of
		// the three control buttons is tapped.
		if (UserStats.settings_tutorial==1)
		{
			// control screen
			csScreen.SetActive (true);

			 List<Transform> ts_list = new List<Transform> (){
				cs_panel.transform,
				tilt_device.transform,
				tap_device.transform,
				slide_device.transform,
				tiltButton.gameObject.transform,
				tapButton.gameObject.transform,
				slideButton.gameObject.transform,
				cs_label.transform
			};			
			StartCoroutine(ShopMenu.showingRecords(ts_list, false));
		}
		else
		{
			loadingScreen.SetActive(true);
			// The loading screen is turned on before the scene is activated, so it is visible
			// during the switch.
			AsyncLoader.Instance.ActivateScene();
		}
	}


	void OnTiltButton(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.click);
			// Index 0 is tilt, 1 tap and 2 slide. Each handler then takes the same loading path as
			// the non-tutorial branch of goToIngame.
			SettingsMenu.setControlIndexFromTutorial(0);

			csScreen.SetActive (false);
			loadingScreen.SetActive(true);
			AsyncLoader.Instance.ActivateScene();
		}
	}
	
	void OnTapButton(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.click);
			SettingsMenu.setControlIndexFromTutorial(1);

			csScreen.SetActive (false);
			loadingScreen.SetActive(true);
			AsyncLoader.Instance.ActivateScene();
		}
	}
	
	void OnSlideButton(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.click);
			SettingsMenu.setControlIndexFromTutorial(2);

			csScreen.SetActive (false);
			loadingScreen.SetActive(true);
			AsyncLoader.Instance.ActivateScene();
		}
	}

	void OnBackButton(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			backToMainMenu();
		}
	}

	void OnRecBtn(ref POINTER_INFO ptr){
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			AudioManager.Play(AudioManager.SFX.click);
			// Both record buttons share this handler. Flipping the flag shows exactly one of the
			// two buttons at a time.
			Gamelogic.rec_on = !Gamelogic.rec_on;

			//record mode
			rec_on_btn.gameObject.SetActive(Gamelogic.rec_on);
			rec_pause_btn.gameObject.SetActive(!Gamelogic.rec_on);
		}
	}

	/// <summary>
	/// Every screen part and the object itself are reactivated first, because goToIngame or an
	/// earlier run may have switched them off.
	/// </summary>
	public void Show() {		
		mainScreen.SetActive(true);
		bothScreen.SetActive(true);
		backButton.gameObject.SetActive(true);
		startButton.gameObject.SetActive(true);
		if(EveryplayService.IsSupported){
			REC_panel.SetActive(true);
		}
		loadingScreen.SetActive(false);
		gameObject.SetActive(true);
		hintView.SetCategory(eHint.boosterDefault);

		if (UserStats.settings_tutorial==1)
		{
			// A tutorial run starts with no boosters and skips card selection entirely.
			BoosterManager.activeBoosters.Clear();
			goToIngame();
		}
		else
		{
			// Owned boosters are marked active without being used, so the icons show them before
			// the player presses start.
			addCountingBoosters(false);
			RefreshSmallIcons();

			List<Transform> ts_list = new List<Transform> (){
				MoneyMenu.Instance.gameObject.transform
			};
			if(EveryplayService.IsSupported){
				ts_list.Add(REC_panel.transform);
			}
			// This fixed card order assumes boosterCards holds at least six entries. The order of
			// ts_list is the order handed to showingRecords.
			ts_list.AddRange(new List<Transform> (){
				mainScreen.transform,
				bothScreen.transform,
				backButton.gameObject.transform,
				startButton.gameObject.transform,
				boosterCards[0].gameObject.transform,
				boosterCards[2].gameObject.transform,
				boosterCards[1].gameObject.transform,
				boosterCards[5].gameObject.transform,
				boosterCards[3].gameObject.transform,
				boosterCards[4].gameObject.transform
			});
			StartCoroutine(ShopMenu.showingRecords(ts_list, false));
		}
	}

	void backToMainMenu() {
		AudioManager.Play(AudioManager.SFX.back);

		bool usedBooster = false;

		for (int i = 0; i < boosterCards.Length; i++) {
			// Discard is called before the || so that every card is discarded, even after an
			// earlier card has returned true.
			usedBooster = boosterCards[i].Discard() || usedBooster;
		}

		MainMenu.Instance.Show();
		Hide();
	}

	
	/// <summary>
	/// Only the root is deactivated, and its child screens keep their state until Show sets them
	/// again.
	/// </summary>
	public void Hide() {
		gameObject.SetActive(false);
	}
}
