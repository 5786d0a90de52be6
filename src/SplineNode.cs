using UnityEngine;

/// <summary>
/// A point of a Spline's centre line. Its +X (transform.right) points the way of travel.
/// </summary>
public class SplineNode : MonoBehaviour
{
}
