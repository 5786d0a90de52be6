/*
 * Builds a chain by cloning one root segment. After 0 is pressed, it tilts every segment in its
 * parent's space toward random x and z angles, easing in and out of each move and picking a new
 * target when a move ends. Pressing 1 afterward sends the first segment toward a tilt derived from
 * world up, mixed with some randomness. The per-segment lists are parallel to segments.
 */
using System.Collections.Generic;
using UnityEngine;

public class SinSpring2 : MonoBehaviour {
  public Transform rootSegment;
  List<Transform> segments;

  // push properties
  List<Vector3> destRot; // ranMaxRot_x, restitution, ranMaxRot_z
  List<Vector3> fromRot;
  List<Vector3> rotDir;
  List<Vector3> actRot;
  List<float> rotTime;
  List<float> time;

  // init properties
  public int segmentsCount = 10;
  public int segmentsSize = 12;
  public float rotSpeed = 40;
  public int maxRot = 60;
  bool moveRandomInited = false;

  void Awake() {
    segments = new List<Transform>();
    segments.Add(rootSegment);

    // instantiate segments
    for (int i = 1; i < segmentsCount; i++) {
      Transform t;
      segments.Add(t = (Instantiate(rootSegment.gameObject) as GameObject).transform);
      // Each clone sits segmentsSize units along the root's up axis past the previous segment, so
      // the chain starts straight.
      t.position = segments[segments.Count - 2].transform.position + rootSegment.up * segmentsSize;
      t.rotation = rootSegment.rotation;
    }

    // link segments
    for (int i = 1; i < segmentsCount; i++) {
      // Parenting after placement keeps each clone's world pose, so the chain then bends with each
      // predecessor.
      segments[i].parent = segments[i-1];
    }
  }

	// Use this for initialization
	void Start () {
	}

  float t = 0;

	// Update is called once per frame
	void Update () {
    // init motion
    if (Input.GetKeyDown(KeyCode.Alpha0)) {
      // Creates the lists every motion method uses; the push key does nothing before it.
      InitMoveRandom();
    }

    if (moveRandomInited && Input.GetKeyDown(KeyCode.Alpha1)) {
      pushInOneDirection(Vector3.up);
    }
  
    if(moveRandomInited)
      UpdateMoveRandom();
  }

  void InitMoveRandom() {
    destRot = new List<Vector3>();
    fromRot = new List<Vector3>();
    actRot = new List<Vector3>();
    rotDir = new List<Vector3>();
    rotTime = new List<float>();
    time = new List<float>();

    for (int i = 0; i < segmentsCount; i++) {
      // Random.Range with ints excludes the upper bound, so targets fall in -maxRot to maxRot - 1.
      Vector3 dest = new Vector3(Random.Range(-maxRot, maxRot), 0, Random.Range(-maxRot, maxRot));

      destRot.Add(dest);

      var act = segments[i].localRotation.eulerAngles;

      if (act.x > 180) act.x -= 360;
      if (act.z > 180) act.z -= 360;

      fromRot.Add(act);
      rotDir.Add((destRot[i] - fromRot[i]).normalized);
      actRot.Add(act);

      // The first duration uses the largest target component, e.g. a target of (-30, 0, 45) at
      // speed 40 takes 1.125 s.
      var maxDif = Mathf.Abs(dest.x);
      if (maxDif < Mathf.Abs(dest.z))
        maxDif = Mathf.Abs(dest.z);
      rotTime.Add(maxDif / rotSpeed);
      time.Add(0f);
    }

    moveRandomInited = true;
  }



  void UpdateMoveRandom() {
    float speed = rotSpeed * Time.deltaTime;

    for (int i = 0; i < segmentsCount; i++) {
      time[i] += Time.deltaTime;
      // The clamp makes the equality test below fire exactly when the move ends.
      if (time[i] > rotTime[i])
        time[i] = rotTime[i];

      float t = 1;
      if (rotTime[i] > 0) {
        // Progress from 0 to 1 is mapped onto -π/2 to π/2, and the sine is mapped back to 0 to 1,
        // so moves start and end slowly, with halfway giving 0.5. A zero-length move jumps
        // straight to its target.
        t = (time[i] / rotTime[i] - 0.5f) * Mathf.PI;
        t = (Mathf.Sin(t) + 1f) * 0.5f;
      }

      var act = new Vector3(Mathf.Lerp(fromRot[i].x, destRot[i].x, t), 
        actRot[i].y, 
        Mathf.Lerp(fromRot[i].z, destRot[i].z, t));
      actRot[i] = act;

      // A new move starts from the current angles, and its duration comes from the larger of its x
      // and z differences.
      if (time[i] == rotTime[i]) {
        Vector3 dest = new Vector3(Random.Range(-maxRot, maxRot), 0, Random.Range(-maxRot, maxRot));

        destRot[i] = dest;
        fromRot[i] = actRot[i];
        rotDir[i] = destRot[i] - fromRot[i];

        var maxDif = Mathf.Abs(rotDir[i].x);
        if (maxDif < Mathf.Abs(rotDir[i].z))
          maxDif = Mathf.Abs(rotDir[i].z);
        rotTime[i] = maxDif / rotSpeed;
        time[i] = 0;

        rotDir[i] = rotDir[i].normalized;
      }
      
      segments[i].localRotation = Quaternion.Euler(actRot[i]);
    }
  }

  void stopActDir() {
    for (int i = 0; i < segments.Count; i++) {
      // Ends every move in place: the next update reaches the end test at once and picks a new
      // random target from here.
      destRot[i] = actRot[i];
      time[i] = rotTime[i];
    }
  }

  void pushInOneDirection(Vector3 globalDir) {
    var v3 = globalDir; // global forward

    v3 = transform.InverseTransformDirection(v3); // local direction
    // The axis lies in the local xz plane at right angles to the push, so turning maxRot about it
    // leans toward the push.
    v3 = new Vector3(v3.z, 0, -v3.x);
    var r = Quaternion.AngleAxis(maxRot, v3);

    globalDir = -r.eulerAngles;
    // Negated Euler angles lie between -360 and 0; this shifts them into -180 to 180 before
    // clamping to maxRot.
    if (globalDir.x < -180)
      globalDir.x += 360;
    if (globalDir.z < -180)
      globalDir.z += 360;
    globalDir.x = Mathf.Clamp(globalDir.x, -maxRot, maxRot);
    globalDir.z = Mathf.Clamp(globalDir.z, -maxRot, maxRot);

    Vector3 dest = globalDir*0.7f + new Vector3(Random.Range(-maxRot, maxRot), 0, Random.Range(-maxRot, maxRot))*0.3f;

    // Only the first segment is pushed, and its move takes half the usual time for the same angle.
    for (int i = 0; i < 1; i++) {
      destRot[i] = dest;
      fromRot[i] = actRot[i];
      rotDir[i] = destRot[i] - fromRot[i];

      var maxDif = Mathf.Abs(rotDir[i].x);
      if (maxDif < Mathf.Abs(rotDir[i].z))
        maxDif = Mathf.Abs(rotDir[i].z);
      rotTime[i] = maxDif / rotSpeed * 0.5f;
      time[i] = 0;

      rotDir[i] = rotDir[i].normalized;
    }
  }

  /// <summary>
  /// Moves at constant angular speed along the unit direction, snapping each axis once it reaches
  /// or passes its target. It picks a new target when both axes arrive.
  /// </summary>
  void UpdateMoveRandom0() {
    float speed = rotSpeed * Time.deltaTime;

    for (int i = 0; i < segmentsCount; i++) {
      actRot[i] += speed * rotDir[i];

      bool x = false, z = false;
      if (actRot[i].x == destRot[i].x ||
        actRot[i].x < destRot[i].x && rotDir[i].x < 0 ||
        actRot[i].x > destRot[i].x && rotDir[i].x > 0) {
        actRot[i] = new Vector3(destRot[i].x, actRot[i].y, actRot[i].z);
        x = true;
      }

      if (actRot[i].z == destRot[i].z ||
        actRot[i].z < destRot[i].z && rotDir[i].z < 0 ||
        actRot[i].z > destRot[i].z && rotDir[i].z > 0) {
        actRot[i] = new Vector3(actRot[i].x, actRot[i].y, destRot[i].z);
        z = true;
      }

      if (x && z) {
        Vector3 dest = new Vector3(Random.Range(-maxRot, maxRot), 0, Random.Range(-maxRot, maxRot));

        destRot[i] = dest;
        fromRot[i] = actRot[i];
        rotDir[i] = (destRot[i] - fromRot[i]).normalized;
      }

      segments[i].localRotation = Quaternion.Euler(actRot[i]);
    }
  }

  /// <summary>
  /// Eases each segment toward its target by a deltaTime fraction each frame and draws new targets
  /// for all segments every second.
  /// </summary>
  void UpdateMoveRandom1() {
    t += Time.deltaTime;

    // lerp
    for (int i = 0; i < segmentsCount; i++) {
      actRot[i] = Vector3.Lerp(actRot[i], destRot[i], Time.deltaTime);
      segments[i].localRotation = Quaternion.Euler(actRot[i]);
    }

    if (t > 1) {
      t = 0;
      for (int i = 0; i < segments.Count; i++) {
        Vector3 dest = new Vector3(Random.Range(-maxRot, maxRot), 0, Random.Range(-maxRot, maxRot));

        destRot[i] = dest;
        fromRot[i] = actRot[i];
        rotDir[i] = (destRot[i] - fromRot[i]).normalized;
      }
    }
  }
}
