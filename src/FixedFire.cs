using UnityEngine;

/// <summary>
/// Holds the wall-like blocking that fire and plasma traps apply to a flock member.
/// </summary>
public class FixedFire {

    /// <summary>
    /// Blocks b toward the trap's axis (horizontally) and slows its steering to freedom. The last
    /// three arguments are passed by the callers but have no effect here.
    /// </summary>
    public static void BlockBogyo(CapsuleCollider c, Bogyo b, float freedom, float p2, float p3, bool p4) {
        if (b == null) return;
        Vector3 d = c.transform.position - b.transform.position;
        d.y = 0f;
        b.blockedDir = d.normalized;
        b.freedom = freedom;
    }
}
