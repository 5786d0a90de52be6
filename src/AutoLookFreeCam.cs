/*
 * Flies a camera from the keyboard while it stays aimed at a target. W and S move along the
 * camera's forward direction with its vertical part removed, A and D strafe, and E and C move
 * straight up or down. Keys add acceleration to a persistent velocity, which is capped at maxSpeed
 * and decays when no key is held. Awake copies the main camera's background colour and, if no
 * target is assigned, uses an object named "Raj" when one exists.
 */
using UnityEngine;

public class AutoLookFreeCam : MonoBehaviour {

	public Transform target;
	
	public float maxSpeed = 10.0f;
	public float maxRotSpeed = 360.0f;
	public float acc = 10.0f;
	
	Vector3 velo = new Vector3();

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
	
	void Update () {
		Vector3 dir = Vector3.zero;
		if(Input.GetKey("w")){
			// Removing the vertical part keeps W/S movement level even while the camera tilts to
			// look at the target.
			dir = dir + transform.forward - Vector3.up*transform.forward.y;
		}else if(Input.GetKey("s")){
			dir = dir + (-1*(transform.forward - Vector3.up*transform.forward.y));
		}
		if(Input.GetKey("a")){
			dir = dir - transform.right;
		}else if(Input.GetKey("d")){
			dir = dir + transform.right;
		}
		if(Input.GetKey("e")){
			dir = dir + Vector3.up;
		}else if(Input.GetKey("c")){
			dir = dir - Vector3.up;
		}
		dir = dir.normalized;
		
		if(dir == Vector3.zero){
			// Each idle frame keeps 1 - 8*deltaTime of the velocity. At 60 fps that is about 87%,
			// and at deltaTime 0.125 or more the clamped Lerp factor reaches 1 and stops the
			// camera at once.
			velo = Vector3.Lerp(velo, Vector3.zero, Time.deltaTime*8.0f);
		}
			
		//velocity
		velo = velo + dir*acc*Time.deltaTime;
		if(velo.magnitude > maxSpeed){
			velo = velo.normalized * maxSpeed;
		}
		
		transform.position += velo*Time.deltaTime;
		transform.LookAt(target);
	}
}
