using UnityEngine;

/// <summary>
/// Marks a head start on Raj for Time seconds (Raj.InHeadStart), then removes itself.
/// </summary>
public class HeadStartEffect : MonoBehaviour {

    public float Time;

    void Update() {
        Time -= UnityEngine.Time.deltaTime;
        if (Time <= 0f) {
            Destroy(this);
        }
    }
}
