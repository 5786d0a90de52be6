using UnityEngine;

/// <summary>
/// Base of the pooled traps (PlasmaGenerator, FixedTimedFire). It has no Awake of its own, as
/// FixedTimedFire declares one.
/// </summary>
public class Trap : IResetable {
}
