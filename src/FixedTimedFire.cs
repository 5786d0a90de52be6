/*
 * Cycles a fire trap through timed states and kills any Bogyo inside its box trigger while the
 * flame is out, with the lethal depth following the flame as it grows and shrinks. Update counts
 * StateTime down. At zero it advances through GetNextState and ChangeTo, which reload the timer
 * and pass the new state to Effect; otherwise Update recomputes currWidth from the BoxCollider
 * depth. colliding reads currWidth to decide whether a body is far enough along the pivot's z axis
 * to be spared. OnVisible restarts the current state's timer before enabling updates, and
 * OnInvisible pauses them.
 */
using UnityEngine;

public class FixedTimedFire : Trap, IScriptEnablerManaged {
    public enum States { No, ActiveAnim, Active, NoAnim, Max, Random }

    public float StateTime;
    public States CurrentState;
    public float NoTime = 2f;
    public float ActiveTime = 3f;
    public float AnimInTime = 3f;
    public float AnimOutTime = 2f;
    public FixedTimeFireTrapEffectController EffectPrefab;
    public AvoidStates AvoidState;
    public FixedTimeFireTrapEffectController Effect;
    public Transform EffectPivot;
    public bool showRange = false;
    GameObject rangeMarker = null;

    float currWidth;

    void Awake() {        
        
    }

    void OnTriggerEnter(Collider col) {
        colliding(col);
    }

    void OnTriggerStay(Collider col) {
        colliding(col);
    }
    void colliding(Collider col) {
        if (CurrentState == States.ActiveAnim || CurrentState == States.NoAnim || CurrentState == States.Active) {
            bool doit = true;
            // During the grow and shrink animations only bodies whose pivot-local z is at most
            // currWidth are hit; in Active the whole box kills.
            if (CurrentState == States.ActiveAnim || CurrentState == States.NoAnim) {                
                var localPos = EffectPivot.InverseTransformPoint(col.transform.position);

                if (localPos.z > currWidth) {
                    doit = false;                   
                }                
            }

            if (doit == true) {
                StatisticsCollector.Collect(Statistics.DeathByTrap);
                AvoidState = AvoidStates.Contacted;


                Bogyo b = col.GetComponent<Bogyo>();
                b.killBogyo(Bogyo.KillType.fallDown);
            }
        }
    }

    void Update() {
        StateTime -= Time.deltaTime;
        if (StateTime <= 0) {
            this.ChangeTo(this.GetNextState());
        } else {
            switch (CurrentState) {
                case States.ActiveAnim:
                    // t runs from 0 to 1 as StateTime falls from AnimInTime to 0; for example,
                    // AnimInTime 3 and StateTime 1.5 give t 0.5 and half the box depth.
                    float t = (AnimInTime - StateTime) / AnimInTime;
                    currWidth = ((BoxCollider)this.collider).size.z * t;
                    break;
                case States.NoAnim:
                    float t2 = (AnimOutTime - StateTime) / AnimOutTime;
                    // Shrinking mirrors growth: with AnimOutTime 2 and StateTime 0.5, t2 is 0.75
                    // and the width is a quarter of the depth.
                    currWidth = ((BoxCollider)this.collider).size.z * (1f - t2);
                    break;
                case States.Active:
                    currWidth = ((BoxCollider)this.collider).size.z;
                    break;
                case States.No:
                    currWidth = 0;
                    break;
            }
        }

        if (showRange) {
            if (rangeMarker == null) {
                rangeMarker = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                rangeMarker.name = "RangeMarker";
                rangeMarker.transform.parent = transform;
                rangeMarker.transform.localScale = new Vector3(4, 4, 4);
            }
            // The debug sphere is created once and parented to the trap, then kept at the current
            // flame tip along the pivot's forward axis.
            rangeMarker.transform.position = EffectPivot.position + EffectPivot.forward * currWidth;
        }
    }

    void ChangeTo(States state) {        
        switch (state) {
            // GetNextState never yields Random; when Random is passed in, it becomes No with a
            // random 0 to 1.5 s wait, so traps fall out of step.
            case States.Random:
                state = States.No;
                this.StateTime = Random.Range(0f, 1.5f);
                break;
            case States.No:
                this.StateTime = this.NoTime;
                break;
            case States.ActiveAnim:
                this.StateTime = this.AnimInTime;
                break;
            case States.Active:
                this.StateTime = this.ActiveTime;
                break;
            case States.NoAnim:
                this.StateTime = this.AnimOutTime;
                break;
        }

        this.CurrentState = state;
        this.Effect.SetStateTo(this.CurrentState);
    }

    States GetNextState() {
        // The modulo by Max gives the cycle No, ActiveAnim, Active, NoAnim and back to No; for
        // example, NoAnim is 3, and 3 + 1 = 4, which wraps to 0.
        return (States)(((byte)this.CurrentState + 1) % (byte)States.Max);
    }

    public void OnVisible() {
        // Re-entering the current state resets StateTime to that state's full duration before the
        // trap resumes.
        this.ChangeTo(this.CurrentState);        
        enabled = true;        
    }

    public void OnInvisible() {
        enabled = false;
    }
}
