/*
 * Drives a flame jet as an integer state machine and kills any Bogyo whose pivot-local z is less
 * than the current flame length. Update waits out a latency and starts the particles. It then
 * grows width to the box collider depth over growingTime, holds, and shrinks both width and
 * particle lifetime over stoppingTime. Finally it stops the particles and reloads the latency from
 * nofireTime. The trigger handlers only read width, so the kill reach follows the same timing as
 * the visuals. The component starts disabled and is switched on and off by OnVisible and
 * OnInvisible.
 */
using UnityEngine;


public class Flamer : MonoBehaviour, IScriptEnablerManaged {
    public float growingTime = 1f;
    public float holdingTime = 1f;
    public float stoppingTime = 1f;
    public float nofireTime = 1f;

    int state = 0;
    float latency = 0;
    public ParticleSystem ps;
    public Transform effectPivot;
    
    float width = 0f;
    float maxWidth;
    float ps_liftime;

    float t;

    void Awake() {
        // Random first delay of 0 to 1.5 s, so flamers do not fire in step.
        latency = (float)Gamelogic.random.NextDouble() * 1.5f;
        maxWidth = ((BoxCollider)this.collider).size.z;
        // Keeps the starting lifetime so phase 1 can restore it and the shrink phase can scale
        // from it.
        ps_liftime = ps.startLifetime;

        this.enabled = false;
    }

    void Update() {
        switch (state) {
            case 0:
                t += Time.deltaTime;
                latency -= Time.deltaTime;
                // t rises while latency falls, so the wait ends at about half the latency; for
                // example, a latency of 1 ends when both reach 0.5.
                if (t >= latency) {
                    state = 1;
                }
                break;
            case 1:
                ps.startLifetime = ps_liftime;
                ps.Play();                 
                t = 0;                
                state = 2;
                width = 0;
                break;
            case 2:
                t += Time.deltaTime;
                width = (t / growingTime) * maxWidth;
                if (t >= growingTime) {
                    width = maxWidth;
                    state = 3;
                    t = 0;
                }
                break;
            case 3:
                t += Time.deltaTime;
                if (t >= holdingTime) {
                    state = 4;
                    t = 0;
                }
                break;
            case 4:
                t += Time.deltaTime;
                // Width and lifetime fall linearly; with stoppingTime 1, at t 0.5 the width is
                // half the depth and the lifetime is 0.4 of the original.
                width = (1f - (t / stoppingTime)) * maxWidth;                                                
                ps.startLifetime = (1f-(t / stoppingTime)) * ps_liftime * 0.8f;
                if (t >= stoppingTime) {
                    width = 0;
                    state = 5;
                }
                
                break;
            case 5:
                ps.Stop();
                latency = nofireTime;                
                t = 0;   
                state = 0;
                width = 0;
                break;
        }        
    }

    void OnTriggerEnter(Collider col) {
        var localPos = effectPivot.InverseTransformPoint(col.transform.position);
        // Bodies beyond width along the pivot's z survive; even at width 0, points behind the
        // pivot (negative z) are still hit.
        if (localPos.z < width) {
            Bogyo b = col.GetComponent<Bogyo>();
            b.killBogyo(Bogyo.KillType.fallDown);
        }
    }

    void OnTriggerStay(Collider col) {
        OnTriggerEnter(col);
    }

	public void OnVisible () {
	    enabled = true;
	}
	
	public void OnInvisible () {
	    enabled = false;
	}
}
