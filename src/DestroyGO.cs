using UnityEngine;

/// <summary>
/// Removes a loose track object (the boss-battle gem) once Raj is 300 units past it. As a
/// Teleporter it is shifted with the world.
/// </summary>
public class DestroyGO : Teleporter {

    void Update() {
        if (Raj.Instance.transform.position.z > transform.position.z + 300) {
            Destroy(gameObject);
        }
    }
}
