/*
 * Keeps a cloud layer under the main camera on x and z while leaving its height alone. Its texture
 * scrolls by a constant speed plus the camera's movement divided by size, wrapped with % 1.
 */
using UnityEngine;

public class Cloud : MonoBehaviour 
{
	Vector2 offset;
	public Vector2 speed;
	public Vector2 size;
	
	private Vector3 lastPos;
	private Transform target;
	
	void Start () 
	{
		offset = Vector2.zero;
		lastPos = transform.position;
		target = Camera.main.transform;
	}
	
    void Update()
    {
        transform.position = new Vector3(target.position.x, transform.position.y, target.position.z);
        var delta = lastPos - transform.position;
        lastPos = transform.position;

        offset += speed * Time.deltaTime;

        offset = new Vector2((delta.x / size.x + offset.x) % 1, (delta.z / size.y + offset.y) % 1);
        renderer.material.mainTextureOffset = offset;
    }
}
