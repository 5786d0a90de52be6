/*
 * Handles one pooled mine from planting to removal. UFO pops the mine from PrefabPool and calls
 * Plant, which drops the visual from the UFO's pivot to the mine's spot and starts the idle
 * animation. With the shield up, the first contact reports the hit to PickupManager and flings the
 * visual away. Without the shield, it plays the blast, kills the touching Bogyo and returns the
 * mine to the pool after two seconds. Update returns an untouched mine once Raj has passed it by
 * more than 400 units, and OnRecreated resets the state for reuse.
 */
using UnityEngine;
using System.Collections;

public class Mine : IResetable {
    public static bool ShieldOn = false;
    float shieldTimePenalty = 0.5f;

    public MineField field;
    public ParticleSystem ps;
    public Transform visual;
    public Animation mineIdle;
    bool boom;
    bool flyingAway = false;

    void OnTriggerEnter(Collider col) {
        // boom latches, so only the first contact counts until OnRecreated clears it.
        if (!boom) {
            boom = true;
            if (Shield.ShieldOn) {
                PickupManager.Instance.OnKillingTrapTriggered(col, gameObject, shieldTimePenalty);
                // Spent for this planting; OnRecreated restores it.
                shieldTimePenalty = 0;
                StartCoroutine(flyAway());
            } else {
                StartCoroutine(booming(col.GetComponent<Bogyo>()));
                AudioManager.Play(AudioManager.SFX.bomb);
            }
        }
    }

    public void Plant(Vector3 startPos) {
        StartCoroutine(planting(startPos));
    }

    IEnumerator booming(Bogyo b) {
        ps.Play();
        visual.gameObject.SetActive(false);
        b.killBogyo(Bogyo.KillType.boom);


        yield return new WaitForSeconds(2);
        PrefabPool.Push(UFO.Instance.minePrefab, gameObject);
    }

    IEnumerator flyAway() {
        flyingAway = true;
        mineIdle.Stop();
        // x and z lie in -1 to 1 and y in 0 to 1; a negative speed below flips the whole vector,
        // so downward flights happen too.
        var dir = new Vector3((float)((Gamelogic.random.NextDouble() - 0.5f) * 2), (float)(Gamelogic.random.NextDouble()), (float)((Gamelogic.random.NextDouble() - 0.5f) * 2));
        // Speed starts in -150 to 150 and is pushed away from zero by 100, giving a magnitude of
        // 100 to 250; for example, a draw of 0.1 gives -120, then -220.
        var spd = (float)(Gamelogic.random.NextDouble() - 0.5f) * 300;
        spd += Mathf.Sign(spd) * 100;
        dir *= spd;

        var t = 0f;
        while (t < 1) {
            t += Time.deltaTime;
            visual.transform.position += dir * Time.deltaTime;
            yield return 0;
        }

        PrefabPool.Push(UFO.Instance.minePrefab, gameObject);
    }

    IEnumerator planting(Vector3 startPos) {
        // The visual's placed position becomes the landing spot, and the fall starts from
        // startPos.
        var endPos = visual.position;
        visual.position = startPos;
        // The fall lasts 0.1 to 0.6 s.
        var fallTime = 0.1f + (float)Gamelogic.random.NextDouble()*0.5f;
        yield return 0;
        var t = 0f;
        while (t < fallTime) {
            t += Time.deltaTime;
            visual.position = Vector3.Lerp(startPos, endPos, t/fallTime);
            yield return 0;
        }

        var ch = visual.GetChild(0);
        ch.rotation = Quaternion.Euler((float)Gamelogic.random.NextDouble() * 360, (float)Gamelogic.random.NextDouble() * 360, (float)Gamelogic.random.NextDouble() * 360);
        mineIdle.Play();
        mineIdle.Rewind();
    }

    void Update() {
        if (!boom && !flyingAway) {
            // Recycles once Raj is more than 400 units ahead in z, but not while the mine is
            // exploding or flying away.
            if (Raj.Instance.transform.position.z > (transform.position.z + 400)) {
                PrefabPool.Push(UFO.Instance.minePrefab, gameObject);
            }
        }
    }

    public override void OnCreated() {
        
    }

    public override void OnRecreated() {
        visual.gameObject.SetActive(true);
        visual.transform.localPosition = Vector3.zero;
        mineIdle.Stop();
        boom = false;
        flyingAway = false;
        // Restores the one-time penalty that a shielded hit used up.
        shieldTimePenalty = 0.5f;
    }

    public override void OnRecycled() {

    }
}
