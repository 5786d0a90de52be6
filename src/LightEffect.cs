using UnityEngine;

/// <summary>
/// Plays its animation (a short darkening of the scene light) when a pickup's effect ends.
/// </summary>
public class LightEffect : MonoBehaviour {

    public static LightEffect Instance { get; private set; }

    void Awake() {
        Instance = this;
    }

    public void DarkFlashing() {
        animation.Play();
    }
}
