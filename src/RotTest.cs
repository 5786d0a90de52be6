using UnityEngine;

public class RotTest : MonoBehaviour {
  public Transform dir;
  public Transform rotor;
  public float degree = 0;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
    var v3 = dir.forward; // global forward

    v3 = transform.InverseTransformDirection(v3); // local direction
    // Local direction turned 90 degrees in the XZ plane, used as the tilt axis.
    v3 = new Vector3(-v3.z, 0, v3.x);
    var r = Quaternion.AngleAxis(degree, v3);

    var v32 = r.eulerAngles;
    // Yaw is dropped so the rotor only tilts.
    v32.y = 0;
    rotor.localRotation = Quaternion.Euler(v32);
	}
}
