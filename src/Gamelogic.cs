using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime;
public class Gamelogic : MonoBehaviour {

    //conversion rate to meter (dist in unity is much bigger)
    public const float DistanceConversionRate = 0.1f;

    public static System.Random random = new System.Random();
    public static bool rec_on = false;
    public static bool recorded = false;
	
    public static Gamelogic Instance { get; private set; }

    //flag to track whether this session previews heroes
    public bool HeroPreview { get; private set; }
	
    //the available playable characters
    public Character[] heroCharacters;

    //distance to next save zone in meter
    private float distToNextSaveZone = -1f;

    //flag to track whether we are in win state with or without save zone
    private bool inWinZone = true;

    //the available playable characters
    public Character[] commonCharacters;

    private List<Character> startingHeros;

    //Hero queueu to respawn heros
    private List<Character> heroSpawnQueue;
    private List<float> heroSpawnTime;
    
    //working variable to track last known fragment state
    private States lastFragmentState = States.Max;

    //ingame ui instance
    public IngameMenu ingameMenu;

    public GameObject UFO_prefab;

    public GameObject alienPrefab;

    public GameObject bowlingBallPrefab;

    //prefab resource to spawn coins with
    public GameObject coinPrefab;

    //prefab resource to spawn food with
    public GameObject foodPrefab;

    public int ScoreForBugSaved = 10;
    public int ScoreForAlienKilled = 4;

    //flag to track whether we want to save me the hero
    private bool isFreeSaveMeAvailable = true;

    //sent whenever raj picks a coin up
    public event System.Action<Coin.eCoinType> OnCoinPicked;

	private void Awake() {
      // Set on every Awake, so the most recent Gamelogic becomes the shared instance.
      Instance = this;

      recorded = false;
      
      // Keeps the screen awake for the whole round.
      Screen.sleepTimeout = SleepTimeout.NeverSleep;

      // Three fixed slots: 0 leader, 1 and 2 team members. Nulls are removed later, so indexes
      // shift and slot 0 holds the leader only if one was selected.
      startingHeros = new List<Character>() { null, null, null };
      heroSpawnQueue = new List<Character>();
      heroSpawnTime = new List<float>();

      //Recognize that this is the first time a save me zone has been reached
      ResultsScreen.debug_saveZoneCount = 0;

      UserStats.IngameSessionStart();

      //Read all the user selected hero characteristics for the level
      for(int i = 0; i < heroCharacters.Length; i++) {
          CharacterStats cs = CharacterStats.GetStats(heroCharacters[i].ID);
          switch(cs.status) {
          case eCharacterStatus.leader:
              startingHeros[0] = heroCharacters[i];
              break;
          case eCharacterStatus.teamMember1:
              startingHeros[1] = heroCharacters[i];
              break;
          case eCharacterStatus.teamMember2:
              startingHeros[2] = heroCharacters[i];
              break;
          }
      }

      HeroPreview = false;

      //Detect if this is a hero preview session
      if(HeroPreviewPopup.previewHeroID1 != -1 && HeroPreviewPopup.previewHeroID2 != -1) {

          //Check that only the default hero is in the character selector
          if(startingHeros[1] == null && startingHeros[2] == null &&
              startingHeros[0].ID == CharacterStats.defaultBugID) {

              HeroPreview = true;

              //Set all the character names
              startingHeros[2] = startingHeros[0];
              for(int i = 0; i < heroCharacters.Length; i++) {
                  if(heroCharacters[i].ID == HeroPreviewPopup.previewHeroID1) {
                      startingHeros[0] = heroCharacters[i];
                  } else if(heroCharacters[i].ID == HeroPreviewPopup.previewHeroID2) {
                      startingHeros[1] = heroCharacters[i];
                  }
              }
          }
          // Counted whenever both preview IDs are set, even when the preview isn't applied.
          UserStats.previewHero++;
      }


      //Remove missing heroes from list
      for(int i = startingHeros.Count-1; i >= 0; i--) {
          if(startingHeros[i] == null) {
              startingHeros.RemoveAt(i);
          }
      }

      //Make unity's garbage collector more generous
      System.Runtime.GCSettings.LatencyMode = GCLatencyMode.LowLatency;
	}
	
	// Use this for initialization
	private void Start () {
        // Resets the save-zone countdown so it waits for the first playable fragment.
        distToNextSaveZone = -1f;
        inWinZone = true;
        if(rec_on) {
            // Marks the session as recorded only when recording is switched on. Awake resets it
            // each scene.
            recorded = true;
            EveryplayService.Start();
        }
	}
	
    public GameObject FindPrefab(string bogyoName) {
        // Common characters are searched before heroes, so a name in both returns the common
        // prefab. Returns null when nothing matches, and bogyoName must not be null.
        for(int i = 0; i < commonCharacters.Length; i++) {
            if(bogyoName.Equals(commonCharacters[i].Name)) {
                return commonCharacters[i].gameObject;
            }
        }
        for(int i = 0; i < heroCharacters.Length; i++) {
            if(bogyoName.Equals(heroCharacters[i].Name)) {
                return heroCharacters[i].gameObject;
            }
        }
        return null;
    }
    
    public List<GameObject> GetStartingHeros() {
        List<GameObject> list = new List<GameObject>();
        // With no selected heroes, one random common character is returned, so the list is never
        // empty. Each call instantiates new copies.
        if(startingHeros.Count != 0) {
            for(int i = 0; i < startingHeros.Count; i++) {
                list.Add(Instantiate(startingHeros[i].gameObject) as GameObject);
            }
        } else {
            list.Add(Instantiate(commonCharacters[random.Next(commonCharacters.Length)].gameObject) as GameObject);
            
        }
        return list;
    }

    /**
     * Called by Raj when it has successfully spawned all starting heros
     */
    public void OnStartingBugsSpawned() {
        float coinMultiplier = 1f;
        float scoreMultiplier = 1f;

        //Set respawn time if active
        foreach(Bogyo b in Raj.Instance.boids) {
            if(b.character.isHero == true) {
                Booster boost;
                boost = b.character.boosters.GetBooster(Booster.eBoosterType.respawn);
                if(boost) {
                    b.character.respawnTime = boost.Value;
                }

                boost = b.character.boosters.GetBooster(Booster.eBoosterType.coinMultiplier);
                if(boost) {
                    // Each hero's coin booster adds only its gain above 1. Example: two heroes
                    // with 1.5 each give 1 + 0.5 + 0.5 = 2.
                    coinMultiplier += boost.Value - 1f;
                }

                boost = b.character.boosters.GetBooster(Booster.eBoosterType.scoreMultiplier);
                if(boost) {
                    // Hero score boosters add their full Value. Example: one booster of 2 gives 1
                    // + 2 = 3.
                    scoreMultiplier += boost.Value;
                }
                boost = b.character.boosters.GetBooster(Booster.eBoosterType.coinBonus);
                if(boost) {
                    UserStats.CoinBonus += (int)boost.Value;
                }
            }
        }

        {
            Booster boost;
            //Who started with head start
            if(BoosterManager.Instance.IsBoosterActive(Booster.eBoosterType.headStart) == true) {
                UserStats.AllTimeHeadStarts++;
                // The ratio reaches 1 once the count meets the achievement threshold, and the
                // achievement is then reported as 100 percent complete.
                if((double)UserStats.AllTimeHeadStarts /
                     (double)Achievements.AchievementValue_BugLauncher >= 1d) {
                    Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_BugLauncher, 100d);
                }
            }

            //Who started with golden alien
            if(BoosterManager.Instance.IsBoosterActive(Booster.eBoosterType.goldenAlien) == true) {
                UserStats.AllTimeGoldenAliens++;
                if((double)UserStats.AllTimeGoldenAliens /
                    (double)Achievements.AchievementValue_Fortune >= 1d) {
                    Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_Fortune, 100d);
                }
            }

            //Who started with relay hero
            if(BoosterManager.Instance.IsBoosterActive(Booster.eBoosterType.relayHero) == true) {
                UserStats.AllTimeRelayHeroes++;
                if((double)UserStats.AllTimeRelayHeroes /
                    (double)Achievements.AchievementValue_Reincarnation >= 1d) {
                    Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_Reincarnation, 100d);
                }
            }

            //Who started with score booster
            if(BoosterManager.Instance.IsBoosterActive(Booster.eBoosterType.scoreMultiplier) == true) {
                UserStats.AllTimeScoreBoosters++;
                if((double)UserStats.AllTimeScoreBoosters /
                    (double)Achievements.AchievementValue_Chaser >= 1d) {
                    Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_Chaser, 100d);
                }
                boost = BoosterManager.Instance.GetBooster(Booster.eBoosterType.scoreMultiplier);
                scoreMultiplier += boost.Value;
            }
        }

        //Adjust coin multiplier
        if(BoosterManager.Instance.IsBoosterActive(Booster.eBoosterType.coinMultiplier) == true) {
            Booster boost = BoosterManager.Instance.GetBooster(Booster.eBoosterType.coinMultiplier);
            // The global coin booster and the double-coin benefit scale the summed hero value.
            // Example: 2 * 2 * 2 = 8.
            coinMultiplier *= boost.Value;
        }

        //Adjust multipliers to account of premium benefits
        if(UserStats.HasDoubleCoin == true) {
            coinMultiplier *= 2;
        }

        UserStats.ScoreMultiplier = scoreMultiplier;
        UserStats.CoinMultiplier = coinMultiplier;
        // The display gets a truncated integer, so 2.5 shows as 2.
        IngameMenu.Instance.SetScoreMultiplier((int)UserStats.ScoreMultiplier);
    }

    public GameObject GetRandomCharacter() {
        return PrefabPool.Pop(commonCharacters[random.Next(0,commonCharacters.Length)].gameObject, null);
    }

    /// <summary>
    /// Keeps heroSpawnTime sorted ascending, with heroSpawnQueue as a parallel list at the same
    /// indexes. A time equal to an existing one goes after it because the test is strict. Example:
    /// times [3, 5], inserting 4 gives [3, 4, 5]. Update relies on index 0 being the earliest.
    /// </summary>
    private void addToHeroQueue(Character c, float t) {
        bool insertedAtIndex = false;
        for(int a = 0; a < heroSpawnTime.Count; a++) {
            if(t < heroSpawnTime[a]) {
                heroSpawnTime.Insert(a, t);
                heroSpawnQueue.Insert(a, c);
                insertedAtIndex = true;
                break;
            }
        }
        if(insertedAtIndex == false) {
            heroSpawnTime.Add(t);
            heroSpawnQueue.Add(c);
        }
    }

    //Called when the user has revived a hero from the death state
    public GameObject GetSaveMeHero() {
        if(startingHeros.Count != 0) {
            Character c = startingHeros[0];

            //Remove from queue
            for(int i = 0; i < heroSpawnQueue.Count; i++) {
                // Drops the leader's pending respawn so the revived copy isn't spawned a second
                // time. Only the first matching entry is removed, from both lists at the same
                // index.
                if(heroSpawnQueue[i].ID == c.ID) {
                    heroSpawnQueue.RemoveAt(i);
                    heroSpawnTime.RemoveAt(i);
                    break;
                }
            }
            return Instantiate(c.gameObject) as GameObject;
        } else {
            return Instantiate(commonCharacters[random.Next(commonCharacters.Length)].gameObject) as GameObject;
        }
    }

    public void HeroKilled(Character c) {
        // A negative respawnTime means the hero never returns. The value is set from the respawn
        // booster in OnStartingBugsSpawned.
        if(c.respawnTime >= 0f) {
            for(int i = 0; i < startingHeros.Count; i++) {
                if(startingHeros[i].ID == c.ID) {
                    addToHeroQueue(startingHeros[i], Time.time + c.respawnTime);
                    break;
                }
            }
        }
    }

    private void Update() {

        UserStats.SessionTime += Time.deltaTime;

        //schedule the update of all coin objects
        Coin.UpdateAllCoins(Time.deltaTime);

        if(heroSpawnQueue.Count != 0) {
            // Only the head of the queue is checked, so at most one hero respawns per frame even
            // when several are due.
            if(heroSpawnTime[0] < Time.time) {
                Character c = heroSpawnQueue[0];
                heroSpawnQueue.RemoveAt(0);
                heroSpawnTime.RemoveAt(0);
                Raj.Instance.spawn(Instantiate(c.gameObject) as GameObject);
            }
        }
        
        updateDistToNextSaveZone();

        //Support "back" key
        if(Input.GetKeyDown(KeyCode.Escape)) {
            // Paused reads null when no pause menu is shown and true when paused. Any other value
            // ignores the key.
            if(IngameMenu.Instance.Paused == null) {
                AudioManager.Play(AudioManager.SFX.click);
                IngameMenu.Instance.showPauseMenu();
            } else if(IngameMenu.Instance.Paused == true) {
                IngameMenu.Instance.StartHidePause();
            }
        }
    }

    private void updateDistToNextSaveZone() {
        if(inWinZone == true) {
            // While inWinZone is true, this waits for the first Easy, Medium or Hard fragment and
            // loads its distance in meters. Example: NextWinDist 5000 gives 500. Any other state
            // leaves it waiting.
            switch(MapGenerator.Instance.CurrentFragmentState) {
            case States.Easy:
                distToNextSaveZone = (float)((EasyState)StateMachine.Instance.GetState(States.Easy)).NextWinDist * DistanceConversionRate;
                inWinZone = false;
                break;
            case States.Medium:
                distToNextSaveZone = (float)((MediumState)StateMachine.Instance.GetState(States.Medium)).NextWinDist * DistanceConversionRate;
                inWinZone = false;
                break;
            case States.Hard:
                distToNextSaveZone = (float)((HardState)StateMachine.Instance.GetState(States.Hard)).NextWinDist * DistanceConversionRate;
                inWinZone = false;
                break;
            }
        } else if(inWinZone == false) {
            //If we reached the save zone we are not anymore in the win zone
            if(MapGenerator.Instance.CurrentFragmentState == States.Win) {
                // -1 marks "no save zone pending". The UI only receives values during the
                // countdown and on this reset frame.
                distToNextSaveZone = -1f;
                inWinZone = true;
            } else {
                distToNextSaveZone -= Raj.Instance.mc.mover.DistanceInThisFrame;
            }
            ingameMenu.SetNextSaveZone(distToNextSaveZone);
        }
    }

    public void OnSaveMeButtonClicked() {
        if(UserStats.SaveMeCredit > 0) {
            UserStats.SaveMeCredit--;
            GA.API.Design.NewEvent("SaveMeClicked:" + MapGenerator.Instance.Current.GetComponent<CachedFragment>().CreatedBy.Type + ":" + MapGenerator.Instance.Current.name,
                1f, Raj.Instance.AggregatedPosition);
            Raj.Instance.OnSaveMe();
        } else {
            EveryplayService.Pause();
            // Each of the three handlers removes all three, so only the first response to this
            // purchase is acted on.
            IAPService.OnConsumePurchaseSucceeded += IAPService_OnConsumePurchaseSucceeded;
            IAPService.OnConsumePurchaseFailed += IAPService_OnConsumePurchaseFailed;
            IAPService.OnPurchaseFailed += IAPService_OnPurchaseFailed;
            Raj.Instance.WatchingVideoAd = true;
            OnePF.OpenIAB.purchaseProduct("bvsa_packof10revivals", string.Empty);
        }
    }

    //Called when the consume purchase failed
    private void IAPService_OnConsumePurchaseFailed(string obj) {
        IAPService.OnConsumePurchaseSucceeded -= IAPService_OnConsumePurchaseSucceeded;
        IAPService.OnConsumePurchaseFailed -= IAPService_OnConsumePurchaseFailed;
        IAPService.OnPurchaseFailed -= IAPService_OnPurchaseFailed;
        AudioManager.Play(AudioManager.SFX.error);
        Raj.Instance.WatchingVideoAd = false;
        if(rec_on) {
            EveryplayService.Resume();
        }
    }

    //Called when the consume purchase succeeded
    private void IAPService_OnConsumePurchaseSucceeded(OnePF.Purchase purchase) {
        IAPService.OnConsumePurchaseSucceeded -= IAPService_OnConsumePurchaseSucceeded;
        IAPService.OnConsumePurchaseFailed -= IAPService_OnConsumePurchaseFailed;
        IAPService.OnPurchaseFailed -= IAPService_OnPurchaseFailed;
        Raj.Instance.WatchingVideoAd = false;
        if(rec_on) {
            EveryplayService.Resume();
        }
        // Any other SKU grants nothing, but the handlers were still removed above.
        if(purchase.Sku == "bvsa_packof10revivals") {
            UserStats.SaveMeCredit += 10;
            UserStats.IsPaidUser = true;
            // Credits are now above zero, so this call takes the credit branch, spends one and
            // revives. Example: 0 becomes 10, then 9.
            OnSaveMeButtonClicked();
        }
    }

    private void IAPService_OnPurchaseFailed(string error) {
        IAPService.OnConsumePurchaseSucceeded -= IAPService_OnConsumePurchaseSucceeded;
        IAPService.OnConsumePurchaseFailed -= IAPService_OnConsumePurchaseFailed;
        IAPService.OnPurchaseFailed -= IAPService_OnPurchaseFailed;
        AudioManager.Play(AudioManager.SFX.error);
        Raj.Instance.WatchingVideoAd = false;
        if(rec_on) {
            EveryplayService.Resume();
        }
    }

    public int getSaveMePrice() {
        // Returns 1 when a credit can be spent and -1 when a purchase is needed.
        if(UserStats.SaveMeCredit > 0) {
            return 1;
        } else {
            return -1;
        }
    }

    public void disableFreeSaveMe() {
        isFreeSaveMeAvailable = false;
    }

    public bool checkFreeSaveMeAvailability() {
        return isFreeSaveMeAvailable;
    }






    #region inslude factored out gamelogic methods (formerly done by logic states)
    public void CoinPicked(Coin.eCoinType ct) {
        if(ct == Coin.eCoinType.coin) {
            //Update user statistics
            UserStats.SessionCoins++;

            //Update ingame display
            IngameMenu.Instance.RefreshCoins();
        } else if(ct == Coin.eCoinType.gem) {
            AudioManager.Play(AudioManager.SFX.gem);

            //Update user statistics
            UserStats.SessionGems++;

            //Update ingame display
            IngameMenu.Instance.RefreshGems();
        }

        // The null check lets coins be picked with no subscribers.
        if(OnCoinPicked != null) {
            OnCoinPicked(ct);
        }
    }

    /**
     * Is called by Raj when he didn't reach a save zone when it was supposed
     * to be there. This could be used to restructure the map to account for
     * the problem.
     */
    public void OnSaveZoneMissed() {
        // Only one insertion coroutine runs at a time. Misses reported while it waits are dropped.
        if(insertSaveZoneRunning == false) {
            StartCoroutine(insertSaveZoneASAP());
        }
    }

    bool insertSaveZoneRunning = false;

    /**
     * Coroutine method that inserts a save zone into the map fragments as soon
     * as Raj is back down to the ground.
     */
    private IEnumerator insertSaveZoneASAP() {

        insertSaveZoneRunning = true;

        //wait until raj is back on ground
        while(Raj.Instance.currentHeightLevel == Raj.eHeightLevel.boostFly) {
            // Waits one frame per check until Raj leaves boost flight.
            yield return 0;
        }

        //insert win fragment into map array
        MapGenerator.Instance.InsertSaveFragment();

        insertSaveZoneRunning = false;
    }

    /**
     * Called by Raj when it entered the save zone fully and all prior
     * Bogyos have filled the zone up completely.
     * We want to signal this to the outside to enable other events to be
     * triggered now.
     */
    public void OnRajArrivedToSaveZone() {
        //only start a new coroutine if its not already running
        if(RajInSaveZone == false) {
            StartCoroutine(inSaveZone());
        }

        AudioManager.Play(AudioManager.SFX.stash);
    }

    /**
     * Flag to track that we are completing a save zone right now
     */
    public bool RajInSaveZone { get; private set; }

    /**
     * Coroutine method to check whether raj has completed the save zone when
     * all prior Bogyos have entered the zone already.
     */
    private IEnumerator inSaveZone() {

        RajInSaveZone = true;

        //wait until all prior Bogyos have entered the zone
        while(Raj.Instance.boids.Count > 0) {
            bool common = false;
            for(int i = 0; i < Raj.Instance.boids.Count; i++) {
                if(Raj.Instance.boids[i].character.isHero == false) {
                    common = true;
                    break;
                }
            }
            if(common == true) {
                yield return 0;
            } else {
                break;
            }
        }

        RajInSaveZone = false;
    }

    /**
     * This method is called when the current game round ends.
     * The flag <code>userExit</code> indicates if the user has aborted the
     * game himself or because he got killed.
     */
    public void EndSession(bool userExit) {
        
        //Update sessions statistics
        UserStats.IngameSessionEnd(userExit);
        
        Vector3 rajPosition = Raj.Instance.AggregatedPosition;

        if(userExit == true) {
            GA.API.Design.NewEvent("Session_End:" + MapGenerator.Instance.Current.name + ":User_Exit",
                (float)UserStats.SessionTime, rajPosition);
            Application.LoadLevel("CharacterSelector");
        } else {

            GA.API.Design.NewEvent("Session_End:" + MapGenerator.Instance.Current.name + ":Killed",
                (float)UserStats.SessionTime, rajPosition);
            Application.LoadLevel("Results");
        }
    }

    public void Pause() {

    }

    public void UnPause() {

    }

    #endregion
}
