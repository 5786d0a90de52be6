/*
 * Runs pickups for a level. It keeps a pool of collectable pickup instances, moves one to a
 * waiting list on a timer, and places it at the next coin spot reported to CoinPlaced, clearing
 * nearby coins. That spot can instead get a crystal when the free-gem timer has run out and the
 * player is short of the next hero's crystal price. It also drives the leader's ability meter:
 * plain coins fill it, UseActPickupAbility fires the ability when full, and leader changes swap
 * the ability, carrying saved coins over through prefillAbility. Start subscribes to events that
 * OnDestroy removes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PickupManager : MonoBehaviour
{
    public Pickup[] pickupPrefabs;       
    public Dictionary<Pickup.ePickupType, Pickup> pickupDict;

    /// <summary>
    /// Spawns pickup randomly on the ground.
    /// </summary>
    public float defaultPickupSpawnTime = 30f;
    List<Pickup> pickupPool;    
    List<Pickup> waitingPickups;
    List<Pickup> activePickups;


    public float MinutesPerFreeGem = 30;
    private float freeGemMul = 1f;
    private float pickupSpawnTime;
    private float actSpawnTime;
    private float lastPickupPlaceTime = float.MinValue;

    /// <summary>
    /// Ability coins
    /// </summary>
    int actCoinNumber;
    public int coinNumberForPickupAbility { get; private set; }    
    Pickup.ePickupType actPickupAbility;    
    PickupAbilityGUI pickupAbilityGUI;

    /// <summary>
    /// Boss battle
    /// </summary>
    
    GameObject GemPrefab;
   
    int savedCoins;
    Pickup.ePickupType nextPickupAbility;
    Pickup.ePickupType pickupAbilityInUse; //none if not in use

    public int crystalsToCollect { get; private set; }

    public static PickupManager Instance {get; private set;}

    // Use this for initialization
    void Awake()
    {
        Instance = this;

        pickupPool = new List<Pickup>();        
        pickupDict = new Dictionary<Pickup.ePickupType, Pickup>();

        for (int i = 0; i < pickupPrefabs.Length; i++)
        {
            // Each prefab is instantiated once and kept inactive. The dictionary holds every
            // instance by type, while only CanCollect ones join the spawn pool. A repeated type
            // throws in Dictionary.Add.
            GameObject pickupGO = Instantiate(pickupPrefabs[i].gameObject) as GameObject;
            pickupGO.transform.position = transform.position;
            pickupGO.SetActive(false);

            Pickup p = pickupGO.GetComponent<Pickup>();
            if (p.CanCollect) pickupPool.Add(p);
            pickupDict.Add(p.PickupType, p);

            
        }

        activePickups = new List<Pickup>();
        waitingPickups = new List<Pickup>();


        
        pickupSpawnTime = defaultPickupSpawnTime;



        // Resets shared static flags so each level starts with them off.
        Bogyo.formation = false;
        Coin.MagnetOn = false;
        Shield.ShieldOn = false;
        Bowling.BowlingInUse = false;


        //boss battle
        crystalsToCollect = -1;
        // With no hero to unlock, crystalsToCollect stays -1. No gem total is below -1, so the
        // crystal branch in CoinPlaced never runs.
        if (UserStats.nextUnlockingHeroID != -1)
        {
            for (int i = 0; i < Gamelogic.Instance.heroCharacters.Length; i++)
            {
                if (Gamelogic.Instance.heroCharacters[i].ID == UserStats.nextUnlockingHeroID)
                {
                    GemPrefab = Gamelogic.Instance.heroCharacters[i].crystalPrefab;
                    crystalsToCollect = Gamelogic.Instance.heroCharacters[i].crystalPrice;
                    break;                    
                }
            }
        }
    }

    void Start()
    {


        // A stored value of 0 is replaced by a full interval; for example, 30 minutes gives 1800
        // seconds.
        if (UserStats.NextFreeGemTime == 0) UserStats.NextFreeGemTime = MinutesPerFreeGem * 60f;
                
        Gamelogic.Instance.OnCoinPicked += Gamelogic_OnCoinPicked;
        pickupAbilityGUI = IngameMenu.Instance.pickupAbilityGUI;
               

        processModifiers();

        Raj.Instance.OnNewLeader += Raj_OnNewLeader;
        Raj.Instance.OnLeaderKilled += Raj_OnLeaderKilled;

        // Treats the first boid as the current leader so the meter is set up at start.
        if (Raj.Instance.boids != null && Raj.Instance.boids.Count > 0)
        {
            Raj_OnNewLeader(Raj.Instance.boids[0]);
        }

        if (Gamelogic.Instance.HeroPreview)
        {
            if (actPickupAbility != Pickup.ePickupType.none && coinNumberForPickupAbility != 0)
            {
                // A hero preview starts the meter 70% full; for example, 20 coins needed gives 14.
                actCoinNumber = (int)((float)coinNumberForPickupAbility * 0.7f);
                pickupAbilityGUI.SetFillingProgress(actCoinNumber / (float)coinNumberForPickupAbility);
            }
        }                 
    }


    void OnDestroy()
    {
        
        Gamelogic.Instance.OnCoinPicked -= Gamelogic_OnCoinPicked;
        Raj.Instance.OnNewLeader -= Raj_OnNewLeader;
        Raj.Instance.OnLeaderKilled -= Raj_OnLeaderKilled;
    }

    private void processModifiers()
    {
        foreach (KeyValuePair<Pickup.ePickupType, Pickup> pu in pickupDict)
        {
            pu.Value.processModifiers();
        }

        float mul = 1f;
        
        foreach (Bogyo bogy in Raj.Instance.boids)
        {
            if (bogy.character.isHero)
            {
                Booster b = bogy.character.boosters.GetBooster(Booster.eBoosterType.gemFreq);
                if (b != null)
                {
                    // Each hero booster adds its value minus 1; for example, values 1.5 and 1.2
                    // give 1.7.
                    freeGemMul += b.Value - 1f;
                }

                b = bogy.character.boosters.GetBooster(Booster.eBoosterType.pickupFreq);
                if (b != null)
                {
                    mul += b.Value - 1f;
                }
            }
        }        
        
        pickupSpawnTime = mul * defaultPickupSpawnTime;
        if (pickupSpawnTime > 10f)
        {
            // The timer starts between 0 and spawnTime-10. With the default 30 s, the first pickup
            // arrives after 10 to 30 seconds.
            actSpawnTime = Mathf.Lerp(pickupSpawnTime - 10f, 0f, (float)Gamelogic.random.NextDouble());
        }
        else
        {
            actSpawnTime = 0;
        }
        if (Tutorial.IsTutorialMode)
        {
            // In tutorial mode the first pickup is delayed by 120 extra seconds.
            actSpawnTime = -120;
        }
    }

    void Update()
    {
        if (UserStats.NextFreeGemTime > 0)
            UserStats.NextFreeGemTime -= Time.deltaTime * freeGemMul;

        actSpawnTime += Time.deltaTime;

        if (actSpawnTime > pickupSpawnTime && pickupPool.Count > 0)
        {
            int index = Gamelogic.random.Next(pickupPool.Count);
            Pickup pickup = pickupPool[index];
            pickupPool.RemoveAt(index);
            waitingPickups.Add(pickup);                        
            // Parks the timer at float.MinValue so no further pickup is queued until backToPool
            // resets it to 0.
            actSpawnTime = float.MinValue;
        }


        // When the running ability's pickup stops being in use, the GUI is told, and the meter
        // switches to the next ability.
        if (pickupAbilityInUse != Pickup.ePickupType.none && !pickupDict[pickupAbilityInUse].InUse)
        {
            IngameMenu.Instance.pickupGUI.PickupRemoved(pickupAbilityInUse);
            pickupAbilityInUse = Pickup.ePickupType.none;
            changeActPickupAbilityToNext();

            if (nextPickupAbility != actPickupAbility)
            {
                changeActPickupAbilityToNext();                
            }
        }
    }          

    public void CoinPlaced(Coin c)
    {
        // Crystal case: the free-gem timer has run out and saved plus session gems are below the
        // hero's crystal price.
        bool isBossBattle = UserStats.NextFreeGemTime <= 0f && UserStats.Gems + UserStats.SessionGems < crystalsToCollect;
        if (isBossBattle || waitingPickups.Count > 0)
        {
            // Allows at most one placement every 3 seconds. The float.MinValue start lets the
            // first one happen at once.
            if (lastPickupPlaceTime < Time.time)
            {
                lastPickupPlaceTime = Time.time + 3f;
                Vector3 p = c.transform.position;
                Transform parent = c.transform.parent;

                Coin[] cs = parent.GetComponentsInChildren<Coin>();
                
                if (isBossBattle)
                {
                    GameObject go = Instantiate(GemPrefab) as GameObject;
                    go.transform.position = p;
                    go.transform.parent = null;                    
                    go.AddComponent<DestroyGO>();
                    // Placing a crystal restarts the free-gem countdown.
                    UserStats.NextFreeGemTime = MinutesPerFreeGem * 60f;
                }
                else
                {

                    Pickup pickup = waitingPickups[0];
                    waitingPickups.RemoveAt(0);
                    activePickups.Add(pickup);

                    pickup.PlaceToTrack(p);
                }
                

                // Destroys coins under the same parent inside a 30 by 30 square centred on the
                // spot, c included, so the placed object stands alone.
                if (cs.Length > 0)
                {
                    Vector3 p1 = p - new Vector3(15, 0, 15);
                    Vector3 p2 = p + new Vector3(15, 0, 15);
                    for (int i = cs.Length - 1; i >= 0; i--)
                    {
                        if (cs[i].transform.position.z < p2.z && cs[i].transform.position.z > p1.z && cs[i].transform.position.x > p1.x && cs[i].transform.position.x < p2.x)
                        {
                            GameObject.Destroy(cs[i].gameObject);
                        }
                    }
                }
            }
        }
    }

    public void PickupMissed(Pickup p)
    {
        backToPool(p);
    }

    public void PickupCollected(Pickup p, bool used)
    {
        backToPool(p);
    }

    void backToPool(Pickup p)
    {
        activePickups.Remove(p);
        if (p.CanCollect) pickupPool.Add(p);
        // A pickup whose ability is currently running stays active.
        if (pickupAbilityInUse != p.PickupType) p.gameObject.SetActive(false);
        // Restarts the spawn timer from 0, so the next pickup waits a full interval.
        actSpawnTime = 0;
    }

    #region Pickup abilities

    public bool CanUse(Pickup.ePickupType pt)
    {
        // Speed boost is refused inside the save zone or when Raj is not speeding normally.
        if (pt == Pickup.ePickupType.speedBoost)
        {
            //not at save zone and normal speeding
            if (Gamelogic.Instance.RajInSaveZone || !Raj.Instance.NormalSpeeding) return false;
        }

        return !pickupDict[pt].InUse;        
    }


    void Gamelogic_OnCoinPicked(Coin.eCoinType ct)
    {
        // Only plain coins count, and only while no ability is running.
        if (pickupAbilityInUse == Pickup.ePickupType.none && ct == Coin.eCoinType.coin && actPickupAbility != Pickup.ePickupType.none)
        {
            actCoinNumber++;
            pickupAbilityGUI.SetFillingProgress(actCoinNumber / (float)coinNumberForPickupAbility);
            // The sound plays only when the count reaches the target exactly.
            if (actCoinNumber == coinNumberForPickupAbility)
            {
                AudioManager.Play(AudioManager.SFX.fill);
            }
        }
    }

    /// <summary>
    /// Adds value coins to the meter at 300 per second, carrying fractions between frames; at 60
    /// fps that is 5 per frame. It waits while Raj is stopped, stops if an ability starts or none
    /// is set, and caps the meter at the target.
    /// </summary>
    private System.Collections.IEnumerator prefillAbility(int value)
    {
        float v2 = 0;
                
        int v = 0;
        while (value > 0)
        {
            while (Raj.Instance.Stopped)
            {
                yield return 0; 
            }

            if (pickupAbilityInUse != Pickup.ePickupType.none || actPickupAbility == Pickup.ePickupType.none)
            {
                yield break;
            }

            v2 += 300 * Time.deltaTime;
            v = (int)v2;
            if (v > 0)
            {
                v2 -= v;
                if (v > value)
                {
                    v = value;
                }
                value -= v;

                actCoinNumber += v;
                if (actCoinNumber >= coinNumberForPickupAbility)
                {
                    value = 0;
                    actCoinNumber = coinNumberForPickupAbility;

                    AudioManager.Play(AudioManager.SFX.fill);
                }
                pickupAbilityGUI.SetFillingProgress(actCoinNumber / (float)coinNumberForPickupAbility);
            }

            yield return 0;
        }
    }


    void Raj_OnLeaderKilled(Bogyo obj)
    {
        // Keeps the meter's progress when the killed leader's ability was filling and not running.
        if (actPickupAbility == obj.character.pickupAbility && pickupAbilityInUse != obj.character.pickupAbility)
        {
            savedCoins = actCoinNumber;
        }
        else
        {
            savedCoins = 0;
        }
        // If the killed leader's ability was current or queued, the queue is cleared; when nothing
        // is running, the meter switches to none.
        if (actPickupAbility == obj.character.pickupAbility || nextPickupAbility == obj.character.pickupAbility)
        {
            if (pickupAbilityGUI != null)
            {
                nextPickupAbility = Pickup.ePickupType.none;

                if (pickupAbilityInUse == Pickup.ePickupType.none)
                {
                    changeActPickupAbilityToNext();
                }
            }
        }
    }

    void Raj_OnNewLeader(Bogyo obj)
    {
        // Skipped only when the ability is both current and queued. It is applied at once if
        // nothing is running; otherwise Update applies it when the running ability ends.
        if (actPickupAbility != obj.character.pickupAbility || nextPickupAbility != obj.character.pickupAbility)
        {
            if (pickupAbilityGUI != null)
            {
                nextPickupAbility = obj.character.pickupAbility;

                if (pickupAbilityInUse == Pickup.ePickupType.none)
                {
                    changeActPickupAbilityToNext();

                    //prefill
                    if (savedCoins > 0)
                    {
                        // Refills the new ability's meter with coins saved from the killed leader.
                        StartCoroutine(prefillAbility(savedCoins));
                        savedCoins = 0;
                    }
                }
            }
        }
    }

    void changeActPickupAbilityToNext()
    {
        // Returns early if Awake has not yet built the dictionary.
        if (pickupDict == null) return;
        actCoinNumber = 0;
        actPickupAbility = nextPickupAbility;
        if (actPickupAbility != Pickup.ePickupType.none)
        {
            // With none, the previous coin target is kept.
            coinNumberForPickupAbility = pickupDict[actPickupAbility].CoinNumberForAbility;
        }        
        pickupAbilityGUI.SetActPickupType(actPickupAbility);
        pickupAbilityGUI.SetFillingProgress(0);
    }

    public void UseActPickupAbility()
    {
        // Fires only with an ability set, a full meter and CanUse allowing it.
        if (actPickupAbility != Pickup.ePickupType.none && actCoinNumber >= coinNumberForPickupAbility && CanUse(actPickupAbility))
        {
            Tutorial.setOtherTutorialShown(Tutorial.eOtherTutorial.heroAbilityTap);
            pickupAbilityInUse = actPickupAbility;
            actCoinNumber = 0;
            pickupDict[actPickupAbility].UseWithoutPickup();
            pickupAbilityGUI.SetFillingProgress(0);
            pickupAbilityGUI.SetActPickupType(Pickup.ePickupType.none);
            IngameMenu.Instance.pickupGUI.PickupCollected(actPickupAbility);
        }
    }

    public Coroutine HeadStart()
    {
        pickupDict[Pickup.ePickupType.speedBoost].SpecDuration = 2000;
        // Returns the speed boost's coroutine so the caller can wait for it.
        return pickupDict[Pickup.ePickupType.speedBoost].UseWithoutPickup();
        
    }
    #endregion
    public void OnKillingTrapTriggered(Collider bogyo, GameObject trap, float timePenalty)
    {
        //kill prevent trap
        if (Shield.ShieldOn)
            (pickupDict[Pickup.ePickupType.shield] as Shield).OnKillingTrapTriggered(bogyo, trap, timePenalty);        
    }

    public void StopSpeedBoost()
    {
        SpeedBoostPickup pu = pickupDict[Pickup.ePickupType.speedBoost] as SpeedBoostPickup;
        if (pu.InUse)
        {
            pu.Stop();
        }
    }

    
}
