using UnityEngine;

/*
 * This script serves as a shader effect animator.
 * It applies the Circle Wave shader effect on the linked game object.
 * 
 * When triggered, the shader will add another wave that will substitute
 * the original object.
 * 
 * This script is intended for internal parts of environment tiles.
*/
public class ShaderAnimatorCircleWaveTrans : MonoBehaviour
{	
	public int maxTotalWaves = 4;				// The total number of waves
	public float waveFrontSpeed;				// The speed of waves (can be zero)
	public int transformationWaveSkip;			// The number of waves to do transforming

	// Internal values
	private Material material;		// Linked material
	private Renderer rendererComponent;
	private float waveSpeed;		// Wave speed
	private int maxWaves;			// Maximum total waves
	private int waveFrontID;		// Index of the Wave Front shader parameter
	private int waveLengthID;		// Index of the Wave Length shader parameter
	private int transformingID;		// Index of the Transforming shader parameter
	private float waveFront;		// Wave Front shader parameter
	private float waveLength;		// Wave Length shader parameter
	private float waves;			// Number of performed waves
	private int entireWaves;		// Number of whole waves

	private bool triggered;			// Whether the transformation was initiated
	private int triggerWave;		// The wave number to trigger transformation on
	private int triggerWaveSkip;	// Copy of the Transformation Wave Skip to make sure it is positive and not too large
	private TransformationController transformerComponent;
	private bool finished;			// Whether the pair of waves has reached its completion
	
	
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
			
			// Limit
			maxWaves = maxTotalWaves;
			if (maxWaves < 1) {
				maxWaves = 1;
			}

			// Wave skipping
			triggerWaveSkip = transformationWaveSkip;
			// Caps the skip at maxWaves so the extended wave limit in TriggerTransformation stays
			// at least maxWaves + 1.
			if (triggerWaveSkip > maxWaves) {
				triggerWaveSkip = maxWaves;
			}

			// Shader protocol stuff
			waveFrontID = Shader.PropertyToID("_WaveFront");
			waveLengthID = Shader.PropertyToID("_WaveLength");
			transformingID = Shader.PropertyToID("_Transforming");
			waveFront = material.GetFloat(waveFrontID);
			waveLength = material.GetFloat(waveLengthID);
			// The initial wave count is derived here so that a trigger before the first Update
			// still has an entireWaves value.
			if (waveLength > 0.0f) {
				waves = waveFront / waveLength;
				entireWaves = (int)waves;
			} else {
				waves = 0.0f;
				entireWaves = 0;
			}
		} else {
			// Fall-back settings
			waveSpeed = 0.0f;
			maxWaves = 1;
			waveFrontID = -1;
			waveLengthID = -1;
			transformingID = -1;
			waveFront = 0.0f;
			waveLength = 0.0f;
			waves = 0.0f;
			entireWaves = 0;
		}

		// Assume the waves have not been prepared for transformation
		triggered = false;
		triggerWave = 0;
		transformerComponent = null;
		finished = false;
	}
	
	// Run this every frame
	void Update ()
	{
		float remainingWaves = 0.0f;

		if ((material != null) && (waveLength > 0.0f)) {
			// Increase wave front
			waveFront += waveSpeed * Time.deltaTime;

			// Calculate number of waves done: make sure it is at most the maximum
			waves = waveFront / waveLength;
			entireWaves = (int)waves;
			// Passing the limit keeps the front pinned near the end and also marks completion of a
			// triggered transformation.
			if (entireWaves > maxWaves) {
				remainingWaves = waves - entireWaves;
				waveFront = maxWaves * waveLength + remainingWaves;

				// Signal the transformer to replace this object
				if (triggered && !finished && (transformerComponent != null)) {
					finished = true;
					transformerComponent.RequestReplacement();
				}
			}
			
			// Update material
			material.SetFloat(waveFrontID, waveFront);
		}
	}
	
	// Trigger the second wave and plan when to turn transformation on
	public void TriggerTransformation() 
	{
		// Later calls are ignored, so both the wave plan and the limit extension happen once.
		if (!triggered) {
			triggered = true;
			// Example: with entireWaves 3 and skip 1, the transformation starts at wave 3; results
			// below 1 are raised to 1.
			triggerWave = entireWaves - triggerWaveSkip + 1;
			if (triggerWave < 1) {
				triggerWave = 1;
			}
			// Extends the limit to fit the second wave set: with max 4 and skip 1, it becomes 8.
			maxWaves = 2 * maxWaves - triggerWaveSkip + 1;

			// Signal the shader to turn transformation on...
			material.SetFloat (transformingID, (float)triggerWave);
		}
	}
	
	// Set up the Transformer component
	public void SetTransformerComponent(TransformationController newTransformerComponent) 
	{
		transformerComponent = newTransformerComponent;
	}
}
