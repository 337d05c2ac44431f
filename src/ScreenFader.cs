using UnityEngine;

/*
 * This script simulates the functionality of the iPhone fader.
 * This creates a box that covers the entire screen that is black,
 * then fades it in and out.
*/
public class ScreenFader : MonoBehaviour
{
	
	public float fadeSpeed = 1.5f;		// Fading speed in seconds

	// Internal values
	private float originalFadeSpeed;
	private float effectiveFadeSpeed;
	private bool fadingIn, fadingOut;
	private bool fadeHappening;
	private GUITexture textureComponent;

	// Perform initialization tasks before the first frame
	void Awake ()
	{
		// Fetch the original fade parameters
		originalFadeSpeed = fadeSpeed;
		// A zero or negative speed would freeze the fade forever, so it falls back to 0.1 per
		// second.
		if (originalFadeSpeed <= 0.0f) {
			originalFadeSpeed = 0.1f;
		}
		effectiveFadeSpeed = originalFadeSpeed;
		fadingIn = false;
		fadeHappening = false;

		// Fetch the controlled components
		textureComponent = gameObject.GetComponent<GUITexture>();

		// Initialize parameters
		if (textureComponent != null) {
			// Set the size and location of the texture to be the screen
			textureComponent.pixelInset = new Rect (0, 0, Screen.width, Screen.height);
		}
	}

	// Process behaviors for current frame
	void Update ()
	{
		if ((fadeHappening) && (textureComponent != null)) {
			// Fade the texture in or out at the defined speed
			if (fadingIn) {
				// Lerping from the current color each frame gives an easing curve, not a linear
				// fade; at speed 1.5 and 60 fps about 2.5 percent of the remaining alpha goes per
				// frame.
				textureComponent.color = Color.Lerp(textureComponent.color, Color.clear, effectiveFadeSpeed * Time.deltaTime);

				// Deactivate the component after we are finished fading in
				if (textureComponent.color.a < 0.15f) {
					textureComponent.color = Color.clear;
					textureComponent.enabled = false;
					fadeHappening = false;
				}
			} else if (fadingOut) {
				textureComponent.color = Color.Lerp(textureComponent.color, Color.black, effectiveFadeSpeed * Time.deltaTime);

				// End the fade-out immediately once it reaches completion
				// so that the object does not block other controls
				if (textureComponent.color.a > 0.85f) {
					textureComponent.color = Color.black;
					// The texture stays enabled after fading out, so the screen stays black until
					// FadeIn is called.
					fadeHappening = false;
				}
			}		
		}
	}

	// Toggle whether the fade is in or not,
	// using a custom fade speed if specified (or greater than zero)
	public void FadeIn (float customFadeSpeed=0.0f)
	{
		fadingOut = false;
		fadingIn = true;
		fadeHappening = true;
		// A zero or negative custom speed means the speed captured in Awake, not the current field
		// value.
		if (customFadeSpeed > 0.0f) {
			effectiveFadeSpeed = customFadeSpeed;
		} else {
			effectiveFadeSpeed = originalFadeSpeed;
		}
	}

	// Toggle whether the fade is out or not,
	// using a custom fade speed if specified (or greater than zero)
	public void FadeOut (float customFadeSpeed=0.0f) 
	{
		fadingIn = false;
		fadingOut = true;
		fadeHappening = true;
		// Throws if no GUITexture was found in Awake, unlike Update and FadeIn, which tolerate a
		// missing texture.
		textureComponent.enabled = true;
		if (customFadeSpeed > 0.0f) {
			effectiveFadeSpeed = customFadeSpeed;
		} else {
			effectiveFadeSpeed = originalFadeSpeed;
		}
	}

	// Check whether the fade-in has completed
	// (used by the scene changer mechanism in the menus)
	public bool FadeInOver() 
	{
		// True only once a fade-in has finished; before any fade both flags are false and this
		// returns false.
		if ((fadingIn == true) && (fadeHappening == false)) {
			return true;
		} else {
			return false;
		}
	}

	// Check whether the fade-out has completed
	// (used by the scene changer mechanism in the menus)
	public bool FadeOutOver() 
	{
		if ((fadingOut == true) && (fadeHappening == false)) {
			return true;
		} else {
			return false;
		}
	}

	// Check whether the fade-in occurs right now
	public bool FadingIn ()
	{
		if ((fadingIn == true) && (fadeHappening == true)) {
			return true;
		} else {
			return false;
		}
	}

	// Check whether the fade-out occurs right now
	public bool FadingOut ()
	{
		if ((fadingOut == true) && (fadeHappening == true)) {
			return true;
		} else {
			return false;
		}
	}
}
