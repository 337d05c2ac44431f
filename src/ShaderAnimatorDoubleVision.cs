using UnityEngine;

/*
 * This script serves as a passive shader effect animator.
 * It applies the Double Vision shader effect on the linked game object,
 * for the entire time since the scene has been loaded.
 * 
 * This script is intended for player's sphere (watching).
*/
public class ShaderAnimatorDoubleVision : MonoBehaviour
{
	public float leftSeparationSpeed;			// The speed of left wave separation
	public float rightSeparationSpeed;			// The speed of right wave separation

	// Internal values
	private Material material;		// Linked material
	private Renderer rendererComponent;
	private float leftSpeed;		// Left wave speed
	private float rightSpeed;		// Right wave speed
	private int leftSeparationID;	// Index of the Left Separation shader parameter
	private int rightSeparationID;	// Index of the Right Separation shader parameter
	private float leftSeparation;	// Left Separation shader parameter
	private float rightSeparation;	// Right Separation shader parameter
	
	
	// Constructors, destructors and basic MonoBehaviour methods
	
	// Prepare the internal stuff and some basic settings
	void Awake ()
	{
		// Connection to the renderer component
		material = null;
		rendererComponent = gameObject.GetComponent<Renderer>();
		if (rendererComponent != null) {
			material = rendererComponent.material;
		}

		// Copying user settings
		if (material != null) {
			// Speeds
			leftSpeed = leftSeparationSpeed;
			// Negative speeds are mirrored, so separations only grow before wrapping.
			if (leftSpeed < 0.0f) {
				leftSpeed *= -1.0f;
			}
			rightSpeed = rightSeparationSpeed;
			if (rightSpeed < 0.0f) {
				rightSpeed *= -1.0f;
			}

			// Shader protocol stuff
			leftSeparationID = Shader.PropertyToID("_LeftSeparation");
			rightSeparationID = Shader.PropertyToID("_RightSeparation");
			leftSeparation = material.GetFloat(leftSeparationID);
			rightSeparation = material.GetFloat(rightSeparationID);
		} else {
			// Fall-back settings
			leftSpeed = 0.0f;
			rightSpeed = 0.0f;
			leftSeparationID = -1;
			rightSeparationID = -1;
			leftSeparation = 0.0f;
			rightSeparation = 0.0f;
		}
	}
	
	// Run this every frame
	void Update ()
	{
		// Update the shader if possible
		if (material != null) {
			// Update left separation
			leftSeparation += leftSpeed * Time.deltaTime;
			// Wraps the separation back into [0, 1) by keeping the fractional part: 1.3 becomes
			// 0.3. A value of exactly 1.0 is kept.
			if (leftSeparation > 1.0f) {
				leftSeparation -= Mathf.Floor(leftSeparation);
			}

			// Update right separation
			rightSeparation += rightSpeed * Time.deltaTime;
			// Same wrap as the left side, applied on its own so the two halves can cycle at
			// different rates.
			if (rightSeparation > 1.0f) {
				rightSeparation -= Mathf.Floor(rightSeparation);
			}

			// Actual shader updates
			material.SetFloat(leftSeparationID, leftSeparation);
			material.SetFloat(rightSeparationID, rightSeparation);
		}
	}
}
