/*
 * Flies a single UFO that plants mines at positions queued by MineField. Plant appends bomb
 * transforms and, if the UFO is inactive, places it at the field's start and activates it. Each
 * Update steers toward the first queued spot at a speed matched to when Raj will arrive. Once Raj
 * is within plantDistance of that spot, it pops a Mine from PrefabPool, plants it from minePivot,
 * shows the ray for 0.2 s and dequeues the spot. With nothing queued it accelerates forward and
 * deactivates once more than 200 units ahead of Raj; with minefields disabled, it deactivates
 * instead once it is 200 units behind Raj.
 */
using UnityEngine;
using System.Collections.Generic;

public class UFO : MonoBehaviour {
    float speed;
    public float maxSpeed = 20;
    public ParticleSystem szirena;
    public Transform minePivot;
    public GameObject ray;

    public GameObject minePrefab;

    static UFO instance;
    public static UFO Instance {
        get {
            // Falls back to a scene search when no instance has registered, and can still return
            // null.
            if (!instance) {
                Object[] objects = FindSceneObjectsOfType(typeof(UFO));
                if (objects.Length > 0)
                    instance = objects[0] as UFO;
            }
            return instance;
        }

        private set {
            instance = value;
        }
    }

    List<Transform> mines;

    void Awake() {        
        UFO.Instance = this;
        mines = new List<Transform>();
    }

    void Start() {
        // Starts hidden until Plant activates it.
        gameObject.SetActive(false);
        ray.SetActive(false);
    }

    public void Plant(Transform startPos, List<Transform> bombs) {
        mines.AddRange(bombs);
        if (!gameObject.activeInHierarchy) {
            transform.position = startPos.position;
            gameObject.SetActive(true);
        }
    }

    float plantingTime;

    float turnOffRay;
    void Update() {

        // Disabling minefields drops all pending positions.
        if (!MineField.MineFieldsEnabled && mines.Count != 0) {
            mines.Clear();
        }

        if (turnOffRay > 0) {
            turnOffRay -= Time.deltaTime;
            if (turnOffRay <= 0) ray.SetActive(false);
        }

        if (mines.Count != 0) {
            var dirVec = mines[0].position - transform.position;
            // z is how far Raj still is from coming within plantDistance of the next spot; for
            // example, with the spot at 1000 and Raj at 850, z is 50.
            var z = mines[0].position.z - MineField.plantDistance - Raj.Instance.transform.position.z;
            // Once at the spot the UFO waits with speed 0 while z is positive; it plants as soon
            // as z reaches 0, even if it has not arrived.
            if (dirVec.magnitude < 1f || z < 0) {
                if (z <= 0) {
                    szirena.Play();

                    ray.SetActive(true);
                    turnOffRay = 0.2f;

                    var g = PrefabPool.Pop(minePrefab);
                    var m = g.GetComponent<Mine>();
                    m.transform.position = mines[0].position;
                    m.Plant(minePivot.position);
                    mines.RemoveAt(0);
                    AudioManager.Play(AudioManager.SFX.mine);
                } else {
                    speed = 0; 
                }                
            } else {

                var rs = Raj.Instance.mc.speed;

                var tp = 0f;
                if (z > 0) {
                    // tp is the seconds until Raj arrives at his current speed; the UFO aims to
                    // cover dirVec in that time, capped at maxSpeed. For example, z 50 and speed
                    // 25 give tp 2, and a 30-unit gap gives 15 per second.
                    tp = (z) / rs;
                }

                var vvv = maxSpeed;
                if (tp != 0) {
                    var mvv = dirVec.magnitude / tp;
                    if (mvv > maxSpeed) mvv = maxSpeed;
                    vvv = mvv;
                }

                speed = Mathf.Lerp(speed, vvv, 4 * Time.deltaTime);
                var d = speed * Time.deltaTime;
                // Snaps onto the spot instead of overshooting it.
                if (d > dirVec.magnitude) {
                    transform.position = mines[0].position;
                } else {
                    transform.position += dirVec.normalized * d;
                } 
            }
        } else if(MineField.MineFieldsEnabled) {
            speed = Mathf.Lerp(speed, maxSpeed, Time.deltaTime);

            if (speed > maxSpeed) speed = maxSpeed;
            transform.position += Vector3.forward * speed * Time.deltaTime;
            if (transform.position.z - Raj.Instance.transform.position.z > 200) {
                gameObject.SetActive(false);
                speed = 0;
            }
        } else {
            // With minefields off and nothing queued, the UFO stays put until Raj is 200 units
            // past it.
            if (transform.position.z - Raj.Instance.transform.position.z < -200) {
                gameObject.SetActive(false);
                speed = 0;                
            }
        }
        
        
    }
}
