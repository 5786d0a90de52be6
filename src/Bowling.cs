/*
 * A Pickup that sets the static BowlingInUse flag and plays start and stop sounds when collected
 * and when its duration ends.
 */
using UnityEngine;

public class Bowling : Pickup {
	public static bool BowlingInUse;

	public static float ShootDistance = 200f;

	public static float lastShootTime;
	public override void OnCollected(){
		BowlingInUse = true;
		AudioManager.Play (AudioManager.SFX.bowling_start);
	}
	public override void OnDurationEnd(){
		base.OnDurationEnd ();
		BowlingInUse = false;
		AudioManager.Play (AudioManager.SFX.bowling_stop);
	}
}
