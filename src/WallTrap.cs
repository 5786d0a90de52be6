using UnityEngine;

/// <summary>
/// Requires a BoxCollider on this object and a Bogyo on anything that enters it.
/// </summary>
public class WallTrap : MonoBehaviour {
	private float halfSizeZ;
	private void Start ()
	{
		BoxCollider c = collider as BoxCollider;
        halfSizeZ = c.size.z * 0.5f;
	}

	private void OnTriggerEnter(Collider col)
	{
		if (Raj.Instance.currentHeightLevel == Raj.eHeightLevel.normalFly)
		{
			Vector3 localEnemyPos = transform.InverseTransformPoint(col.transform.position);
			float teleportForward = 0.0f;
			// Distance from the enemy to the back face of the box. With halfSizeZ 2 and local z
			// 0.5, the enemy is pushed 2.5 local units, times the z scale, back along -forward.
			teleportForward = (localEnemyPos.z + halfSizeZ) * transform.lossyScale.z;
			col.transform.position = col.transform.position - transform.forward * teleportForward;
			Bogyo boggy = col.GetComponent<Bogyo>();
			boggy.killBogyoIfNotVisible();
			boggy.OnPhysicalTrapCollision(col);
		}
	}
	
	/// <summary>
	/// Pushes again on every physics step while the enemy still overlaps.
	/// </summary>
	private void OnTriggerStay(Collider col)
	{
		OnTriggerEnter(col);
	}
}
