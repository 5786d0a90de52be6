using UnityEngine;
using System.Collections;

/// <summary>
/// A bug: a member of Raj's flock, or a character shown in the menus or carried by a food cube.
/// Raj calls UpdateBogyo on its members every frame; a bug that is not alive never moves itself.
/// </summary>
public class Bogyo : MonoBehaviour
{
	public enum KillType
	{
		none, fallDown, blocked, boom, cube
	}

	/// <summary>
	/// While set, the flock flies in Raj's arrow formation.
	/// </summary>
	public static bool formation;

	/// <summary>
	/// The model; its Animation has a clip per eBugAnim name.
	/// </summary>
	public Transform visual;

	[HideInInspector] public Vector3 currPos;
	[HideInInspector] public Vector3 velocity;
	[HideInInspector] public float freedom = 1f;
	[HideInInspector] public Vector3 blockedDir;
	[HideInInspector] public bool inLaser;
	[HideInInspector] public float lastAlienKillTime = -10f;

	public bool isAlive { get; private set; }
	public bool isLeader { get; private set; }
	public bool onGround { get; private set; }
	public bool Killed { get; private set; }

	Character chr;
	public Character character {
		get {
			if (!chr) chr = GetComponent<Character>();
			return chr;
		}
	}

	const float separationDist = 8f;
	const float attackTime = 0.5f;

	Raj raj;
	Vector3 ownVelocity;
	Transform attackTarget;
	eBugAnim anim;
	bool looking;

	public void SetAlive(Raj leader, int layer)
	{
		raj = leader;
		isAlive = true;
		Killed = false;
		gameObject.layer = layer;
		collider.enabled = true;
		freedom = 1f;
		blockedDir = Vector3.zero;
		inLaser = false;
		ownVelocity = Vector3.zero;
		attackTarget = null;
		onGround = raj.currentHeightLevel == Raj.eHeightLevel.ground;
		StartAnim(onGround ? eBugAnim.run : eBugAnim.fly);
	}

	/// <summary>
	/// Flies with the flock: towards a formation place (arrow formation, or a hero's place among the
	/// first three) or else the flock centre, away from members closer than separationDist, with a
	/// little random wander; a blocking trap takes away the motion into it and the track edges
	/// hold the bug in. The others' positions are read from currPos, all taken before this frame's
	/// updates.
	/// </summary>
	public void UpdateBogyo(int index)
	{
		float dt = Time.deltaTime;
		isLeader = index == 0;
		onGround = raj.currentHeightLevel == Raj.eHeightLevel.ground;

		Vector3 home = raj.transform.position;
		if (formation && index < raj.arrowFormation.Length) {
			home = raj.arrowFormation[index].position;
		} else if (character.isHero && index < raj.heroFormation.Length) {
			home = raj.heroFormation[index].position;
		}
		bool attacking = attackTarget && Time.time - lastAlienKillTime < attackTime;
		if (attacking) home = attackTarget.position;

		Vector3 separation = Vector3.zero;
		foreach (Bogyo b in raj.boids) {
			Vector3 d = currPos - b.currPos;
			float m = d.magnitude;
			if (m > 0f && m < separationDist) separation += d / m * (separationDist - m);
		}
		Vector3 wander = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));

		Vector3 wanted = (home - currPos) * raj.centerWeight
			+ Vector3.Scale(separation, raj.separationWeight)
			+ Vector3.Scale(wander, raj.randomVeloWeight);
		ownVelocity = Vector3.Lerp(ownVelocity, wanted, dt * 4f * freedom);
		velocity = raj.flockVelocity + ownVelocity;

		float into = Vector3.Dot(velocity, blockedDir);
		if (into > 0f) velocity -= blockedDir * into;

		Vector3 pos = currPos + velocity * dt;
		if (SplineMover.rightX > SplineMover.leftX) pos.x = Mathf.Clamp(pos.x, SplineMover.leftX, SplineMover.rightX);
		transform.position = pos;
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(velocity), dt * 8f);

		eBugAnim wantedAnim = attacking ? eBugAnim.attack : (onGround ? eBugAnim.run : eBugAnim.fly);
		if (wantedAnim != anim) CrossFadeAnim(wantedAnim);
	}

	void Update()
	{
		// A common bug in a save zone leaves the flock saved; Gamelogic waits until none is left.
		if (isAlive && !character.isHero && Gamelogic.Instance.RajInSaveZone) {
			isAlive = false;
			raj.RemoveBogyo(this);
			UserStats.SessionBugsSaved++;
			UserStats.SessionScore += Gamelogic.Instance.ScoreForBugSaved;
			Destroy(gameObject);
		}
	}

	// A predator destroys the bug it eats outright: it leaves the flock dead.
	void OnDestroy()
	{
		if (isAlive && raj) killBogyo(KillType.none);
	}

	// A bug of the flock that touches a food cube picks it up (Food.PickedUp has no other caller
	// off the boost flight).
	void OnTriggerEnter(Collider c)
	{
		Food food = c.GetComponent<Food>();
		if (isAlive && food) food.PickedUp();
		Laser laser = c.GetComponent<Laser>();
		if (isAlive && laser && !laser.enabled) laser.SetTarget(this);
	}

	/// <summary>
	/// Leaves the flock dead. With none the killing trap moves and destroys the body itself;
	/// otherwise the body falls (a mine throws it up first, a cube holds it) and lies under
	/// Raj.KilledBogyos for Raj.BogyoLife seconds.
	/// </summary>
	public void killBogyo(KillType t, Transform target = null)
	{
		// Traps call again on every trigger step; only the first call counts.
		if (Killed) return;
		bool wasLeader = raj.boids.Count > 0 && raj.boids[0] == this;
		Killed = true;
		isAlive = false;
		collider.enabled = false;
		// The old leader is reported before RemoveBogyo names the new one.
		if (wasLeader) raj.leaderKilled(this);
		raj.RemoveBogyo(this);
		if (character.isHero) Gamelogic.Instance.HeroKilled(character);
		if (t == KillType.none) return;

		visual.animation.Stop();
		Transform body = transform;
		if (t == KillType.cube) {
			target.position = transform.position;
			transform.parent = target;
			body = target;
		}
		body.parent = raj.KilledBogyos.transform;
		StartCoroutine(dying(body, t));
	}

	IEnumerator dying(Transform body, KillType t)
	{
		Vector3 v = t == KillType.blocked ? Vector3.zero : velocity;
		if (t == KillType.boom) v += new Vector3(Random.Range(-40f, 40f), 80f, Random.Range(0f, 40f));
		float bottom = raj.mc.mover.transform.position.y + Raj.groundHeightLevel;
		while (body.position.y > bottom) {
			v.y -= 150f * Time.deltaTime;
			body.position += v * Time.deltaTime;
			body.Rotate(Vector3.right, 360f * Time.deltaTime);
			yield return 0;
		}
		body.position = new Vector3(body.position.x, bottom, body.position.z);
		yield return new WaitForSeconds(raj.BogyoLife);
		Destroy(body.gameObject);
	}

	/// <summary>
	/// A bug a wall has pushed out of the camera's view is lost.
	/// </summary>
	public void killBogyoIfNotVisible()
	{
		Vector3 v = Cam.Instance.Camera.WorldToViewportPoint(transform.position);
		if (v.z < 0f || v.x < 0f || v.x > 1f || v.y < 0f || v.y > 1f) killBogyo(KillType.blocked);
	}

	public void OnPhysicalTrapCollision(Collider c)
	{
		AudioManager.Play(AudioManager.SFX.collision);
	}

	public bool CanAttackAlien()
	{
		return isAlive && Time.time - lastAlienKillTime >= attackTime;
	}

	/// <summary>
	/// Lunges at the alien's killer pivot for attackTime seconds.
	/// </summary>
	public void AlienTargeted(Alien a)
	{
		attackTarget = a.killerPivot;
		AudioManager.Play(AudioManager.SFX.attack);
	}

	public void StartAnim(eBugAnim a)
	{
		anim = a;
		visual.animation.Play(a.ToString());
	}

	public void CrossFadeAnim(eBugAnim a)
	{
		anim = a;
		visual.animation.CrossFade(a.ToString());
	}

	/// <summary>
	/// A bug on show turns its head now and then while it is not in a flock.
	/// </summary>
	public void StartLooking()
	{
		if (!looking) StartCoroutine(lookingAround());
	}

	IEnumerator lookingAround()
	{
		looking = true;
		while (!isAlive) {
			Quaternion from = visual.localRotation;
			Quaternion to = Quaternion.Euler(0f, Random.Range(-30f, 30f), 0f);
			for (float t = 0f; t < 1f; t += Time.deltaTime * 2f) {
				visual.localRotation = Quaternion.Lerp(from, to, t);
				yield return 0;
			}
			yield return new WaitForSeconds(Random.Range(1f, 3f));
		}
		visual.localRotation = Quaternion.identity;
		looking = false;
	}
}
