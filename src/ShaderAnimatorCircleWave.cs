using UnityEngine;

/*
 * This script serves as a passive shader effect animator.
 * It applies the Circle Wave shader effect on the linked game object
 * for a specified number of times.
 * 
 * This script is intended for environments (static functions),
 * coins (rotating) and easy food (waiting).
*/
public class ShaderAnimatorCircleWave : MonoBehaviour
{	
	public int maxTotalWaves = 4;				// The total number of waves
	public float waveFrontSpeed;				// The speed of waves (can be zero)

	// Internal values
	private Material material;		// Linked material
	private Renderer rendererComponent;
	private float waveSpeed;		// Wave speed
	private int maxWaves;			// Maximum total waves
	private int waveFrontID;		// Index of the Wave Front shader parameter
	private int waveLengthID;		// Index of the Wave Length shader parameter
	private float waveFront;		// Wave Front shader parameter
	private float waveLength;		// Wave Length shader parameter
	
	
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
			// Negative speeds are mirrored, so the wave only ever moves outward.
			if (waveSpeed < 0.0f) {
				waveSpeed *= -1.0f;
			}
			
			// Limit
			maxWaves = maxTotalWaves;
			// At least one wave is always allowed.
			if (maxWaves < 1) {
				maxWaves = 1;
			}

			// Shader protocol stuff
			waveFrontID = Shader.PropertyToID("_WaveFront");
			waveLengthID = Shader.PropertyToID("_WaveLength");
			waveFront = material.GetFloat(waveFrontID);
			waveLength = material.GetFloat(waveLengthID);
		} else {
			// Fall-back settings
			waveSpeed = 0.0f;
			maxWaves = 1;
			waveFrontID = -1;
			waveLengthID = -1;
			waveFront = 0.0f;
			waveLength = 0.0f;
		}
	}
	
	// Run this every frame
	void Update ()
	{
		float waves = 0.0f;
		int heuristicWaves = 0;
		float remainingWaves = 0.0f;

		// A zero or negative wave length from the material disables animation and avoids dividing
		// by zero.
		if ((material != null) && (waveLength > 0.0f)) {
			// Increase wave front
			waveFront += waveSpeed * Time.deltaTime;

			// Calculate number of waves done: make sure it is at most the maximum
			waves = waveFront / waveLength;
			heuristicWaves = (int)waves;
			// The clamp applies only once the whole-wave count passes maxWaves, so the front runs
			// up to maxWaves+1 lengths before being pulled back.
			if (heuristicWaves > maxWaves) {
				remainingWaves = waves - heuristicWaves;
				// The remainder is a fraction of a wave but is added as a distance. With length 2,
				// max 4 and waves 5.5, the front becomes 8 + 0.5 = 8.5, not 9.
				waveFront = maxWaves * waveLength + remainingWaves;
			}

			// Update material
			material.SetFloat(waveFrontID, waveFront);
		}
	}
}
