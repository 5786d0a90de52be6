using UnityEngine;

/// <summary>
/// The type of Food's unused target field; nothing calls into it.
/// </summary>
public class FoodFeeder : MonoBehaviour {
}
