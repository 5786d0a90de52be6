/*
 * Swings a chain of transforms about their local z axis, each pulled back toward zero in
 * proportion to its angle and held within its own maximum angle. Pressing Space adds the same
 * angular velocity to every segment, and Start must run before AddAcc so the arrays exist.
 */
using UnityEngine;

public class AccSpring : MonoBehaviour {
  public Transform[] segments;

  public float[] maxAngle;
  public float[] maxAcc;
  private float[] actAcc;
  private float[] actAVel;

  public float startacc;

	// Use this for initialization
	void Start () {
    actAcc = new float[segments.Length];
    actAVel = new float[segments.Length];
	}

  public void AddAcc(float acc) {
    for (int i = 0; i < actAcc.Length; i++) {
      actAVel[i]+=acc;
    }
  }
	
	// Update is called once per frame
	void Update () {
    if (Input.GetKeyDown(KeyCode.Space)) {
      AddAcc(startacc);
    }

    for(int i=0; i<segments.Length; i++)
    {
      float angle = segments[i].localRotation.eulerAngles.z;
      // Unity reports z in 0 to 360, so values above 180 are shifted to keep the sign, e.g. 350
      // becomes -10.
      if (angle > 180)
        angle -= 360;

      // With angle 10, maxAngle 20, maxAcc 4 and deltaTime 0.5, velocity drops by 1 before the
      // clamp.
      actAVel[i] -= angle / maxAngle[i] * maxAcc[i] * Time.deltaTime;

      actAVel[i] = Mathf.Clamp(actAVel[i], -0.01f, 0.01f);

      angle += actAVel[i] * Time.deltaTime;

      if (angle < -maxAngle[i]) {
        angle = -maxAngle[i];
        actAVel[i] = 0;
        actAcc[i] = 0;
      }
      else if (angle > maxAngle[i]) {
        angle = maxAngle[i];
        actAVel[i] = 0;
        actAcc[i] = 0;
      }

      segments[i].localRotation = Quaternion.Euler(
        segments[i].localRotation.eulerAngles.x,
        segments[i].localRotation.eulerAngles.y,
        angle);
    }
	}
}
