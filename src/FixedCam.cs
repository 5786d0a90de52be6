using UnityEngine;

public class FixedCam : MonoBehaviour {

	public Transform target;
	public bool shake = false;
	
	float lastDist = 0.0f;
	
	void Awake(){
		if(camera != null){
			camera.backgroundColor = Camera.main.backgroundColor;
		}
		
		//in case we use this with raj we can use Raj as target when we forget to do so.
		if(target == null)
		{
			GameObject maybeRajObj = GameObject.Find("Raj");
			if(maybeRajObj != null)
			{
				target = maybeRajObj.transform;
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		if(shake && target != null)
		{
			// Records the starting distance so the approach can be tracked.
			lastDist = (target.position-transform.position).magnitude;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(shake)
		{
			float newDist = (target.position-transform.position).magnitude;
			// While the target gets closer, the minimum distance is tracked. Once it stops
			// shrinking, the animation plays one time and shaking turns off.
			if(newDist < lastDist)
			{
				lastDist = newDist;
			}
			else
			{
				animation.Play();
				shake = false;
			}
		}
	}
}
