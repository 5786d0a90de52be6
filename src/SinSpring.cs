/*
 * Sways a chain of segments about z on a sine wave after Space is pressed. The swing fades as the
 * stored force drains at drag per second, and each segment's amplitude runs from bottomAngle at
 * the first to topAngle at the last.
 */
using UnityEngine;

public class SinSpring : MonoBehaviour {
  public Transform[] segments;

  float actForce = 0;

  float pi2 = 2*3.1415926535897931f;

  float t;
  public float speed = 1;

  public float bottomAngle = 30;
  public float topAngle = 10;
  public float maxForce = 1000;

  public float drag = 1000;
	// Use this for initialization
	void Start () {
	
	}

  public void AddForce(float force) {
    // The phase restarts only from rest, so a push mid-swing keeps the wave continuous.
    if (actForce == 0) {
      t = 0f;
    }

    actForce = force;
  }
	
	// Update is called once per frame
	void Update () {
    if (Input.GetKeyDown(KeyCode.Space)) {
      AddForce(maxForce);
    }

    float strength = actForce / maxForce;
    // Stronger pushes swing slower: full strength runs at 0.2 times speed.
    float actualSpeed = Mathf.Lerp(1, 0.2f, Mathf.Clamp01(strength)) * speed;

    for(int i=0; i<segments.Length; i++)
    {
      // At full strength with 3 segments, 30 and 10 give amplitudes of 30, 20 and 10 degrees.
      float swingDeg = strength * 
        Mathf.Lerp(bottomAngle, topAngle, (float)i / (float)(segments.Length-1)) * 
        Mathf.Sin(actualSpeed * pi2 * t);
      segments[i].localRotation = Quaternion.Euler(segments[i].localRotation.eulerAngles.x, 
        segments[i].localRotation.eulerAngles.y, swingDeg);
    }

    // With the defaults of 1000 and 1000, a full push fades out in one second.
    actForce -= drag * Time.deltaTime;
    if (actForce < 0)
      actForce = 0;

    t += Time.deltaTime;
	}
}
