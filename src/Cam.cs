using UnityEngine;

/// <summary>
/// The run's camera rig. The camera hangs under CamTarget, the pivot Raj raises and lowers, and
/// takes its pose from the preset poses in camPoses (one per CamType, also under CamTarget),
/// blending between two of them while the flock changes height.
/// </summary>
public class Cam : MonoBehaviour
{
	public enum CamType
	{
		Cam21, Cam32
	}

	public static Cam Instance;

	/// <summary>
	/// The preset used while flying; Cam32 is the one on the ground.
	/// </summary>
	public static CamType SelectedCam = CamType.Cam21;

	public Transform CamTarget;
	public Transform[] camPoses;
	public Transform cointarget;
	public FixedCam pickuptarget;

	Camera cam;
	public Camera Camera {
		get {
			if (!cam) cam = Camera.main;
			return cam;
		}
	}

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		InterpolateBetweenCams(SelectedCam, CamType.Cam32, 0f);
	}

	/// <summary>
	/// Puts the camera between preset a (w = 0) and preset b (w = 1); w is clamped to [0, 1].
	/// </summary>
	public void InterpolateBetweenCams(CamType a, CamType b, float w)
	{
		w = Mathf.Clamp01(w);
		Transform from = camPoses[(int)a];
		Transform to = camPoses[(int)b];
		Camera.transform.position = Vector3.Lerp(from.position, to.position, w);
		Camera.transform.rotation = Quaternion.Lerp(from.rotation, to.rotation, w);
	}
}
