/*
 * A beam that locks onto a Bogyo through SetTarget and draws a line from pivot to the target.
 * After duration seconds it kills the target, unless StopKilling cleared the kill first. The
 * component is enabled only while a target is held. Each LateUpdate keeps tracking only while the
 * target is below y = -10; otherwise it calls StopKilling. Smoke attached to the target appears
 * after half a second.
 */
using UnityEngine;

public class Laser : MonoBehaviour
{
    public float duration = 2f;
    public float delay = -1f;

    public LineRenderer lr;
    public Transform pivot;

    private bool kill = true;
    private Bogyo target;
    private float freedom;
    private float t;


    public GameObject smokePrefab;
    private GameObject smoke;

    void Start()
    {
        enabled = false;
    }

    public void SetTarget(Bogyo b)
    {
        target = b;
        if (target != null)
        {
            lr.gameObject.SetActive(true);
            lr.SetPosition(0, pivot.position);
            lr.SetPosition(1, target.transform.position);
            freedom = 0f;
            t = 0;
            enabled = true;
            target.inLaser = true;
            kill = true;
            AudioManager.Play(AudioManager.SFX.laser);
        }
    }

    public Bogyo GetTarget()
    {
        return target;
    }

    public void StopKilling()
    {
        // Pushes t to duration so the next LateUpdate takes the end branch; with kill false, that
        // branch only hides the line and disables the component.
        t = duration;
        kill = false;

        if (target != null)
        {
            target.freedom = 1;
            target.inLaser = false;
        }

        if (smoke != null)
        {
            smoke.GetComponent<LaserSmoke>().Stop(2f);
            smoke = null;
        }
    }

    void LateUpdate()
    {
        t += Time.deltaTime;
        if (t < duration)
        {
            if (target != null)
            {
                if (target.transform.position.y < -10f)
                {
                    transform.LookAt(target.visual);
                    lr.SetPosition(0, pivot.position);
                    lr.SetPosition(1, target.visual.position);

                        // With the shield on, the timer restarts every frame, so the kill never
                        // completes while the shield lasts.
                        if (Shield.ShieldOn)
                        {
                            PickupManager.Instance.OnKillingTrapTriggered(null,null,Time.deltaTime * 2f);
                            t = 0;
                        }
                        else if(!target.isLeader)
                        {
                            // Non-leaders are given freedom 1.5 while held; StopKilling sets it
                            // back to 1.
                            target.freedom = 1.5f;
                        }
               

                    if (t > 0.5f && smoke == null)
                    {

                        smoke = Instantiate(smokePrefab) as GameObject;

                        smoke.transform.parent = target.transform;
                        smoke.transform.localPosition = Vector3.zero;
                    }
                    return;

                }
            }
            StopKilling();
        }
        else
        {
            if (kill && target != null)
            {
                // The kill type depends on whether the target is on the ground.
                if (target.onGround)
                {
                    target.killBogyo(Bogyo.KillType.blocked, null);
                }
                else
                {
                    target.killBogyo(Bogyo.KillType.fallDown, null);
                }
            }
            lr.gameObject.SetActive(false);
            delay = -1f;
            enabled = false;
        }

    }
}
