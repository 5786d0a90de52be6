/*
 * Runs one power-up: it sits on the track until it is touched or left behind, then applies its
 * effect for a timed duration. Subclasses supply the effect through OnCollected, UpdateEffect and
 * OnDurationEnd, which the two timer coroutines call at the start, every unpaused frame and at the
 * end. collected also animates the visual toward a camera target and back, and then throws it off
 * in a random spin. UseWithoutPickup runs the same timer as a character ability, using the
 * duration computed by processModifiers. PickupManager is told when the pickup is missed or
 * finished, so that it can place the pickup again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pickup : Teleporter
{
    public enum ePickupType { none, magnet, shieldDeadlyFlower, shieldUFOMine, speedBoost, shield, shoot };

    public float DefaultDuration = 20f;
    private float modDur = -1f;

    /// <summary>
    /// The first positive value wins: SpecDuration, then modDur while running as an ability,
    /// otherwise DefaultDuration.
    /// </summary>
    public float Duration
    {
        get
        {
            if (SpecDuration > 0)
            {
                return SpecDuration;
            }
            if (abilityUse)
            {
                return modDur;
            }
            else
            {
                return DefaultDuration;
            }
        }
    }
    public float SpecDuration { get; set; }

    /// <summary>
    /// Remaining effect time; it counts down to 0 while the effect runs.
    /// </summary>
    public float ActDuration { get; protected set; }

    public bool CanCollect = true;

    public int DefaultCoinNumberForAbility = 100;

    /// <summary>
    /// Set only by processModifiers; it holds 0 until that method runs.
    /// </summary>
    public int CoinNumberForAbility { get; private set; }

    public bool InUse { get; private set; }

    public bool OnTrack { get; set; }

    public ePickupType PickupType;
    bool picked;

    Animation visualAnimation;
    private bool abilityUse = false;

    new void Awake()
    {
        base.Awake();

        SpecDuration = 0;

        visualAnimation = GetComponentInChildren<Animation>();
        ActDuration = 0;
        OnTrack = false;
    }

    /// <summary>
    /// Sums booster bonuses from every hero whose pickupAbility matches this type: each booster
    /// adds its Value minus 1. Example: two matching heroes with duration boosters of 1.5 give 1 +
    /// 0.5 + 0.5 = 2, an active powerupDurationBoost of 1.25 makes that 2.5, and modDur becomes 20
    /// * 2.5 = 50.
    /// </summary>
    public void processModifiers()
    {
        float durationMod = 1f;
        float spawnMod = 1f;

        // bugs

        foreach (Bogyo boid in Raj.Instance.boids)
        {
            if (!boid.character.isHero)
                continue;

            if (boid.character.pickupAbility != PickupType)
                continue;

            Booster.eBoosterType booster;

            Booster.eBoosterType coinBooster;
            // Types without a case, such as the two flower and mine shields, get no booster bonus.
            switch (PickupType)
            {
                case ePickupType.magnet:
                    booster = Booster.eBoosterType.powerupMagnet;
                    coinBooster = Booster.eBoosterType.powerupFillrateMagnet;
                    break;
                case ePickupType.speedBoost:
                    booster = Booster.eBoosterType.powerupRocket;
                    coinBooster = Booster.eBoosterType.powerupFillrateRocket;
                    break;
                case ePickupType.shield:
                    booster = Booster.eBoosterType.powerupShield;
                    coinBooster = Booster.eBoosterType.powerupFillrateShield;
                    break;
                case ePickupType.shoot:
                    booster = Booster.eBoosterType.powerupShoot;
                    coinBooster = Booster.eBoosterType.powerupFillrateShoot;
                    break;

                default:
                    booster = Booster.eBoosterType.none;
                    coinBooster = Booster.eBoosterType.none;
                    break;
            }

            if (booster != Booster.eBoosterType.none)
            {
                Booster bugBooster = boid.character.boosters.GetBooster(booster);
                if (bugBooster != null)
                {
                    durationMod += (bugBooster.Value - 1f);
                }
            }

            if (coinBooster != Booster.eBoosterType.none)
            {
                Booster bugBooster = boid.character.boosters.GetBooster(coinBooster);
                if (bugBooster != null)
                {
                    spawnMod += (bugBooster.Value - 1f);
                }
            }


        }

        // powerups

        if (BoosterManager.Instance.IsBoosterActive(Booster.eBoosterType.powerupDurationBoost))
        {
            Booster powerupBooster = BoosterManager.Instance.GetBooster(Booster.eBoosterType.powerupDurationBoost);
            durationMod *= powerupBooster.Value;
        }

        modDur = DefaultDuration * durationMod;

        // The cast truncates: 100 * 1.25 gives 125, and 100 * 1.255 also gives 125.
        CoinNumberForAbility = (int)(DefaultCoinNumberForAbility * spawnMod);

    }

    public void PlaceToTrack(Vector3 pos)
    {

        transform.position = pos;
        gameObject.SetActive(true);
        // Clearing picked lets OnTriggerEnter collect this object again after it is reused.
        picked = false;
        visualAnimation.Play();

        OnTrack = true;
    }

    public Coroutine UseWithoutPickup()
    {

        // Unity cannot start a coroutine on an inactive object, so an inactive pickup is switched
        // on first.
        if (!gameObject.activeSelf)
        {
            transform.position = new Vector3(0, 0, 500);
            gameObject.SetActive(true);
        }

        // The Coroutine is returned so callers can wait on it.
        return StartCoroutine(usingWithoutPickup());
    }

    // Update is called once per frame
    void Update()
    {
        if (!picked && !InUse)
        {
            // Reported as missed once Raj.Instance is more than 300 units past it in z.
            if (Raj.Instance.transform.position.z > transform.position.z + 300)
            {
                OnTrack = false;
                PickupManager.Instance.PickupMissed(this);
            }
        }
    }

    void OnTriggerEnter(Collider c)
    {
        // The picked flag ensures only the first trigger contact after placement starts collected.
        if (!picked)
        {
            picked = true;
            StartCoroutine(collected());
        }

    }

    public virtual void OnCollected()
    {
    }

    public virtual void UpdateEffect()
    {
    }

    public virtual void OnDurationEnd()
    {
        // The base version clears SpecDuration so the next activation falls back to the computed
        // duration.
        SpecDuration = 0;
    }

    IEnumerator usingWithoutPickup()
    {
        InUse = true;
        abilityUse = true;


        // While abilityUse is set, Duration returns modDur, which starts at -1, so
        // processModifiers must run first; a non-positive value ends the loop below at once.
        ActDuration = Duration;

        Raj.Instance.setActiveSkillParticle(PickupType, true);

        OnCollected();

        while (ActDuration > 0)
        {
            // The timer pauses while Raj.Instance.Stopped is true, so stopped time does not use up
            // the effect.
            while (Raj.Instance.Stopped)
                yield return 0;

            ActDuration -= Time.deltaTime;

            if (ActDuration < 0)
                ActDuration = 0f;

            UpdateEffect();
            yield return 0;
        }

        Raj.Instance.setActiveSkillParticle(PickupType, false);

        OnDurationEnd();

        InUse = false;
        abilityUse = false;

        // An object that is also placed on the track stays active; otherwise it is hidden again.
        if (!OnTrack)
        {
            gameObject.SetActive(false);
        }

    }

    IEnumerator collected()
    {

        bool used = false;

        float t = 0;

        visualAnimation.Stop();
        Transform p = visualAnimation.transform.parent;
        Vector3 locPos = visualAnimation.transform.localPosition;
        Quaternion locRot = visualAnimation.transform.localRotation;

        // If PickupManager refuses the type, the effect is skipped and only the fly-off below
        // runs, with used false.
        if (PickupManager.Instance.CanUse(PickupType))
        {
            UserStats.AllTimePowerUps++;
            // The ratio reaches 1 when AllTimePowerUps reaches AchievementValue_Overdose.
            if ((double)UserStats.AllTimePowerUps / Achievements.AchievementValue_Overdose >= 1)
            {
                Achievements.Instance.ManageAchievementReporting(Achievements.AchievementID_Overdose, 100);
            }
            OnTrack = false;
            InUse = true;
            used = true;

            ActDuration = Duration;

            IngameMenu.Instance.pickupGUI.PickupCollected(PickupType);
            Raj.Instance.setActiveSkillParticle(PickupType, true);

            OnCollected();

            // fady focus cam - juicy items are special :-)
            Cam.Instance.pickuptarget.gameObject.SetActive(true);
            Cam.Instance.pickuptarget.target = visualAnimation.transform;
            Cam.Instance.pickuptarget.transform.LookAt(visualAnimation.transform);

            // The visual is reparented under the camera target, so startpos is its offset from
            // that target, and the lerp pulls it into the target's origin.
            visualAnimation.transform.parent = Cam.Instance.pickuptarget.transform;
            Vector3 startpos = visualAnimation.transform.localPosition;

            while (t < 1)
            {
                // Lasts about 0.5 s; the scale shrinks with 1 - t but never drops below 0.1.
                t += Time.deltaTime * 2;
                visualAnimation.transform.localPosition = Vector3.Lerp(startpos, Vector3.zero, t);

                float scale = Mathf.Max(1 - t, 0.1f);

                visualAnimation.transform.localScale = new Vector3(scale, scale, scale);

                yield return 0;
            }

            Cam.Instance.pickuptarget.gameObject.SetActive(false);
            // The visual stays hidden while the effect time counts down.
            visualAnimation.gameObject.SetActive(false);

            while (ActDuration > 0)
            {
                while (Raj.Instance.Stopped)
                    yield return 0;

                ActDuration -= Time.deltaTime;

                if (ActDuration < 0)
                    ActDuration = 0f;

                UpdateEffect();
                yield return 0;
            }

            Cam.Instance.pickuptarget.gameObject.SetActive(true);
            visualAnimation.gameObject.SetActive(true);
            t = 0;
            LightEffect.Instance.DarkFlashing();

            while (t < 1)
            {
                // The reverse of the pull-in: it moves back to startpos and grows from 0 to full
                // scale over about 0.5 s.
                t += Time.deltaTime * 2;
                visualAnimation.transform.localPosition = Vector3.Lerp(Vector3.zero, startpos, t);
                visualAnimation.transform.localScale = new Vector3(t, t, t);

                yield return 0;
            }

            Cam.Instance.pickuptarget.gameObject.SetActive(false);

            visualAnimation.transform.localScale = new Vector3(1, 1, 1);


            IngameMenu.Instance.pickupGUI.PickupRemoved(PickupType);
            Raj.Instance.setActiveSkillParticle(PickupType, false);

            OnDurationEnd();

            InUse = false;
        }

        // The fly-off runs for 3 s whether or not the pickup was used; the visual is first
        // detached so it moves in world space.
        t = 3;

        float t2 = 0;

        visualAnimation.transform.parent = null;

        // The direction is forward with a sideways x part between -0.35 and 0.35.
        Vector3 dir = Vector3.forward + (float)(Gamelogic.random.NextDouble() - 0.5) * 0.7f * Vector3.right;

        float randomRot = (float)(Gamelogic.random.NextDouble() - 0.5) * 300f;
        // randomRot starts between -150 and 150 and is pushed away from zero by 250, so its size
        // is between 250 and 400 degrees per second, with a random sign.
        randomRot += Mathf.Sign(randomRot) * 250f;

        float spd = 100 + (float)Gamelogic.random.NextDouble() * 100f;

        while (t > 0)
        {

            t2 += Time.deltaTime;

            t -= Time.deltaTime;

            if (t < 0)
                t = 0;

            // The visual flips about the x axis at 360°/s for the first quarter second, then spins
            // about the y axis at randomRot.
            if (t2 < 0.25f)
            {
                visualAnimation.transform.RotateAround(visualAnimation.transform.position, Vector3.right, Time.deltaTime * 360);
            }
            else
            {
                visualAnimation.transform.RotateAround(visualAnimation.transform.position, Vector3.up, Time.deltaTime * randomRot);
            }

            visualAnimation.transform.position += dir * 160 * Time.deltaTime;

            // The visual sinks at 60 units per second until it reaches y = -20, and is clamped
            // there.
            if (visualAnimation.transform.position.y > -20f)
            {
                visualAnimation.transform.position -= Vector3.up * 60 * Time.deltaTime;
                if (visualAnimation.transform.position.y < -20f)
                {
                    Vector3 pos = visualAnimation.transform.position;
                    pos.y = -20f;
                    visualAnimation.transform.position = pos;
                }
            }

            yield return 0;
        }


        // The saved parent and local transform are restored so the visual is back in place when
        // PickupManager reuses this pickup.
        visualAnimation.transform.parent = p;
        visualAnimation.transform.localRotation = locRot;
        visualAnimation.transform.localPosition = locPos;

        OnTrack = false;
        PickupManager.Instance.PickupCollected(this, used);
    }

}
