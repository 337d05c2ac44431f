using UnityEngine;

public class RotationController : MonoBehaviour {
	public Vector3 angleSpeeds;
	
	void Update () {
		// Turns by angleSpeeds, in degrees per second, scaled by this frame's duration.
		transform.Rotate(angleSpeeds * Time.deltaTime);
	}
}
