using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An alien's path in a track fragment (each waypoint's localScale.x is its jitter radius). On its
/// first frame in use, once the fragment has been put in place, it takes an alien from the pool
/// and sends it along the path. The fragment carries this object when the world is recentred;
/// the alien, which stands on its own, is shifted from here.
/// </summary>
public class AlienWaypoints : Teleporter
{
	public Transform[] waypoints;

	/// <summary>
	/// Which path each pooled alien runs now, so only that one shifts it.
	/// </summary>
	static Dictionary<Alien, AlienWaypoints> owners = new Dictionary<Alien, AlienWaypoints>();

	Alien alien;
	bool spawned;

	void OnDisable()
	{
		spawned = false;
	}

	void Update()
	{
		if (!spawned) {
			spawned = true;
			alien = PrefabPool.Pop(Gamelogic.Instance.alienPrefab, null).GetComponent<Alien>();
			alien.SetWaypoints(this);
			owners[alien] = this;
		}
	}

	public override void OnTeleport(Vector3 diff)
	{
		// The manager has moved this object as well as the fragment above it; undo the second move.
		transform.position += diff;
		if (alien && alien.gameObject.activeSelf && owners[alien] == this) {
			alien.transform.position -= diff;
			alien.OnTeleport(diff);
		}
	}
}
