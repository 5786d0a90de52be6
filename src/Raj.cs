/*
 * Keeps a flock of Bogyo units that follows a mover driven by MoverController, sitting at the
 * mover's position plus a vertical offset (actHeight). Each frame Update moves the flock anchor
 * and derives flock velocity from it. It also resizes the hero formation, snapshots and then
 * updates every boid, and runs the speed ramp and the save-me countdown. New boids pass through
 * spawn or join into addBogyo, which keeps a hero at index 0 as leader where possible. RemoveBogyo
 * takes them out and, once no living hero is left, starts a save-me path (tutorial, relay booster
 * or timed menu) under invulnerability. Height changes and invulnerability each run as a single
 * coroutine that rereads shared fields every frame, so later calls only adjust the running one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Raj : MonoBehaviour {

    public GameObject bogyoPrefab;

    //default centerweight
    public float defaultCenterWeight = 3f;
    /// <summary>
    /// Copied into randomVeloWeight in Awake. ChangeVerticalSpace zeroes the copy's y on the ground
    /// level and restores y from this default for normalFly.
    /// </summary>
    public Vector3 defaultRandomVeloWeight = new Vector3(2f, 2f, 3f);
    /// <summary>
    /// Copied into separationWeight in Awake. Its y is zeroed on the ground level and restored from
    /// here for normalFly.
    /// </summary>
    public Vector3 defaultSeparationWeight = new Vector3(6f, 6f, 6f);
    public float BogyoLife = 10;
    /// <summary>
    /// Duration in seconds given to the HeadStartEffect that UseHeadStart adds.
    /// </summary>
    public float HeadStartTime = 5;
    /// <summary>
    /// Every spawned or joined boid takes this transform's rotation.
    /// </summary>
    public Transform FWD;

    public GameObject skillParticle;
    public GameObject shieldParticle;
    public GameObject magnetParticle;
    public GameObject rocketParticle;
    /// <summary>
    /// True while no hero is alive. It makes Stopped true and drives the save-me countdown in
    /// Update.
    /// </summary>
    public bool waitForSaveMe;
    /// <summary>
    /// While true, the save-me countdown in Update is frozen.
    /// </summary>
    public bool WatchingVideoAd = false;

    /// <summary>
    /// Seconds left before the session ends. It is 5 for the menu path and 1000 for the tutorial
    /// and relay paths, so that those coroutines finish long before the countdown reaches zero.
    /// </summary>
    float saveMeTime;

    /// <summary>
    /// Null until the first coin magnet pickup. Later pickups extend this one component.
    /// </summary>
    CoinMagnetEffect CoinMagnet;
    HeadStartEffect HeadStart;


    [HideInInspector]
    public Vector3 randomVeloWeight;
    [HideInInspector]
    public Vector3 separationWeight;
    public float velocityWeight;
    [HideInInspector]
    public Vector3 flockVelocity;
    internal Vector3 flockCenter;

    [HideInInspector]
    //abstract class to move around
    //variable for the mover interface
    public MoverController mc;
    /// <summary>
    /// spawn and join refuse new boids once the list length equals this value.
    /// </summary>
    public int maxBogyo = 25;

    public static Raj Instance = null;

    //default height level
    public eHeightLevel currentHeightLevel = eHeightLevel.normalFly;
    /// <summary>
    /// Lower clamp bound for actHeight. Reaching it counts as being on the ground.
    /// </summary>
    public static float groundHeightLevel = -25f;
    public static float flyingHeightLevel;
    public static float boostFlyingHeightLevel = 30f;
    /// <summary>
    /// Reset in Start and increased by the frame time in Update. It is the time input of the speed
    /// ramp in UpdateNormalSpeeding.
    /// </summary>
    float accelerationTime = 0f;
    Vector3 lastpos = Vector3.zero;
    /// <summary>
    /// Starts at -1, which a list count can never equal, so the first Update always places the
    /// formation anchors.
    /// </summary>
    int lastBoidCount = -1;
    /// <summary>
    /// Starts as States.Max rather than Win, so a run that begins inside a Win fragment still
    /// triggers the save-zone arrival once.
    /// </summary>
    States lastFragmentState = States.Max;

    public Transform[] arrowFormation;
    /// <summary>
    /// Three anchors whose local z Update spreads apart as the flock grows. Index 0 is placed ahead
    /// and indices 1 and 2 behind.
    /// </summary>
    public Transform[] heroFormation;

    //game variables
    [HideInInspector]
    public bool _321go = false;

    /// <summary>
    /// Index 0 is the leader. addBogyo and RemoveBogyo move a hero into that slot when one is
    /// available.
    /// </summary>
    public List<Bogyo> boids = new List<Bogyo>(); 		//raj's soldiers

    void Awake()
    {
        // Overwritten by each instance that wakes, so the most recently woken Raj is the one other
        // code reaches.
        Instance = this;

        CommonBugsCount = 0;

        mc = GetComponent<MoverController>();
        flockCenter = Vector3.zero;

        // Starting layer handed to each boid through SetAlive. SetLayerForBoids changes it later.
        CurrentBoidLayer = LayerMask.NameToLayer("Raj");
        centerWeight = defaultCenterWeight;
        separationWeight = defaultSeparationWeight;
        randomVeloWeight = defaultRandomVeloWeight;

        InvulnerabilityLayer = LayerMask.NameToLayer("Invulnerability");
        RajLayer = LayerMask.NameToLayer("Raj");
    }

    public int CurrentBoidLayer { get; private set; }
    public float centerWeight { get; set; }

    /// <summary>
    /// Adds the distance covered by teleports along z to the real position. For example, a
    /// TeleportCount of 2 and a Teleport.z of 1000 give the position plus 2000 on z.
    /// </summary>
    public Vector3 AggregatedPosition { get { return this.transform.position + new Vector3(0f, 0f, 1) * (UserStats.TeleportCount * TeleportManager.Instance.Teleport.z); } }

    public bool Stopped { get { return this.waitForSaveMe || this._321go; } }

    /// <summary>
    /// Number of non-hero boids added by addBogyo minus those removed by RemoveBogyo.
    /// </summary>
    public int CommonBugsCount { get; private set; }

    public event Action<Bogyo> OnLeaderKilled;
    public event Action<Bogyo> OnNewLeader;

    GameObject killedBogyos;
    /// <summary>
    /// Created on first access as a container object. After it is destroyed in OnSaveMe or
    /// tutorialSaveMe, Unity's null comparison makes the next access create a new one.
    /// </summary>
    public GameObject KilledBogyos
    {
        get
        {
            if (killedBogyos == null)
            {
                killedBogyos = new GameObject("killedBogyos");
            }
            return killedBogyos;
        }
    }

    void Start()
    {
        //hide the effect gameobjects
        magnetParticle.gameObject.SetActive(false);
        rocketParticle.gameObject.SetActive(false);
        shieldParticle.gameObject.SetActive(false);

        //set own position
        transform.position = mc.mover.transform.position + actHeight * Vector3.up;

        List<GameObject> startingHeroes = Gamelogic.Instance.GetStartingHeros();
        for (int i = 0; i < startingHeroes.Count; i++)
        {
            spawn(startingHeroes[i]);
        }

        // The pack of bugs booster adds pack.Value random characters on top of the starting
        // heroes.
        if (BoosterManager.Instance.IsBoosterActive(Booster.eBoosterType.packOfBugs) ||
            BoosterManager.Instance.IsBoosterActive(Booster.eBoosterType.headStart))
        {
            Booster pack = BoosterManager.Instance.GetBooster(Booster.eBoosterType.packOfBugs);
            for (int i = 0; i < pack.Value; i++)
            {
                spawn(Gamelogic.Instance.GetRandomCharacter());
            }
        }

        lastpos = transform.position;

        accelerationTime = 0f;
        NormalSpeeding = true;
        // Called only after every starting boid has been added, so the callee sees the full
        // starting flock.
        Gamelogic.Instance.OnStartingBugsSpawned();
        AudioManager.Play(AudioManager.SFX.flap);

        if (BoosterManager.Instance.IsBoosterActive(Booster.eBoosterType.headStart))
        {
            StartCoroutine(headStart());
        }
    }

    /// <summary>
    /// Waits 0.3 s, sets the Easy state's next win distance to 3000, then yields to the pickup
    /// manager's head start routine.
    /// </summary>
    IEnumerator headStart()
    {
        yield return new WaitForSeconds(0.3f);
        (StateMachine.Instance.GetState(States.Easy) as EasyState).SetNextWinDist(3000);
        yield return PickupManager.Instance.HeadStart();
    }

    void Update()
    {
        // don't update the boids while paused
        if (Time.deltaTime == 0f) return;

        lastpos = transform.position;
        transform.position = mc.mover.transform.position + actHeight * Vector3.up;
        // For example, moving 0.5 units in a 0.02 s frame gives a velocity of 25 units per second.
        flockVelocity = (transform.position - lastpos) / Time.deltaTime;

        // Runs only when the boid count changes. dif is one third of the count, the front anchor's
        // z becomes 3+dif and the two rear anchors' z becomes -3-dif, with x and y kept. Nine
        // boids give z = 6 and z = -6.
        if (boids.Count != lastBoidCount)
        {
            float dif = boids.Count / 3f;
            heroFormation[0].localPosition += (3 + dif - heroFormation[0].localPosition.z) * Vector3.forward;
            heroFormation[1].localPosition += (-3 - dif - heroFormation[1].localPosition.z) * Vector3.forward;
            heroFormation[2].localPosition += (-3 - dif - heroFormation[2].localPosition.z) * Vector3.forward;
            lastBoidCount = boids.Count;
        }

        //First save all the bogyos current positions
        for (int i = 0; i < boids.Count; i++)
        {
            boids[i].currPos = boids[i].transform.position;
        }

        //Then update the bogyos and let them get their current positions
        for (int i = 0; i < boids.Count; i++)
        {
            // Each boid receives its list index, so index 0 updates as leader. The skill particle
            // is placed at the leader's local position.
            boids[i].UpdateBogyo(i);
            if (i == 0)
            {
                skillParticle.transform.localPosition = boids[i].transform.localPosition;
            }
        }

        // Entering a save zone (Win fragments): while Gamelogic.RajInSaveZone the common bugs leave saved.
        if (MapGenerator.Instance.CurrentFragmentState == States.Win && lastFragmentState != States.Win) {
            Gamelogic.Instance.OnRajArrivedToSaveZone();
            PickupManager.Instance.StopSpeedBoost();
        }
        lastFragmentState = MapGenerator.Instance.CurrentFragmentState;

        accelerationTime += Time.deltaTime;

        if (NormalSpeeding)
        {
            UpdateNormalSpeeding();
        }

        IngameMenu.Instance.SetSpeedLabel(this.mc.speed);

        // The countdown is shown as a whole number, so 4.7 seconds appears as 4. It never shows a
        // negative value.
        if (this.waitForSaveMe && !WatchingVideoAd)                                                      //update SaveMe menu

        {
            saveMeTime -= Time.deltaTime;
            if (this.saveMeTime <= 0f)
            {
                Gamelogic.Instance.EndSession(false);
            }
            IngameMenu.Instance.SetSaveMeTime((int)Mathf.Max(this.saveMeTime, 0f));
        }
    }

    /// <summary>
    /// Ramps speed linearly from minSpeed to maxSpeed over totalAccelerationTime. For example, with
    /// min 10, max 30, total 60 and 30 s elapsed, speed is 20. Side acceleration grows in the same
    /// ratio: speed 20, minSpeed 10 and minSideAcc 4 give 8. On the ground, groundSpeedMul halves
    /// the side speed.
    /// </summary>
    public void UpdateNormalSpeeding()
    {
        mc.speed = Mathf.Lerp(mc.minSpeed, mc.maxSpeed, accelerationTime / mc.totalAccelerationTime);
        if (mc.speed > mc.maxSpeed)
        {
            mc.speed = mc.maxSpeed;
        }
        mc.maxSideSpeed = mc.speed * groundSpeedMul;
        mc.sideAcc = mc.speed / mc.minSpeed * mc.minSideAcc;
    }

    /// <summary>
    /// Set true in Start. While false, Update leaves mc.speed as it is.
    /// </summary>
    public bool NormalSpeeding { get; set; }

    #region Bogyo handling

    /// <summary>
    /// Pickup types other than magnet, speed boost and shield leave every particle unchanged.
    /// </summary>
    public void setActiveSkillParticle(Pickup.ePickupType PickupType, bool isActive)
    {
        switch (PickupType)
        {
            case Pickup.ePickupType.magnet: magnetParticle.gameObject.SetActive(isActive); break;
            case Pickup.ePickupType.speedBoost: rocketParticle.gameObject.SetActive(isActive); break;
            case Pickup.ePickupType.shield: shieldParticle.gameObject.SetActive(isActive); break;
        }
    }

    /// <summary>
    /// With no argument a new prefab instance is made. The boid is placed at a random offset of up
    /// to ±10 on each axis around the anchor. Returns false without changes when the flock is full.
    /// </summary>
    public bool spawn(GameObject bogyoInstance = null)
    {
        if (boids.Count == maxBogyo) return false;

        GameObject newBoid = bogyoInstance;
        if (newBoid == null) newBoid = Instantiate(bogyoPrefab) as GameObject;

        newBoid.transform.position = transform.position + new Vector3(
            (float)(Gamelogic.random.NextDouble() - 0.5) * 20,
            (float)(Gamelogic.random.NextDouble() - 0.5) * 20,
            (float)(Gamelogic.random.NextDouble() - 0.5) * 20);

        newBoid.transform.rotation = FWD.rotation;
        addBogyo(newBoid);

        return true;
    }

    /// <summary>
    /// Detaches the boid from its parent but keeps its current position, unlike spawn. Returns
    /// false when the flock is full.
    /// </summary>
    public bool join(GameObject bogyo)
    {
        if (boids.Count == maxBogyo) return false;

        bogyo.transform.parent = null;
        bogyo.transform.rotation = FWD.rotation;

        addBogyo(bogyo);

        return true;
    }

    /// <summary>
    /// Keeps the leader rule. The first boid becomes leader, a hero is inserted at the front if the
    /// current leader is common, and every other boid is appended. OnNewLeader fires before the
    /// first boid is added but after a hero is inserted.
    /// </summary>
    void addBogyo(GameObject bogyo)
    {
        Bogyo b = bogyo.GetComponent<Bogyo>();

        b.SetAlive(this, CurrentBoidLayer);                       //set bogyo alive and ad a leader
        if (!b.character.isHero)
        {
            CommonBugsCount++;
        }

        if (boids.Count == 0) //then we need a new leader
        {
            if (OnNewLeader != null) OnNewLeader(b);
            boids.Add(b);
        }
        else if (!boids[0].character.isHero && b.character.isHero)
        {
            boids.Insert(0, b);
            if (OnNewLeader != null) OnNewLeader(b);
        }
        else
        {
            boids.Add(b);
        }
    }

    /// <summary>
    /// Boids not in the list are ignored. Whether the removed boid was the leader is recorded
    /// before removal, because afterwards index 0 holds someone else.
    /// </summary>
    public void RemoveBogyo(Bogyo bogyo)
    {

        if (boids.Contains(bogyo))
        {
            //look if this the leader
            bool leaderChanged = boids[0] == bogyo;

            boids.Remove(bogyo);
            if (!bogyo.character.isHero)
            {
                CommonBugsCount--;
            }

            // Only boids flagged isAlive count, so boids still in the list but not alive do not
            // prevent save-me.
            int numberOfAliveBys = 0;
            int numberOfHeros = 0;
            for (int i = 0; i < boids.Count; i++)
            {
                if (boids[i].isAlive)
                {
                    numberOfAliveBys++;
                    if (boids[i].character.isHero)
                    {
                        numberOfHeros++;
                    }
                }
            }

            if (numberOfAliveBys == 0)
            {
                AudioManager.Stop(AudioManager.SFX.run);
                AudioManager.Stop(AudioManager.SFX.flap);
            }

            // Save-me starts only once and only when no living hero remains. Common bugs alone do
            // not keep the run going.
            if (numberOfHeros == 0 && waitForSaveMe == false) //start waiting for save me
            {
                waitForSaveMe = true;

                Booster relay = null;

                // Makes the boids invulnerable after a 0.5 s delay with no practical end. OnSaveMe
                // or RemoveInvulnerability later shorten it.
                SetInvulnerability(float.MaxValue, 0.5f);

                if (Tutorial.IsTutorialMode)
                {
                    saveMeTime = 1000f;
                    StartCoroutine(tutorialSaveMe());
                }
                else
                {
                    if (BoosterManager.Instance.IsBoosterActive(Booster.eBoosterType.relayHero))
                    {
                        relay = BoosterManager.Instance.GetBooster(Booster.eBoosterType.relayHero);
                    }

                    // A relay hero booster uses one charge instead of showing the menu. Its last
                    // charge also removes it from the active boosters and refreshes the booster
                    // GUI.
                    if (relay != null && relay.Value > 0)
                    {
                        relay.Value--;

                        if (relay.Value <= 0)
                        {
                            BoosterManager.activeBoosters.Remove(Booster.eBoosterType.relayHero);
                            IngameBoostersGUI.Instance.Refresh();
                        }

                        saveMeTime = 1000f;
                        StartCoroutine(relayHero());
                    }
                    else
                    {
                        // Without a relay, the player gets 5 seconds in the save-me menu before
                        // Update ends the session.
                        saveMeTime = 5f;
                        if (IngameMenu.Instance.SaveMeButton != null)
                            IngameMenu.Instance.ShowSaveMe();
                    }
                }
            }
            else if (leaderChanged && numberOfAliveBys > 0)
            {
                //if first is common and there is a hero behind he will become the leader
                if (!boids[0].character.isHero)
                {
                    if (boids.Count > 1)
                    {
                        for (int i = 1; i < boids.Count; i++)
                        {
                            if (boids[i].character.isHero)
                            {
                                Bogyo tmpB = boids[0];
                                boids[0] = boids[i];
                                boids[i] = tmpB;
                                IngameMenu.Instance.OnNewLeader();
                                break;
                            }
                        }
                    }
                }
                else if (boids[0].character.isHero)
                {
                    IngameMenu.Instance.OnNewLeader();
                }

                if (OnNewLeader != null) OnNewLeader(boids[0]);
            }
        }
    }

    public void leaderKilled(Bogyo b)
    {
        if (OnLeaderKilled != null) OnLeaderKilled(b);
    }

    /// <summary>
    /// Hides the pause button, waits one second, then revives through the normal OnSaveMe path.
    /// </summary>
    IEnumerator relayHero()
    {
        IngameMenu.Instance.HidePause();
        yield return new WaitForSeconds(1f);
        OnSaveMe();
    }

    public void StartTutorialSaveMe()
    {
        StartCoroutine(tutorialSaveMe());
    }

    /// <summary>
    /// Puts the flock into save-me, fades, and after one second moves the mover to the tutorial
    /// save point. If there are boids, they are shifted by the same amount so the formation is
    /// kept; otherwise a save-me hero is spawned. It then resumes at the height level the current
    /// tutorial task requires.
    /// </summary>
    IEnumerator tutorialSaveMe()
    {
        waitForSaveMe = true;
        saveMeTime = 1000f;
        IngameMenu.Instance.HidePause();
        Tutorial.Instance.StartFading();

        yield return new WaitForSeconds(1f);

        // clear the screen from old killed bogyos
        Destroy(KilledBogyos);

        // move to save position
        mc.mover.transform.position = Tutorial.Instance.SavePoint;
        Vector3 lastPos = transform.position;
        transform.position = mc.mover.transform.position + actHeight * Vector3.up;

        if (boids.Count == 0) //if there are lost all bugs in relative height then spawn one
        {
            spawn(Gamelogic.Instance.GetSaveMeHero());
        }
        else                // teleport bugs
        {
            // teleport is the old position minus the new one, so subtracting it moves each boid by
            // the same amount as the anchor. With old z 100 and new z 40, a boid at z 102 goes to
            // z 42.
            Vector3 teleport = lastPos - transform.position;
            for (int i = 0; i < boids.Count; i++)
            {
                boids[i].transform.position -= teleport;
            }
        }
        Tutorial.Instance.OnSaveMe();
        IngameMenu.Instance.ShowPause();
        // Cancels the long invulnerability started when the last hero died.
        RemoveInvulnerability();
        waitForSaveMe = false;
        Debug.Log("tutorial saveme: " + Tutorial.Instance.taskHeightLevel);
        if (currentHeightLevel != Tutorial.Instance.taskHeightLevel)
        {
            ChangeVerticalSpace(Tutorial.Instance.taskHeightLevel, false);
        }
        if (currentHeightLevel == eHeightLevel.normalFly)
            AudioManager.Play(AudioManager.SFX.flap);
        else
        {
            AudioManager.Play(AudioManager.SFX.run);
        }
    }

    /// <summary>
    /// Returns the list size without checking isAlive, unlike the count RemoveBogyo uses.
    /// </summary>
    public int GetAliveBogyoCount()
    {
        return boids.Count;
    }

    public bool HasCommon()
    {
        foreach (Bogyo boid in boids)
        {
            if (boid != null && !boid.character.isHero)
            {
                return true;
            }
        }
        return false;
    }

    #endregion Bogyo handling

    #region Special Skills
    /// <summary>
    /// Callback method for Coin Magnet pickups
    /// </summary>
    /// <param name="magnet"></param>
    public void PickUpCoinMagnet(CoinMagnet magnet)
    {
        // Repeat pickups only add their time. Radius and effect prefab stay as set by the first
        // pickup.
        if (CoinMagnet)
        {
            CoinMagnet.Time += magnet.Time;
        }
        else
        {
            CoinMagnet = this.gameObject.AddComponent<CoinMagnetEffect>();
            CoinMagnet.Time = magnet.Time;
            CoinMagnet.Radius = magnet.Radius;
            CoinMagnet.EffectPrefab = magnet.EffectPrefab;
        }
    }

    /// <summary>
    /// Only one head start effect can exist at a time. Calls while one is present do nothing.
    /// </summary>
    public void UseHeadStart()
    {
        if (HeadStart)
        {
            return;
        }
        HeadStart = this.gameObject.AddComponent<HeadStartEffect>();
        HeadStart.Time = HeadStartTime;
    }

    /// <summary>
    /// Relies on Unity's bool conversion, which is false once the HeadStartEffect component is
    /// missing or destroyed.
    /// </summary>
    public bool InHeadStart()
    {
        return HeadStart;
    }

    /// <summary>
    /// Later boids also get this layer, because addBogyo passes CurrentBoidLayer to SetAlive.
    /// </summary>
    public void SetLayerForBoids(int layer)
    {
        CurrentBoidLayer = layer;

        foreach (Bogyo boid in boids)
        {
            boid.gameObject.layer = layer;
        }
    }

    #endregion Special Skills
    #region GameOver & Restart

    void OnHeadStart()
    {
        UseHeadStart();
    }

    //call when hit alive hero button, resurrect lost hero
    public void OnSaveMe()
    {
        //clear the screen from old killed bogyos
        Destroy(KilledBogyos);

        this.waitForSaveMe = false;
        //spawn a new hero
        this.spawn(Gamelogic.Instance.GetSaveMeHero());
        // Replaces the very long invulnerability set in RemoveBogyo with 5 seconds starting at
        // once. The running coroutine reads the new duration.
        SetInvulnerability(5f, 0f);
        AudioManager.Play(AudioManager.SFX.flap);
        AudioManager.Play(AudioManager.SFX.revive);
        //go on in normal height level
        if (currentHeightLevel == eHeightLevel.ground)
        {
            ChangeVerticalSpace(eHeightLevel.normalFly, false);
        }

        //show respawn icon
        IngameMenu.Instance.ShowRespawn();
        IngameMenu.Instance.StartCountDown();
    }

    #endregion GameOver & Restart
    #region HeightLevel Management

    public enum eHeightLevel
    {
        ground,
        normalFly,
        boostFly
    };

    /// <summary>
    /// Vertical offset added to the mover position every frame. The height coroutine moves it
    /// toward destHeight.
    /// </summary>
    float actHeight = 0f;
    bool isChangingVerticlaSpace = false;
    float destHeight = 0f;
    eHeightLevel changingVerticalSpaceFrom;
    eHeightLevel changingVerticalSpaceTo;
    /// <summary>
    /// Multiplies maxSideSpeed in UpdateNormalSpeeding. It is 0.5 only after a change to the ground
    /// level finishes.
    /// </summary>
    float groundSpeedMul = 1f;

    /// <summary>
    /// Does nothing if the level is unchanged, and player input cannot leave boostFly. It sets the
    /// target height, the vertical flock weights and the sounds. The coroutine starts only if none
    /// is running, because a running one rereads destHeight and the from/to levels every frame.
    /// </summary>
    public void ChangeVerticalSpace(eHeightLevel toHeightLevel, bool userInput)
    {
        // dont start a change if its the same as it was before
        if (this.currentHeightLevel != toHeightLevel)
        {
            if (userInput && this.currentHeightLevel == eHeightLevel.boostFly)
            {
                return;
            }
            switch (toHeightLevel)
            {
                case eHeightLevel.ground:
                    this.separationWeight.y = 0f;
                    this.randomVeloWeight.y = 0f;
                    this.destHeight = groundHeightLevel;
                    AudioManager.Play(AudioManager.SFX.landing);
                    break;

                case eHeightLevel.normalFly:
                    this.separationWeight.y = defaultSeparationWeight.y;
                    this.randomVeloWeight.y = defaultRandomVeloWeight.y;
                    this.destHeight = flyingHeightLevel;
                    AudioManager.Play(AudioManager.SFX.landing);
                    AudioManager.Stop(AudioManager.SFX.run);
                    AudioManager.Play(AudioManager.SFX.flap);
                    break;

                case eHeightLevel.boostFly:
                    AudioManager.Stop(AudioManager.SFX.run);
                    AudioManager.Play(AudioManager.SFX.flap);
                    this.destHeight = boostFlyingHeightLevel;
                    break;
            }

            // save the data for the animation
            this.changingVerticalSpaceFrom = this.currentHeightLevel;
            this.changingVerticalSpaceTo = toHeightLevel;

            // if it isnt changing the start the change
            if (!this.isChangingVerticlaSpace)
            {
                StartCoroutine(this.changingVerticalSpace());
            }

            //set the new current level
            this.currentHeightLevel = toHeightLevel;
        }
    }

    IEnumerator changingVerticalSpace()
    {
        if (isChangingVerticlaSpace)
        {
            yield break;
        }

        this.isChangingVerticlaSpace = true;

        // if he hasnt reached the hight hes supposed to fly
        while (this.actHeight != this.destHeight)
        {
            if (changingVerticalSpaceTo != eHeightLevel.ground)
            {
                groundSpeedMul = 1f;
            }

            if (changingVerticalSpaceFrom != eHeightLevel.boostFly
                && changingVerticalSpaceTo != eHeightLevel.boostFly)
            {
                // calculate how far he is going UP or DOWN
                float downUp = Mathf.Sign(this.destHeight) * this.mc.speed * 0.6f * Time.deltaTime;

                // increase the height
                this.actHeight = Mathf.Clamp(this.actHeight + downUp,
                        groundHeightLevel,
                        flyingHeightLevel);

                // give each cam the appropriate weight so it apears smooth
                float t = Mathf.Abs(this.actHeight / groundHeightLevel);
                Cam.Instance.InterpolateBetweenCams(Cam.SelectedCam, Cam.CamType.Cam32, t * 5);

                // calculate the height the campivot has to be at (clamp it so it doesnt go to 0)
                float camTargetHeight = Mathf.Clamp(this.actHeight * 5,
                    groundHeightLevel,
                    flyingHeightLevel);

                // set the campivot height
                Cam.Instance.CamTarget.localPosition = new Vector3(0f, camTargetHeight, 0f);

                yield return 0;
            }
            else
            {
                // calculate how far he is going UP or DOWN
                float downUp = changingVerticalSpaceTo == eHeightLevel.boostFly ? 1 : -1;
                downUp = downUp * this.mc.speed * 0.8f * Time.deltaTime;

                // increase the height
                this.actHeight = Mathf.Clamp(this.actHeight + downUp,
                        flyingHeightLevel,
                        boostFlyingHeightLevel);

                float t = (this.actHeight - flyingHeightLevel) / (boostFlyingHeightLevel - flyingHeightLevel);

                // calculate the height the campivot has to be at (clamp it so it doesnt go to 0)
                float camTargetHeight = Mathf.Clamp(this.actHeight,
        flyingHeightLevel,
        boostFlyingHeightLevel);

                // set the campivot height
                Cam.Instance.CamTarget.localPosition = new Vector3(0f, camTargetHeight, 0f);

                yield return 0;
            }
        }

        // The halved side speed applies only once the ground is actually reached, not during the
        // descent.
        if (changingVerticalSpaceTo == eHeightLevel.ground)
        {
            groundSpeedMul = 0.5f;
        }
        else
        {
            groundSpeedMul = 1f;
        }

        //set is changing to false
        this.isChangingVerticlaSpace = false;
    }
    #endregion HeightLevel Management

    #region Invulnerability
    bool updatingInvulnerability;
    float invulnerabilityDuration;
    float invulnerabilityDelay;
    /// <summary>
    /// Both values are overwritten in place. If the coroutine is already in its duration phase, a
    /// new delay has no effect and only the new duration counts.
    /// </summary>
    public void SetInvulnerability(float duration, float delay)
    {
        invulnerabilityDuration = duration;
        invulnerabilityDelay = delay;
        if (!updatingInvulnerability)
        {
            StartCoroutine(updateInvulnerability());
        }
    }

    /// <summary>
    /// Setting the duration to zero ends the duration loop on its next check, which puts the boids
    /// back on the Raj layer.
    /// </summary>
    public void RemoveInvulnerability()
    {
        invulnerabilityDuration = 0;
    }

    public static int InvulnerabilityLayer;
    public static int RajLayer;
    /// <summary>
    /// Waits out the delay, moves all boids to the invulnerability layer, waits out the duration,
    /// then restores the Raj layer. The flag makes sure only one of these coroutines runs at a
    /// time.
    /// </summary>
    IEnumerator updateInvulnerability()
    {
        updatingInvulnerability = true;
        while (invulnerabilityDelay > 0)
        {
            invulnerabilityDelay -= Time.deltaTime;
            yield return 0;
        }
        SetLayerForBoids(InvulnerabilityLayer);
        while (invulnerabilityDuration > 0)
        {
            invulnerabilityDuration -= Time.deltaTime;
            yield return 0;
        }
        SetLayerForBoids(RajLayer);
        updatingInvulnerability = false;
    }
    #endregion
}
