/*
 * Runs the end-of-run results screen. Start calls checkScoreLevel. If the multiplied session score
 * reaches the current level's limit, it raises the level and shows MysteryGUI, whose continue
 * button later calls initResults(true); otherwise it calls initResults(false) at once. initResults
 * fills the labels, animates the score count and panels, and begins loading the CharacterSelector
 * scene with activation held back. The menu buttons and Escape all call OnRestart, which lets that
 * scene activate. The share, compete and double-coin buttons go through video sharing, Facebook,
 * the social leaderboard and the in-app purchase service.
 */
using Facebook;
using OnePF;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResultsScreen : MonoBehaviour
{
    public SpriteText ScoreText;
    public SpriteText BugsSavedText;
    public SpriteText GemsText;
    public SpriteText CoinsText;
    public SpriteText CoinBonusValueText;
    public GameObject CoinBonusLbl;
    public SpriteText AliensKilled;
    public SpriteText SessionDistance;
    public GameObject sunburst_friends;
    public SpriteText competeText;

    public SpriteText ScoreLevel;
    public SpriteText ScoreLevelInfo;

    public UIButton mainMenuButton;
    public UIButton restartButton;
    public UIButton heroRoomButton;
    public UIButton continueBtn;
    public UIButton shareBtn;
    public GameObject share_stuff;
    public GameObject brag_stuff;
    public UIButton competeBtn;
    public UIButton doubleCoinBtn;
    public GameObject sunburst;
    public GameObject coin2x;
    public GameObject coin3x;
    public GameObject coin6x;

    public Character[] heroPrefabs;
    public GameObject[] heroIcons;
    public GameObject[] heroCrytals;
    public SpriteText heroUnlockInfo;

    public GameObject bottom1;
    public GameObject bottom2;
    public GameObject resultsPanel;

    public Transform multiplierObj;
    public SpriteText multiplierLbl;

    public GameObject heroUnlockPanel;
    public GameObject unlockedIcon;

    /// <summary>
    /// Rebuilt on each share tap and handed to the recording service as the video's metadata.
    /// </summary>
    private Dictionary<string, object> metadataDict;

    public GameObject cupPanel;
    public GameObject scorePanel;
    public GameObject coinPanel;
    public GameObject corePanel;
    public GameObject hintPanel;

    /// <summary>
    /// The pending load of the next scene; it stays null until initResults runs, and until then
    /// OnRestart does nothing.
    /// </summary>
    AsyncOperation async;

    /// <summary>
    /// Seconds spent on this screen while the sleep timeout is NeverSleep (-1), used by Update to
    /// restore it.
    /// </summary>
    float sleepTime;
    /// <summary>
    /// True while countingCoroutine is animating a count; scaleAnim keeps pulsing only while this
    /// stays true.
    /// </summary>
    bool counting;
    // 0 - magnet, 1 - ammo, 2 - shield, 3 - speed, 4 - random (normal ones)
    int mysteryBoxLevel = -1;

    public static ResultsScreen Instance { get; private set; }

    public static int debug_saveZoneCount = 0;
	
    void Awake()
    {
        Instance = this;

        mainMenuButton.SetInputDelegate(onMainMenuButton);
        restartButton.SetInputDelegate(onRestartButton);
        heroRoomButton.SetInputDelegate(onHeroRoomButton);

        shareBtn.gameObject.SetActive(true);
        // Exactly one of the two share layouts is shown: the video one when recording is supported
        // and this run was recorded, otherwise the brag one. onShareBtn and animateResults repeat
        // the same test.
        share_stuff.gameObject.SetActive(EveryplayService.IsSupported && Gamelogic.recorded);
        brag_stuff.gameObject.SetActive(!(EveryplayService.IsSupported && Gamelogic.recorded));
        shareBtn.SetInputDelegate(onShareBtn);

        competeBtn.SetInputDelegate(onCompeteBtn);
        doubleCoinBtn.SetInputDelegate(onDoubleCoinBtn);
        continueBtn.SetInputDelegate(onContinueBtn);

        heroUnlockPanel.SetActive(false);

        refreshSunburst();
    }

    public void refreshSunburst()
    {
        // Only one sunburst is shown; the friends one stays up until the user has authenticated
        // with a social network.
        sunburst_friends.gameObject.SetActive(!UserStats.wasUserAuthenticatedWithSocialNetwork);
        sunburst.gameObject.SetActive(UserStats.wasUserAuthenticatedWithSocialNetwork);
    }

    void onMainMenuButton(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            AudioManager.Play(AudioManager.SFX.click);
            // The main-menu button leaves MainMenu.startMenu as it is, while the two buttons below
            // set it before activating the next scene.
            OnRestart();
        }
    }

    void onRestartButton(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            AudioManager.Play(AudioManager.SFX.click);
            MainMenu.startMenu = MainMenu.eMenuScreen.BoosterMenu;
            OnRestart();
        }
    }

    void onHeroRoomButton(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            AudioManager.Play(AudioManager.SFX.click);
            MainMenu.startMenu = MainMenu.eMenuScreen.HeroRoom;
            OnRestart();
        }
    }

    void onShareBtn(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // The same condition that chose the share layout in Awake picks video sharing over a
            // Facebook post.
            if (EveryplayService.IsSupported && Gamelogic.recorded)
            {
                // Set an optional metadata dictionary
                metadataDict = new Dictionary<string, object>();
                // The score is stored after the multiplier and truncated to int; for example, 1234
                // points at x1.5 gives 1851.
                metadataDict.Add("score", (int)((float)UserStats.SessionScore * UserStats.ScoreMultiplier));
                metadataDict.Add("score_multi", (int)UserStats.ScoreMultiplier);
                metadataDict.Add("coins_collected", UserStats.SessionCoins);
                metadataDict.Add("coin_multi", (int)UserStats.CoinMultiplier);
                metadataDict.Add("coin_bonus", UserStats.CoinBonus);
                metadataDict.Add("distance", (int)UserStats.SessionDistance);
                metadataDict.Add("aliens_killed", UserStats.SessionAliensKilled);
                metadataDict.Add("bugs_saved", UserStats.SessionBugsSaved);
                metadataDict.Add("crystals", UserStats.SessionGems);
                metadataDict.Add("next_hero", UserStats.nextUnlockingHeroID);
                metadataDict.Add("time", UserStats.SessionTime);

                // Any recording still running is stopped before the metadata is set and the share
                // opens.
                if (EveryplayService.IsRecording)
                {
                    EveryplayService.Stop();
                }
                EveryplayService.setMetadata(metadataDict);

                // share recorded video
                AudioManager.Play(AudioManager.SFX.click);
                EveryplayService.Share();
            }
            else
            {
                if (FB.IsLoggedIn)
                {
                    brag();
                }
                else
                {
                    // Not logged in: log in first. FBLoginCallback posts the brag only if the
                    // login succeeded.
                    FB.Login("", FBLoginCallback);
                }
            }
        }
    }

    void FBLoginCallback(FBResult result)
    {
        if (FB.IsLoggedIn)
        {
            // Records that the user has connected to Facebook, and then posts the same brag a
            // logged-in tap would.
            if (!UserStats.wasUserConnectedToFacebook)
            {
                UserStats.wasUserConnectedToFacebook = true;
            }

            brag();
            UnityEngine.Debug.Log("SOCIAL | RESULTS FB LOGIN SUCCEEDED");
        }
        else
        {
            UnityEngine.Debug.Log("SOCIAL | RESULTS FB LOGIN FAILED");
        }
    }

    void brag()
    {
        string connectLogo = "";
        if (FB.IsLoggedIn)
        {
            // Posts a feed story whose title carries the multiplied session score; nothing is
            // posted when not logged in.
            FB.Feed(
                linkCaption: "Can you beat it? Play Bugs vs. Aliens for FREE now!",
                picture: "http://images.example/share_logo.png",
                linkName: "I just scored " + (int)((float)UserStats.SessionScore * UserStats.ScoreMultiplier) + " in Bugs vs. Aliens!",
                linkDescription: "",
                link: connectLogo,
                mediaSource: "",
                actionName: "",
                actionLink: "",
                reference: "",
                properties: null,
                callback: null);
        }
    }

    void onCompeteBtn(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            AudioManager.Play(AudioManager.SFX.click);

            // Captured by the callback so its body runs at most once per tap, even if Authenticate
            // calls back more than once.
            bool isTappedEvent = true;
            if (Social.localUser.authenticated)
            {
                refreshSunburst();
                Social.ShowLeaderboardUI();
            }
            else
            {
                Social.localUser.Authenticate(success =>
                {
                    if (isTappedEvent)
                    {
                        isTappedEvent = false;
                        if (success)
                        {
                            // Achievements are loaded and handed to Achievements.fetchAchievements
                            // even when the list is empty; the empty case is only logged.
                            Social.LoadAchievements(achievements =>
                            {
                                if (achievements.Length == 0)
                                {
                                    Debug.Log("No achievements returned");
                                }
                                Achievements.Instance.fetchAchievements(achievements);
                            });

                            // Marks the user as signed in so refreshSunburst swaps to the plain
                            // sunburst before the leaderboard opens.
                            if (!UserStats.wasUserAuthenticatedWithSocialNetwork)
                            {
                                UserStats.wasUserAuthenticatedWithSocialNetwork = true;
                            }
                            refreshSunburst();
                            Social.ShowLeaderboardUI();
                        }
                        else
                        {
                            Debug.Log("Authentication failed!");
                        }
                    }
                });
            }
        }
    }

    void onDoubleCoinBtn(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            AudioManager.Play(AudioManager.SFX.click);
            // The handlers are attached after the purchase starts. Each of the three detaches all
            // three, so the subscription lasts only until the first outcome arrives.
            OpenIAB.purchaseProduct("bvsa_doublecoins", "");
            IAPService.OnPurchaseSucceeded += IAPService_OnPurchaseSucceeded;
            IAPService.OnTransactionRestored += IAPService_OnTransactionRestored;
            IAPService.OnPurchaseFailed += IAPService_OnPurchaseFailed;
        }
    }

    /// <summary>
    /// Grants the double-coin upgrade only once. If it is already owned, for example on a restore
    /// after a purchase, it returns early. Otherwise it marks the user as paid, saves the stats,
    /// and hides the button through refresh.
    /// </summary>
    void onDoubleCoinsPurchased()
    {
        if (UserStats.HasDoubleCoin)
            return;
        
        AudioManager.Play(AudioManager.SFX.buy);
		
        UserStats.HasDoubleCoin = true;
        UserStats.IsPaidUser = true;
        UserStats.SaveStats();
		
        refresh();
    }

    #region IAPSERVICE EVENT HANDLERS
    void IAPService_OnPurchaseSucceeded(Purchase purchase)
    {
        IAPService.OnPurchaseSucceeded -= IAPService_OnPurchaseSucceeded;
        IAPService.OnTransactionRestored -= IAPService_OnTransactionRestored;
        IAPService.OnPurchaseFailed -= IAPService_OnPurchaseFailed;

        // A null purchase is only logged; nothing is granted.
        if (purchase == null)
        {
            Debug.LogError("OnPurchaseSucceeded - purchase == null");
            return;
        }
        // Only this product SKU grants the upgrade; success events for other SKUs are ignored.
        if (purchase.Sku == "bvsa_doublecoins")
        {
            onDoubleCoinsPurchased();
        }
    }
    void IAPService_OnTransactionRestored(string sku)
    {
        IAPService.OnPurchaseSucceeded -= IAPService_OnPurchaseSucceeded;
        IAPService.OnTransactionRestored -= IAPService_OnTransactionRestored;
        IAPService.OnPurchaseFailed -= IAPService_OnPurchaseFailed;

        // A restored transaction for the same SKU grants the upgrade as a purchase would.
        if (sku == "bvsa_doublecoins")
        {
            onDoubleCoinsPurchased();
        }
    }
    void IAPService_OnPurchaseFailed(string error)
    {
        IAPService.OnPurchaseSucceeded -= IAPService_OnPurchaseSucceeded;
        IAPService.OnTransactionRestored -= IAPService_OnTransactionRestored;
        IAPService.OnPurchaseFailed -= IAPService_OnPurchaseFailed;

        AudioManager.Play(AudioManager.SFX.error);
        // A cancelled transaction only plays the error sound. Other failures hide the results and
        // show the failure popup in results mode, but only if the popup exists.
        if (InfoPopup.Instance != null && error != "Transaction cancelled")
        {
            hideOnly();
            InfoPopup.Instance.setupForPurchaseFailed();
            InfoPopup.Instance.Show(InfoPopup.eIPMode.results);
        }
    }
    #endregion

    void onContinueBtn(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            AudioManager.Play(AudioManager.SFX.click);
            // Leaves the mystery box screen. Passing true skips the scoring sound, which
            // checkScoreLevel already played on level-up.
            MysteryGUI.Instance.Hide();
            initResults(true);
        }
    }


    /// <summary>
    /// Counterpart of hideOnly: reopens the results panel and the bottom bar and replays the panel
    /// animation without recomputing any values.
    /// </summary>
    public void showOnly()
    {
        resultsPanel.SetActive(true);
        bottom1.SetActive(true);
        animateResults();
    }

    public void hideOnly()
    {
        resultsPanel.SetActive(false);
        bottom1.SetActive(false);
    }

    /// <summary>
    /// Swaps the mystery-box bottom bar for the results one, fills every label from UserStats, and
    /// starts the next scene loading.
    /// </summary>
    void initResults(bool wasLevelUp)
    {
        bottom2.SetActive(false);
        bottom1.SetActive(true);
        resultsPanel.SetActive(true);

        animateResults();

        if (!wasLevelUp)
            AudioManager.Play(AudioManager.SFX.scoring);

        // Called before the labels so that its result can decide the compete button layout further
        // down.
        bool didHeroUnlock = refreshHeroUnlock();

        multiplierLbl.Text = "x" + UserStats.ScoreMultiplier;
        // With a multiplier, the count runs from the raw score up to the multiplied one and the
        // multiplier label pulses; for example, 1000 at x2 counts from 1000 to 2000. Otherwise it
        // counts from 0.
        if (UserStats.ScoreMultiplier != 1)
        {
            int scoreOutput = (int)((float)UserStats.SessionScore * UserStats.ScoreMultiplier);
            StartCoroutine(countingCoroutine(ScoreText, 0.5f, (int)UserStats.SessionScore, scoreOutput, 400.0f, 0.5f));
            StartCoroutine(scaleAnim(multiplierObj, 1.5f, 3.0f, 0.5f));
        }
        else
        {
            StartCoroutine(countingCoroutine(ScoreText, 0.5f, 0, (int)UserStats.SessionScore, 400.0f, 0.5f));
        }

        int displayedSessionCoins = UserStats.SessionCoins;
        // The coin badges are only touched when the multiplier exceeds 1. For example, 50 coins at
        // x3 shows 150 with the 3x badge; 2, 3 and 6 each have a badge.
        if (UserStats.CoinMultiplier > 1)
        {
            displayedSessionCoins = (int)(displayedSessionCoins * UserStats.CoinMultiplier);
            coin2x.gameObject.SetActive(UserStats.CoinMultiplier == 2);
            coin3x.gameObject.SetActive(UserStats.CoinMultiplier == 3);
            coin6x.gameObject.SetActive(UserStats.CoinMultiplier == 6);
        }
        CoinsText.Text = displayedSessionCoins.ToString();

        // The bonus label is written only for a positive bonus; otherwise it keeps its existing
        // text.
        if (UserStats.CoinBonus > 0)
		{
			CoinBonusValueText.Text = "+" + UserStats.CoinBonus.ToString();
		}

        AliensKilled.Text = UserStats.SessionAliensKilled.ToString();
		BugsSavedText.Text = UserStats.SessionBugsSaved.ToString();
        SessionDistance.Text = ((int)UserStats.SessionDistance) + "";

        // Without the hero-unlock panel, the compete button, its text and (while not signed in)
        // the friends sunburst are centred at x = 0.
        if (!didHeroUnlock)
        {
            Vector3 npos = competeBtn.transform.localPosition;
            npos.x = 0;
            competeBtn.transform.localPosition = npos;
            if (!UserStats.wasUserAuthenticatedWithSocialNetwork)
            {
                sunburst_friends.transform.localPosition = new Vector3(0, sunburst_friends.transform.localPosition.y, sunburst_friends.transform.localPosition.z);
            }
            competeText.transform.localPosition = new Vector3(0, competeText.transform.localPosition.y, competeText.transform.localPosition.z);
        }

        // Starts loading the next scene in the background; it stays inactive until OnRestart
        // allows activation.
        StartCoroutine(LoadMenuAsync());
    }

    /// <summary>
    /// Collects the panels and buttons in display order and passes them to ShopMenu.showingRecords.
    /// The double-coin button is left out once it is owned, and only the share layout chosen by the
    /// recording test is included.
    /// </summary>
    void animateResults()
    {
        List<Transform> scoreAndShare = new List<Transform>();

        scoreAndShare.Add(cupPanel.transform);
        scoreAndShare.Add(scorePanel.transform);
        scoreAndShare.Add(coinPanel.transform);
        if (!UserStats.HasDoubleCoin)
            scoreAndShare.Add(doubleCoinBtn.gameObject.transform);
        scoreAndShare.Add(corePanel.transform);

        scoreAndShare.Add(shareBtn.gameObject.transform);
        scoreAndShare.Add(EveryplayService.IsSupported && Gamelogic.recorded ? share_stuff.transform : brag_stuff.transform);
        scoreAndShare.Add(hintPanel.transform);

        scoreAndShare.Add(mainMenuButton.gameObject.transform);
        scoreAndShare.Add(heroRoomButton.gameObject.transform);
        scoreAndShare.Add(restartButton.gameObject.transform);
        
        StartCoroutine(ShopMenu.showingRecords(scoreAndShare, false));
    }

	void Start()
    {
        // checkScoreLevel decides between the mystery box and the results; refresh then hides the
        // double-coin button if it is owned.
        checkScoreLevel();
        refresh();
    }

    /// <summary>
    /// Returns false and leaves the panel hidden when there is no next hero (-1). Otherwise it
    /// shows only the matching prefab's icon and crystal. Gems below the price show progress such
    /// as 120 / 300. Gems covering the price show price / price with the unlocked mark and report
    /// that hero's unlock achievement.
    /// </summary>
    bool refreshHeroUnlock()
    {
        if (UserStats.nextUnlockingHeroID != -1)
        {
            heroUnlockPanel.SetActive(true);

            // heroIcons and heroCrytals are indexed in step with heroPrefabs, so both must be at
            // least as long as heroPrefabs.
            for (int i = 0; i < heroPrefabs.Length; i++)
            {
                if (heroPrefabs[i].ID == UserStats.nextUnlockingHeroID)
                {
                    if (UserStats.Gems >= heroPrefabs[i].crystalPrice)
                    {
                        unlockedIcon.SetActive(true);
                        heroUnlockInfo.Text = "" + heroPrefabs[i].crystalPrice + " / " + heroPrefabs[i].crystalPrice;

                        Achievements.Instance.ManageAchievementReporting(
                            Achievements.UnlockAchievementIDsByCharacterID[heroPrefabs[i].ID],
                            100.0f
                        );
                    }
                    else
                    {
                        unlockedIcon.SetActive(false);
                        heroUnlockInfo.Text = "" + UserStats.Gems + " / " + heroPrefabs[i].crystalPrice;
                    }


                    heroIcons[i].SetActive(true);
                    heroCrytals[i].SetActive(true);
                }
                else
                {
                    heroIcons[i].SetActive(false);
                    heroCrytals[i].SetActive(false);
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same test as refreshHeroUnlock without touching the UI: it returns true only if a next hero
    /// exists and the gems cover its price, and the first prefab with a matching ID decides.
    /// </summary>
    bool checkHeroUnlock()
    {
        if (UserStats.nextUnlockingHeroID != -1)
        {
            for (int i = 0; i < heroPrefabs.Length; i++)
            {
                if (heroPrefabs[i].ID == UserStats.nextUnlockingHeroID)
                {
                    if (UserStats.Gems >= heroPrefabs[i].crystalPrice)
                    {
                        return true;
                    }
                    break;
                }
            }
        }
        return false;
    }

    void checkScoreLevel()
    {
        // Levels remain only while the stored level is a valid index into the list, so
        // levels[ScoreLevel] below is always in range.
        if (ScoreLevels.Instance.levels.Count > UserStats.ScoreLevel)
        {
            int sOutput = (int)((float)UserStats.SessionScore * UserStats.ScoreMultiplier);
            if (sOutput >= ScoreLevels.Instance.levels[UserStats.ScoreLevel].scoreLimit)
            {
                // The box tier comes from the level before the increment: below 7 gives 0, 7 to 11
                // gives 1, 12 to 20 gives 2, 21 to 34 gives 3, exactly 50 gives -1, and any other
                // level gives 4.
                if (UserStats.ScoreLevel < 7)
                {
                    mysteryBoxLevel = 0;
                }
                else if (UserStats.ScoreLevel < 12)
                {
                    mysteryBoxLevel = 1;
                }
                else if (UserStats.ScoreLevel < 21)
                {
                    mysteryBoxLevel = 2;
                }
                else if (UserStats.ScoreLevel < 35)
                {
                    mysteryBoxLevel = 3;
                }
                else if (UserStats.ScoreLevel == 50)
                {
                    mysteryBoxLevel = -1;
                }
                else
                {
                    mysteryBoxLevel = 4;
                }

                // Shows the new level number, computed before ScoreLevel is incremented and saved.
                ScoreLevel.Text = "" + (UserStats.ScoreLevel + 1);
                ScoreLevelInfo.Text = "";

                UserStats.ScoreLevel++;
                UserStats.SaveStats();

                // Area achievements fire on the level just reached; for example, going from 5 to 6
                // reports Area6.
                switch (UserStats.ScoreLevel)
                {
                    case 6:
                        Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_Area6, 100.0f);
                        break;
                    case 15:
                        Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_Area15, 100.0f);
                        break;
                    case 24:
                        Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_Area24, 100.0f);
                        break;
                    case 33:
                        Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_Area33, 100.0f);
                        break;
                    case 42:
                        Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_Area42, 100.0f);
                        break;
                    case 51:
                        Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_Area51, 100.0f);
                        break;
                }
                // Hides the results and shows the mystery box with the tier and the hero-unlock
                // flag; initResults runs later from the continue button.
                bottom1.SetActive(false);
                bottom2.SetActive(true);
                resultsPanel.SetActive(false);

                AudioManager.Play(AudioManager.SFX.scoring);

                MysteryGUI.Instance.Show(mysteryBoxLevel, checkHeroUnlock());
            }
            else
            {
                // No level-up: the results show now, and the label gives the score the current
                // level needs.
                initResults(false);

                this.ScoreLevel.Text = "" + UserStats.ScoreLevel;
                ScoreLevelInfo.Text = "Score to next level: " + ScoreLevels.Instance.levels[UserStats.ScoreLevel].scoreLimit;
            }
        }
        else
        {
            // All levels passed: there is no mystery box, and the results show now with the
            // max-level message.
            initResults(false);

            this.ScoreLevel.Text = "" + UserStats.ScoreLevel;
            ScoreLevelInfo.Text = "Max Level reached! Congrats!";
        }
    }

    public void refresh()
    {
        doubleCoinBtn.gameObject.SetActive(!UserStats.HasDoubleCoin);
    }
	
    /// <summary>
    /// With allowSceneActivation false the load cannot switch scenes until OnRestart sets it true.
    /// </summary>
    IEnumerator LoadMenuAsync() {
        async = Application.LoadLevelAsync("CharacterSelector");
        async.allowSceneActivation = false;
        yield return async;
    }

	void OnDestroy()
    {
        // Leaving the screen stops any recording and clears the collected statistics.
        EveryplayService.Stop();
        StatisticsCollector.Clear();
    }

    void OnSendStatistics()
    {
        // Saves the statistics that OnDestroy later clears.
        StatisticsCollector.Save();
    }
    void OnRestart()
    {
        if (async != null)
            async.allowSceneActivation = true;
    }

    void Update()
    {
        // After 30 seconds here with NeverSleep (-1), the timeout goes back to SystemSetting (-2)
        // so the device may sleep. Because the value is then no longer -1, the check stops
        // counting.
        if (Screen.sleepTimeout == -1)
        {
            sleepTime += Time.deltaTime;
            if (sleepTime > 30)
            {
                Screen.sleepTimeout = -2;
            }

        }

        // The back key behaves like the main-menu button, without the click sound and without
        // changing startMenu.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnRestart();
        }

        if (UserStats.wasUserAuthenticatedWithSocialNetwork && !UserStats.HasDoubleCoin)
        {
            // Each visible sunburst turns at 45 degrees per second.
            sunburst.transform.Rotate(Vector3.forward, 45 * Time.deltaTime);
        }

        if (!UserStats.wasUserAuthenticatedWithSocialNetwork)
        {
            sunburst_friends.transform.Rotate(Vector3.forward, 45 * Time.deltaTime);
        }
    }

    /// <summary>
    /// Counts label from fromValue to toValue after delay, capping the run at maxTime and otherwise
    /// running at speed units per second.
    /// </summary>
    IEnumerator countingCoroutine(SpriteText label, float delay, int fromValue, int toValue, float speed, float maxTime)
    {
        counting = true;
        // With speed 400 and maxTime 0.5, counts up to 200 run at 400 per second; 100 takes 0.25
        // s. A count of 1000 instead keeps 0.5 s by raising speed to 2000. A count of 0 gives
        // maxTime 0, so the loop is skipped.
        float maxValue = speed * maxTime;

        int value = toValue - fromValue;
        if (value > maxValue)
        {
            speed = value / maxTime;
        }
        else
        {
            maxTime = value / speed;
        }
        
        float t = 0;
        float newValue = fromValue;
        int lastValue = -1;

        label.Text = ((int)newValue).ToString();
        yield return new WaitForSeconds(delay);

        AudioManager.Play(AudioManager.SFX.counting);
        while (t < maxTime)
        {
            t += Time.deltaTime;

            if (t >= maxTime)
            {
                newValue = toValue;
            }
            else
            {
                // Linear progress truncated to whole numbers; the last frame snaps exactly to
                // toValue.
                newValue = fromValue + (int)(value * (t / maxTime));
            }
            if ((int)(newValue) != lastValue) {
                label.Text = ((int)newValue).ToString();
            }


            yield return 0;
        }

        AudioManager.Stop(AudioManager.SFX.counting);

        // Clearing counting lets scaleAnim stop after its current pulse; one second later any
        // recording is stopped.
        counting = false;
        yield return new WaitForSeconds(1.0f);

        EveryplayService.Stop();
    }

    /// <summary>
    /// Pulses tr between its starting x scale and toSize while counting is true, setting x and y
    /// alike and z to 1. With speed 3, each half of a pulse lasts about a third of a second.
    /// counting is only checked after a full up-and-down cycle, so the pulse always ends at the
    /// original size.
    /// </summary>
    IEnumerator scaleAnim(Transform tr, float toSize, float speed, float delay)
    {
        yield return new WaitForSeconds(delay);

        float t = 0;
        Vector3 scale = tr.localScale;
        float origSize = scale.x;
        scale = new Vector3( origSize, origSize, 1 );
        while (counting)
        {
            while (t < 1)
            {
                t += Time.deltaTime * speed;
                if (t > 1)
                    t = 1;

                float nWeaponStrengthModifierVisual;
                scale.y = nWeaponStrengthModifierVisual = origSize + t * (toSize - origSize);
                scale.x = nWeaponStrengthModifierVisual;
                tr.localScale = scale;

                yield return 0;
            }

            while (t > 0)
            {
                t -= Time.deltaTime * speed;
                if (t < 0)
                    t = 0;

                float nWeaponStrengthModifierVisual;
                scale.y = nWeaponStrengthModifierVisual = origSize + t * (toSize - origSize);
                scale.x = nWeaponStrengthModifierVisual;
                tr.localScale = scale;

                yield return 0;
            }
        }
    }
}
