using UnityEngine;

/*
 * This script serves as a passive shader effect animator.
 * It applies the Water shader effect on the linked game object.
 * 
 * This script is intended for environments (static functions), exit portal and
 * coins (rotating) and easy food and water sphere (waiting).
*/
public class ShaderAnimatorWater : MonoBehaviour
{	
	public float waveFrontSpeed;				// The speed of waves (can be zero)

	// Internal values
	private Renderer rendererComponent;		// Renderer tied to the object
	private Material material;				// Linked material
	private float waveSpeed;				// Wave speed
	private float waveFront;				// Wave Front shader parameter
	private int waveFrontXID;				// Index of the Wave Front shader parameter for x
	private int waveFrontYID;				// Index of the Wave Front shader parameter for y
	
	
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
			// Speed
			waveSpeed = waveFrontSpeed;
			if (waveSpeed < 0.0f) {
				waveSpeed *= -1.0f;
			}
			// Speeds of 1 or more are treated as zero and switch the effect off rather than being
			// capped.
			if (waveSpeed >= 1.0f) {
				waveSpeed = 0.0f;
			}

			// Shader protocol stuff
			waveFrontXID = Shader.PropertyToID("_WaveFrontX");
			waveFrontYID = Shader.PropertyToID("_WaveFrontY");
		} else {
			// Fall-back settings
			waveSpeed = 0.0f;
			waveFrontXID = -1;
			waveFrontYID = -1;
		}

		// Clean the rest of data
		waveFront = 0.0f;
	}
	
	// Run this every frame
	void Update ()
	{
		if ((material != null) && (waveSpeed > 0.0f)) {
			// Increase wave front
			waveFront += waveSpeed * Time.deltaTime;
			// Keeps only the fractional part, so the front cycles through [0, 1) and does not grow
			// without bound.
			waveFront -= (int)waveFront;

			// Update material
			material.SetFloat(waveFrontXID, waveFront);
			// X and Y get the same value, so the flow is always diagonal at equal rates.
			material.SetFloat(waveFrontYID, waveFront);
		}
	}
}
