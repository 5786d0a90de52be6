/*
 * Hangs this object from root like a weight on a slightly stretchy rope, with spring tension,
 * mass-scaled gravity and velocity damping integrated each frame. The stretch is then capped at 5%
 * beyond the starting distance.
 */
using UnityEngine;

public class Rope : MonoBehaviour {
  public Transform root;
  float minDist;
  float maxDist;

  public float mass = 100;
  public float friction = 10;
  public float spring = 10;
  Vector3 velo = Vector3.zero;
	// Use this for initialization
	void Start () {
    minDist = (root.position - transform.position).magnitude;
    maxDist = minDist * 1.05f;
	}
	
	// Update is called once per frame
	void Update () {
    Vector3 dif = root.position - transform.position;

		// spring force
    float springF = 1;
    if (dif.magnitude < minDist) {
      springF = 0;
    }
    else {
      // The rope only pulls: at or inside its rest length it applies no force.
      springF = spring * (dif.magnitude - minDist);
    }
    // weight force
    Vector3 weightF = -Vector3.up * 10 * mass;

    // friction
    Vector3 fricF = -velo * friction;

    var acc = dif.normalized * springF + weightF + fricF;

    velo += acc* Time.deltaTime;
    transform.position += velo * Time.deltaTime;

    dif = root.position - transform.position;
    float dist = dif.magnitude;
    // Past the cap the offset is shortened to maxDist and all velocity along the rope line is
    // removed. Otherwise the final assignment leaves the position unchanged.
    if (dist > maxDist) {
      dif = dif.normalized * maxDist;
      velo -= Vector3.Dot(velo, dif.normalized) * dif.normalized;
    }

    transform.position = root.position - dif;
	}
}
