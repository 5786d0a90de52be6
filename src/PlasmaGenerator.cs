/*
 * Splits a trap's trigger by height at magnetLevel. Bodies below that level are held back by
 * FixedFire.BlockBogyo, and bodies above it are captured. A captured Bogyo is killed with
 * KillType.none and pulled to a random spot within 6 units of killPivot in x and z. It is parented
 * there and destroyed three seconds later. kills caps captures at three and blocks repeats, and
 * while the shield is on nothing above the level is captured. OnTriggerExit clears the blocking,
 * and OnRecycled destroys captured bodies still alive before reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlasmaGenerator : Trap {
    public Transform killPivot;
    public ParticleSystem ps;
    public Transform plate;
    List<Bogyo> kills;
    public Transform magnetLevel;

    void OnTriggerEnter(Collider col) {
        var b = col.gameObject.GetComponent<Bogyo>();            
        if (col.transform.position.y < magnetLevel.position.y) {
            FixedFire.BlockBogyo(collider as CapsuleCollider, b, 0.8f, 0, 1, false);
            b.OnPhysicalTrapCollision(col); 
        } else {

            if(Shield.ShieldOn)return;

            if (kills == null) {
                kills = new List<Bogyo>();
            }

            // At most three distinct bodies are taken per use; kills is emptied only in
            // OnRecycled.
            if (kills.Count < 3 && !kills.Contains(b)) {
                kills.Add(b);
                StartCoroutine(killBogyo(b));
                AudioManager.Play(AudioManager.SFX.flower);
            }            
        }
    }

    /// <summary>
    /// Only the blocking repeats while a body stays; capture happens on entry alone.
    /// </summary>
    void OnTriggerStay(Collider col) {
        if (col.transform.position.y < magnetLevel.position.y) {
            FixedFire.BlockBogyo(collider as CapsuleCollider, col.transform.GetComponent<Bogyo>(), 0.8f, 0, 1, false);
        }
    }

    void OnTriggerExit(Collider col) {
        var b = col.gameObject.GetComponent<Bogyo>();
        b.blockedDir = Vector3.zero;
        b.freedom = 1f;        
    }    

    IEnumerator killBogyo(Bogyo b) {
        if (b != null) {
            b.killBogyo(Bogyo.KillType.none);

            var t = 0f;
            var rlocal = new Vector3(12, 0, 12);
            // NextDouble minus 0.5 spans -0.5 to 0.5, so offsets range up to 6 either way; for
            // example, a draw of 0.75 gives +3.
            rlocal.x *= (float)Gamelogic.random.NextDouble() - 0.5f;
            rlocal.z *= (float)Gamelogic.random.NextDouble() - 0.5f;
            var p = killPivot.position + rlocal;
            Vector3 fromPos = b.transform.position;
            while (t < 1 && b != null) {
                // The factor of 6 makes the pull last about a sixth of a second.
                t += Time.deltaTime * 6;
                b.transform.position = Vector3.Lerp(fromPos, p, t);
                yield return 0;
            }

            if (b != null) {
                // Parenting makes the captured body follow killPivot until it is destroyed.
                b.transform.parent = killPivot;
            }
            t = 0f;
            while (t < 3 && b != null) {
                t += Time.deltaTime;
                yield return 0;
            }

            if (b != null) {
                GameObject.Destroy(b.gameObject);
            }
        }        
    }

    public override void OnRecreated() {
        this.collider.enabled = true;
        ps.Play();
    }

    public override void OnRecycled() {
        if(kills != null && kills.Count > 0){
            foreach(var b in kills){
                if(b) GameObject.Destroy(b.gameObject);
            }
            kills.Clear();
        }
    }

    void Update() {
        if (plate != null) {
            // Spins the plate 40 degrees per second about its local x axis.
            plate.Rotate(Vector3.right, 40f*Time.deltaTime, Space.Self);
        }
    }
}
