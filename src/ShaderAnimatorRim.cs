using UnityEngine;

/*
 * This script serves as a shader effect animator.
 * It applies the Rim shader effect on the linked game object.
 * 
 * This script is intended for exit portal.
*/
public class ShaderAnimatorRim : MonoBehaviour
{	
	public float rimGlowSpeed;					// The speed of glow appearance/disappearance (can be zero)
	public float rimDarkDuration = 1.0f;		// The duration of the dark period (between disappearance and appearance)

	// Internal values
	private Renderer rendererComponent;
	private Material material;			// Linked material
	private float glowSpeed;			// Glow appearance/disappearance speed
	private float rimColorOriginalR;	// Red component of the original rim color
	private float rimColorOriginalG;	// Green component of the original rim color
	private float rimColorOriginalB;	// Blue component of the original rim color
	private float rimColorCurrentR;		// Red component of the current rim color
	private float rimColorCurrentG;		// Green component of the current rim color
	private float rimColorCurrentB;		// Blue component of the current rim color
	private int rimColorID;				// Index of the Rim Color shader parameter

	private bool appearing;				// Whether glow is appearing
	private bool disappearing;			// Whether glow is disappearing

	private float darkDuration;			// Time of rim being invisible (between disappearance and appearance)
	private float darkElapsed;			// Elapsed time since dark period started
	
	
	// Constructors, destructors and basic MonoBehaviour methods
	
	// Prepare the internal stuff and some basic settings
	void Awake ()
	{
		Color currentColor = Color.black;

		// Connection to the renderer component
		material = null;
		rendererComponent = GetComponent<Renderer>();	// Always attached
		if (rendererComponent != null) {
			material = rendererComponent.material;
		}

		// Copying user settings
		if (material != null) {
			// Speed
			glowSpeed = rimGlowSpeed;
			if (glowSpeed < 0.0f) {
				glowSpeed *= -1.0f;
			}
			// The speed is capped at 1, so a full fade takes at least one second, because each
			// step removes glowSpeed times the original channel per second.
			if (glowSpeed > 1.0f) {
				glowSpeed = 1.0f;
			}

			// Shader protocol stuff
			rimColorID = Shader.PropertyToID("_RimColor");
			currentColor = material.GetColor(rimColorID);
			rimColorOriginalR = currentColor.r;
			rimColorOriginalG = currentColor.g;
			rimColorOriginalB = currentColor.b;
			rimColorCurrentR = rimColorOriginalR;
			rimColorCurrentG = rimColorOriginalG;
			rimColorCurrentB = rimColorOriginalB;

			// Set the initially desired status
			appearing = false;
			// Starts by dimming from the material's original rim color.
			disappearing = true;

			// Make sure the dark duration is greater or equal zero
			darkDuration = rimDarkDuration;
			if (darkDuration < 0.0f) {
				darkDuration *= -1.0f;
			}
			darkElapsed = 0.0f;
		}
		else {
			// Fall-back settings...
			glowSpeed = 0.0f;
			rimColorID = -1;
			rimColorOriginalR = 0.0f;
			rimColorOriginalG = 0.0f;
			rimColorOriginalB = 0.0f;
			rimColorCurrentR = 0.0f;
			rimColorCurrentG = 0.0f;
			rimColorCurrentB = 0.0f;
			appearing = false;
			disappearing = false;
			darkDuration = 0.0f;
			darkElapsed = 0.0f;
		}
	}
	
	// Run this every frame
	void Update () 
	{
		Color currentColor = Color.black;
		float glowDelta = 0.0f;

		// With zero speed, including when there is no material, the rim stays fixed and the dark
		// timer never runs.
		if (glowSpeed > 0.0f) {
			// Compute how to adjust the glow(even if only in principle)
			if (disappearing) {
				glowDelta = -glowSpeed;
			} else if (appearing) {
				glowDelta = glowSpeed;
			}

			// glowDelta is zero only when neither flag is set, which is the dark period between
			// extinguishing and reappearing.
			if (glowDelta != 0.0f) {
				// In any case, the light still changes
				// Red
				rimColorCurrentR += glowDelta * Time.deltaTime * rimColorOriginalR;
				// The red channel drives state changes here; the check after the blue channel
				// also flips the flags when the original red is zero.
				if (rimColorCurrentR < 0.0f) {
					rimColorCurrentR = 0.0f;
					disappearing = false;	// Extinguished
				}
				// Reaching full brightness immediately starts the next dim phase; there is no hold
				// at full glow.
				if (rimColorCurrentR > rimColorOriginalR) {
					rimColorCurrentR = rimColorOriginalR;
					appearing = false;		// Lightened up
					disappearing = true;	// Ready to fade out again
				}

				// Green
				rimColorCurrentG += glowDelta * Time.deltaTime * rimColorOriginalG;
				if (rimColorCurrentG < 0.0f) {
					rimColorCurrentG = 0.0f;
				}
				if (rimColorCurrentG > rimColorOriginalG) {
					rimColorCurrentG = rimColorOriginalG;
				}

				// Blue
				rimColorCurrentB += glowDelta * Time.deltaTime * rimColorOriginalB;
				if (rimColorCurrentB < 0.0f) {
					rimColorCurrentB = 0.0f;
				}
				if (rimColorCurrentB > rimColorOriginalB) {
					rimColorCurrentB = rimColorOriginalB;
				}

				// All channels extinguished or fully lit
				if (disappearing && rimColorCurrentR <= 0.0f && rimColorCurrentG <= 0.0f && rimColorCurrentB <= 0.0f) {
					disappearing = false;	// Extinguished
				}
				if (appearing && rimColorCurrentR >= rimColorOriginalR && rimColorCurrentG >= rimColorOriginalG && rimColorCurrentB >= rimColorOriginalB) {
					appearing = false;		// Lightened up
					disappearing = true;	// Ready to fade out again
				}

				// Update material
				currentColor = new Color(rimColorCurrentR, rimColorCurrentG, rimColorCurrentB, 1.0f);
				if (material != null) {
					material.SetColor(rimColorID, currentColor);
				}
			} else {
				// Count intermediate states
				darkElapsed += Time.deltaTime;
				// After darkDuration seconds, which may be zero, the rim starts brightening again.
				if (darkElapsed >= darkDuration) {
					// Turn rim on
					darkElapsed = 0.0f;
					appearing = true;
				}
			}
		}
	}
}
