/*
 * Moves the object each frame: forward by speed and sideways by sideSpeed, kept between the left
 * and right boundary point lists of the current Spline. Cursors into those lists only advance as z
 * grows. Reaching the last point of either list invokes OnEnd2 instead of moving. Each moved frame
 * also writes the edge x values to static fields, the fraction across the track to side, and the
 * forward distance to UserStats.
 */
using UnityEngine;
using System;
using EasingFunctions;

public class SplineMover : MonoBehaviour {
	
	/// <summary>
	/// Track edges at the mover's current z, shared through static fields and updated on each moved
	/// frame.
	/// </summary>
	public static float leftX = 0;
	public static float rightX;
	
	[HideInInspector] public Spline s;
	[HideInInspector] public Vector3 center;
    [HideInInspector]
    public float splineVal;
    [HideInInspector]
    public float speed = 1f;
    /// <summary>
    /// Invoked with the current spline when either boundary list is used up; it must be assigned by
    /// then.
    /// </summary>
    public Action<Spline> OnEnd2;
    public float sideSpeed;
    [HideInInspector] public float side = 0.5f;
	[HideInInspector] public float centerSide = 0.5f;
	
	int wallLayer;

	public float Width {
		get;
		private set;
	}
	
	public float DistanceInThisFrame {
		get;
		private set;
	}
	
	Vector2 dir;
	
	/// <summary>
	/// -1 before the first point, so the next scan starts at index 0.
	/// </summary>
	int actHPL, actHPR; //indexXXX in spline points
	
	void Awake() {
		Reset2();
	}
		
	/// <summary>
	/// Leaves the cursors alone; Reset2 clears them.
	/// </summary>
	public void SetStartPos(Spline s, int node) {
		splineVal = 0;
		this.s = s;
		transform.position = s.nodes[node].transform.position;
		transform.LookAt(s.nodes[node].transform.position + s.nodes[node].transform.right);
	}
		
	public void Reset2() {
		if(s != null)
			IngameMenu.Instance.SetInfoText(s.gameObject.name);
		speed = 0;
		splineVal = 0f;
		actHPL = actHPR = -1;
	}
	
	public void Update() {
		
		DistanceInThisFrame = 0;
		
		if (Time.deltaTime == 0) {
			return;
		}
		
		if (!s || Raj.Instance.Stopped) {
			return;
		}
		
		float realSpeed = speed;
		
		updateForwardMoving(realSpeed);
	}
	
	void updateForwardMoving(float realSpeed) {
		if (realSpeed != 0) {
			dir = new Vector2(sideSpeed, realSpeed) * Time.deltaTime;
		}
		
		if (dir == Vector2.zero) {
			return;
		}
		
		Vector3 curPos = transform.position;
		
		Vector3 wantedPos = curPos + new Vector3(dir.x, 0, dir.y);
		
		// The points are expected in ascending z. The cursor stops at the last point below the
		// wanted z, which is the start of the segment to interpolate on, and it never moves back.
		for (int i = actHPL+1; i < s.hpl.Count; i++) {
			if (s.hpl[i].z >= wantedPos.z) {
				break;
			}
			actHPL++;
		}
		
		// The last point has no following segment, so the end of the track is reached.
		if (actHPL == s.hpl.Count - 1) {
			OnEnd2(s);
			return;
		}
		
		for (int i = actHPR+1; i < s.hpr.Count; i++) {
			if (s.hpr[i].z >= wantedPos.z) {
				break;
			}
			actHPR++;
		}
		
		if (actHPR == s.hpr.Count - 1) {
			OnEnd2(s);
			return;
		}
		
		// For example, points at x=0, z=0 and x=10, z=100 give leftX 2.5 at z=25.
		leftX = Mathf.Lerp(s.hpl[actHPL].x, s.hpl[actHPL+1].x, (wantedPos.z - s.hpl[actHPL].z) / (s.hpl[actHPL+1].z - s.hpl[actHPL].z));
		rightX = Mathf.Lerp(s.hpr[actHPR].x, s.hpr[actHPR+1].x, (wantedPos.z - s.hpr[actHPR].z) / (s.hpr[actHPR+1].z - s.hpr[actHPR].z));
		
		// Keeps the position 8.5 units inside each edge.
		float border_margin = 8.5f;
		float border_left = leftX+border_margin;
		float border_right = rightX-border_margin;
		
		if (wantedPos.x <= border_left) {
			wantedPos.x = border_left;
		} else if (wantedPos.x >= border_right) {
			wantedPos.x = border_right;
		}
		
		transform.position = wantedPos;
		center = transform.position;
		side = (wantedPos.x - leftX) / (rightX - leftX);
		
		// The forward distance, scaled by 0.1, is added to the session total.
		DistanceInThisFrame = (transform.position.z - curPos.z) * 0.1f;
		UserStats.SessionDistance += DistanceInThisFrame;
	}
}
