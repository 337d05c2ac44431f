using UnityEngine;

public class RotationController : MonoBehaviour {
	public Vector3 angleSpeeds;
	
	void Update () {
		Vector3 tmpVector = Vector3.zero;
		
		tmpVector = transform.rotation.eulerAngles;
		
		// Adds angleSpeeds, in degrees per second, scaled by this frame's duration.
		tmpVector.x += angleSpeeds.x*Time.deltaTime;
		tmpVector.y += angleSpeeds.y*Time.deltaTime;
		tmpVector.z += angleSpeeds.z*Time.deltaTime;
		
		transform.Rotate(tmpVector - transform.rotation.eulerAngles);
	}
}
