/*
 * Mouse-look free-flying camera. The mouse turns the camera, and W/S, A/D and E/C move it relative
 * to its full orientation. Key input accelerates a persistent velocity, which is capped at
 * maxSpeed and eased toward zero when no key is held.
 */
using UnityEngine;

public class FreeCam : MonoBehaviour {
	
	public bool autoLook;
	
	public float maxSpeed = 10.0f;
	public float maxRotSpeed = 360.0f;
	public float acc = 10.0f;
	
	Vector3 velo = new Vector3();

	void Awake(){
		if(camera != null){
			camera.backgroundColor = Camera.main.backgroundColor;
		}
	}
	
	void Update () {
		//look around
		float xMove = Input.GetAxis("Mouse X");
		float yMove = Input.GetAxis("Mouse Y");
		
		// With maxRotSpeed 360, a mouse axis value of 1 turns 1.8 degrees in that frame.
		float xRot = xMove/200.0f*maxRotSpeed;
		float yRot = yMove/200.0f*maxRotSpeed;
		
		// Yaw is added about the vertical axis. Pitch subtracts from the x angle, so moving the
		// mouse up tilts the view up.
		Vector3 rot = (transform.rotation.eulerAngles + Vector3.up*xRot - Vector3.right*yRot);
		transform.rotation = Quaternion.Euler(rot);
		
		
		//move around
		Vector3 dir = Vector3.zero;
		if(Input.GetKey("w")){
			dir = dir + transform.forward;
		}else if(Input.GetKey("s")){
			dir = dir + -transform.forward;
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
		
		// dir is not normalized, so holding W and D gives length about 1.41 and faster
		// acceleration than one key.
		if(dir == Vector3.zero){
			velo = Vector3.Lerp(velo, Vector3.zero, Time.deltaTime*8.0f);
		}
			
		//velocity
		velo = velo + dir*acc*Time.deltaTime;
		if(velo.magnitude > maxSpeed){
			velo = velo.normalized * maxSpeed;
		}
		
		transform.position += velo*Time.deltaTime;
	}
}
