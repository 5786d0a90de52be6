using UnityEngine;

/// <summary>
/// A radial fill from 0 to 1; its label shows the fill in percent.
/// </summary>
public class CircularProgressbar : MonoBehaviour {

    public SpriteText label;
    float value;

    public float Value {
        get { return value; }
        set {
            this.value = value;
            label.Text = (int)(value * 100f) + "%";
        }
    }
}
