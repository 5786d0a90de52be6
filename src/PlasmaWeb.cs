/*
 * Runs a net trap that idles on a looping animation, snaps open as Raj approaches and encases up
 * to three Bogyo in plasma cubes. Awake records every armature transform and its current rotation
 * as the opened pose, and Start picks a random trigger distance and idle phase. Update acts when
 * Raj is within activeDist and not in boostFly. It stops the idle clip, stores the current pose
 * and blends toward the opened pose until 0.2 s have passed. It then sets the opened pose and
 * plays the tension clip. A shielded contact charges one time penalty and disarms the web.
 * OnRecreated clears this state and reruns Start for reuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlasmaWeb : IResetable {
    public GameObject plasmaCubePrefab;
    public Animation animated;
    public Transform armature;
    List<Transform> rotatingObjects;
    List<Quaternion> openedRotations;
    Quaternion[] idleRotations;

    bool animationStopped = false;
    float openingTime = 0;
    bool opened = false;
    int killCounter;

    void Awake() {        
        rotatingObjects = new List<Transform>(16);
        openedRotations = new List<Quaternion>(16);        

        // The two lists are paired by index, and idleRotations later follows the same order.
        armature.ForEachRootAndChild((trans) => {
            rotatingObjects.Add(trans);
            openedRotations.Add(trans.localRotation);
        });
    }

    float activeDist = 100;
    void Start() {        
        //sets the various distances
        var r = (float)Gamelogic.random.NextDouble();
        // The trigger distance falls between 20 and 120 units.
        activeDist = 20 + r * 100;

        //jump to a random point in the animation time
        var s = animated["PokIdle"];
        // A random start time in the idle clip gives each web a different phase.
        s.time = (float)Gamelogic.random.NextDouble() * s.length;
        animated.Play("PokIdle");
    }

    void Update() {
        if(Raj.Instance.currentHeightLevel == Raj.eHeightLevel.boostFly) return;//skip if player flying...

        // Only z is compared, so the web also triggers once it is behind Raj.
        if ((transform.position.z - Raj.Instance.transform.position.z) < activeDist && !opened) {
            openingTime += Time.deltaTime;

            if (!animationStopped) {//open
                animated.Stop();
                animationStopped = true;

                // The array is allocated once and reused across later openings.
                if (idleRotations == null) idleRotations = new Quaternion[rotatingObjects.Count];

                for (var i = 0; i < rotatingObjects.Count; ++i) {
                    idleRotations[i] = rotatingObjects[i].localRotation;
                }
            }

            if (openingTime >= 0.2f) {
                AudioManager.Play(AudioManager.SFX.net);

                opened = true;
                for (var i = 0; i < rotatingObjects.Count; ++i) {
                    rotatingObjects[i].localRotation = openedRotations[i];
                }
                animated.Play("PokFeszit");
            } else {
                for (var i = 0; i < rotatingObjects.Count; ++i) {
                    // The lerp factor is openingTime itself, so the blend gets at most about 20
                    // percent of the way before the snap at 0.2 s.
                    rotatingObjects[i].localRotation = Quaternion.Lerp(idleRotations[i], openedRotations[i], openingTime);
                }
            }
        }
    }

    bool shielded = false;
    
    float shieldTimePenalty = 2;

    void OnTriggerEnter(Collider col) {
        // After one shielded contact, the web ignores all contacts until OnRecreated.
        if (shielded) return;

        if (Shield.ShieldOn) {
            shielded = true;
            PickupManager.Instance.OnKillingTrapTriggered(col, gameObject, shieldTimePenalty);
            shieldTimePenalty = 0;//only one penalty!
        } else {

            var b = col.GetComponent<Bogyo>();

            // Encases a body only when Raj is not boosting and the body is not already killed; the
            // counter caps this at three.
            if (Raj.Instance.currentHeightLevel != Raj.eHeightLevel.boostFly && !b.Killed && killCounter < 3)  {
                killCounter++;
                
                GameObject g = (GameObject)GameObject.Instantiate(plasmaCubePrefab);
                b.killBogyo(Bogyo.KillType.cube, g.transform);

                AudioManager.Play(AudioManager.SFX.cube_in);                
            }
        }
    }

    void OnTriggerStay(Collider col) {
        // Rerunning the entry logic each stay frame catches bodies that entered while Raj was in
        // boostFly.
        OnTriggerEnter(col);
    }

    public override void OnCreated() {
        
    }

    public override void OnRecreated() {
        shielded = false;
        animationStopped = false;
        openingTime = 0;
        opened = false;
        killCounter = 0;

        // Resets the pose to frame zero of the idle clip before Start picks a new phase.
        animated.gameObject.SampleAnimation(animated["PokIdle"].clip, 0);

        Start();
    }

    public override void OnRecycled() {
        
    }
}
