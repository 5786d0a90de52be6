/// <summary>
/// Whether a trap has touched the flock: None until a kill, then Contacted.
/// </summary>
public enum AvoidStates { None, Contacted }
