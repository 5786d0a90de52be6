/*
 * Turns a trigger into a one-shot missile strike on the flock in Raj.Instance.boids. The first
 * entry disables the collider and starts targeting on a randomly chosen boid. The visual turns
 * toward the target for a second, and the missile appears, flies to the target for a second and
 * rides on it for another. It then explodes and kills every boid within blastDistance, and the
 * object is destroyed two seconds later. chasing0 and blasting form a separate path in which the
 * object itself accelerates toward a target and blasts on arrival, or when the target is gone.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Collider))]
public class HomingEnemy : MonoBehaviour {
    public Transform visual;
    private float activationDistance = 1f;
    public Transform missile;
    private float blastDistance = 15f;

    private float rv;
    private float rotacc = 20f;

    void Awake() {
    }

    void OnTriggerEnter(Collider col) {
        // Disabling the collider first stops later overlaps from starting a second coroutine.
        collider.enabled = false;
        // The int overload of Random.Range excludes the upper bound, so the index stays inside the
        // list; an empty list makes the indexer throw.
        this.StartCoroutine(this.targeting(Raj.Instance.boids[Random.Range(0, Raj.Instance.boids.Count)].transform));
    }

    IEnumerator targeting(Transform target) {
        var t = 0.0f;
        while (t < 1f && target != null) {
            t += Time.deltaTime;            
            this.visual.LookAt(target);
            // Only the yaw is kept, so the visual turns flat while its height eases separately
            // toward the target's.
            this.visual.rotation = Quaternion.Euler(0, visual.rotation.eulerAngles.y, 0);
            // Each frame closes a 4 * deltaTime fraction of the height gap, about 7 percent per
            // frame at 60 fps.
            var y = Mathf.Lerp(visual.position.y, target.position.y, Time.deltaTime * 4);
            visual.position = new Vector3(visual.position.x, y, visual.position.z);            

            if(t > 0.5f && !missile.gameObject.activeInHierarchy) {
                missile.gameObject.SetActive(true);
                missile.particleSystem.Play(false);
            }

            yield return 0;
        }


        if (target != null) {
            if (!missile.gameObject.activeInHierarchy) {
                missile.gameObject.SetActive(true);
                missile.particleSystem.Play(false);
            }

            var chasetime = 1f;
            t = 0;
            while (t < chasetime && target != null) {
                t += Time.deltaTime;
                // Interpolates from the enemy's own position to the target's current one, so a
                // moving target is still reached when t reaches chasetime.
                missile.position = Vector3.Lerp(transform.position, target.position, t / chasetime);                
                yield return 0;
            }

            var followTime = 1f;
            t = 0;
            while (t < followTime && target != null) {
                t += Time.deltaTime;
                missile.position = target.position;
                yield return 0;
            }

            if (target != null) {
                missile.particleSystem.Stop();
                missile.GetChild(0).particleSystem.Play();

                // The blast is centred on the missile, which sits on the target, and kills every
                // boid within 15 units.
                for (var i = 0; i < Raj.Instance.boids.Count; ++i) {
                    var dist = (Raj.Instance.boids[i].transform.position - missile.position).magnitude;
                    if (dist < blastDistance) {
                        Raj.Instance.boids[i].killBogyo(Bogyo.KillType.fallDown);
                    }
                }
            }

            while (t < followTime && target != null) {
                t += Time.deltaTime;
                missile.position = target.position;
                yield return 0;
            }
        }

        // A two-second wait before destruction, whether or not the target survived.
        t = 2f;
        while (t > 0) {            
            t -= Time.deltaTime;
            yield return 0;
        }

        GameObject.Destroy(gameObject);
    }

    IEnumerator chasing0(Transform t) {
        var acc = 80f;
        var v = 0f;

        while (true) {            
            // rv grows by rotacc each second, so the spin keeps speeding up.
            rv += rotacc * Time.deltaTime;
            visual.RotateAroundLocal(Vector3.up, rv*Time.deltaTime);
            if (t != null) {                
                var dir = t.position - transform.position;                
                if (dir.magnitude < activationDistance) {
                    blast();
                    yield break;
                }

                v += acc * Time.deltaTime;
                var d = v * Time.deltaTime;
                // If this frame's step would overshoot, the object snaps onto the target and
                // blasts.
                if (d > dir.magnitude) {
                    transform.position = t.position;
                    blast();
                    yield break;
                }

                transform.position += dir.normalized * d;
                // It also blasts when the gap left after the step is under activationDistance.
                if (dir.magnitude - d < activationDistance) {
                    blast();
                    yield break;
                }
            } else {
                blast();
                yield break;
            }

            yield return 0;
        }
    }

    void blast() {
        StartCoroutine(blasting());
    }

    IEnumerator blasting() {
        // Kills around the object's own position at once, then spins for two seconds before
        // destroying itself.
        for (var i = 0; i < Raj.Instance.boids.Count; ++i) {
            var dist = (Raj.Instance.boids[i].transform.position - transform.position).magnitude;
            if (dist < blastDistance) {
                Raj.Instance.boids[i].killBogyo(Bogyo.KillType.fallDown);
            }
        }

        var t = 2f;
        while (t > 0) {
            t -= Time.deltaTime;
            rv += rotacc * Time.deltaTime;
            visual.RotateAroundLocal(Vector3.up, rv * Time.deltaTime);
            yield return 0;
        }

        GameObject.Destroy(gameObject);
    }
}
