using UnityEngine;
using UnityEngine.UI;

// Represents a UI slide, perhaps containing animated images

public class UISlide : MonoBehaviour {

	/// <summary>
	/// Drag and drop the image prefabs that constitute this UI slide into this array.
	/// </summary>
	public GameObject[] pieceImagePrefabs; 

	/// <summary>
	/// The position offset from the slide's center, for each image.
	/// </summary>
	public Vector2[] pieceOffsets;

	/// <summary>
	/// The position offset speed, for each image.
	/// x and y coordinates control the horizontal and vertical offsets, respectively.
	/// z corresponds to the scale offset per second. Positive values amplify, negative values reduce.
	/// </summary>
	public Vector3[] pieceSpeeds;

	/// <summary>
	/// The fade in speed in alpha units per second. Use 1.0 for no fading.
	/// Large values cause the slide to appear practically instantly, high zero or close to zero values cause it to appear very slowly.
	/// Negative or zero values cause the fade effect not to take place.
	/// </summary>
	public float fadeInSpeed;

	/// <summary>
	/// The fade out speed in alpha units per second, after the slide's duration has elapsed. Use 1.0 for no fading.
	/// Large values cause the slide to disappear practically instantly, high zero or close to zero values cause it to disappear very slowly.
	/// Negative or zero values cause the fade effect not to take place.
	/// </summary>
	public float fadeOutSpeed;

	/// <summary>
	/// The time, in seconds, that this slide exists overall, including fade in and out times but excluding initialization.
	/// </summary>
	public float duration;

	private GameObject interfaceCanvas;
	
	private GameObject[] pieceImageObjects;
	private Image[] pieceImageComponents;

	private bool piecesFadingIn;
	private bool piecesFadingOut;

	private float piecesFadeInSpeed;
	private float piecesFadeOutSpeed;

	private bool created;
	private bool revealed;
	private bool started;
	private bool finished;

	private float noFadeDuration;
	private float noFadeElapsed;
	
	// Awake gets called before Start.

	void Awake () {
		interfaceCanvas = null;

		pieceImageObjects = null;
		pieceImageComponents = null;

		piecesFadingIn = false;
		piecesFadingOut = false;

		// Speeds are copied in Awake, so changing the public fields later has no effect on this
		// instance.
		piecesFadeInSpeed = fadeInSpeed;
		piecesFadeOutSpeed = fadeOutSpeed;
		// A negative fade-out speed is made positive here, while a negative fade-in speed is kept;
		// Reveal treats a fade-in speed of zero or less as meaning no fade.
		if (piecesFadeOutSpeed < 0f) {
			piecesFadeOutSpeed = -1f * piecesFadeOutSpeed;
		}
		
		created = false;
		revealed = false;
		started = false;
		finished = false;

		noFadeDuration = duration;
		noFadeElapsed = 0f;
	}
	
	/// <summary>
	/// Runs only once per instance until Destroy resets it; with behind set, the pieces are
	/// inserted at the start of the canvas children so they draw under what is already there.
	/// </summary>
	public void Create (GameObject newInterfaceCanvas, bool behind = false) {
		GameObject imageObject = null;
		GameObject imageObjectPrefab = null;
		Image imageComponent = null;
		Vector3 auxiliaryPosition = Vector3.one;
		Vector2 auxiliarySizeDelta = Vector2.one;
		Vector3 auxiliaryCall = Vector3.zero;
		Vector2 auxiliaryOffset = Vector2.zero;
		Color imageColor = Color.clear;
		int pieceCount = 0;
		int siblingDecrement = 0;

		if (!created && newInterfaceCanvas != null && pieceImagePrefabs != null
			&& pieceImageObjects == null && pieceImageComponents == null) {

			interfaceCanvas = newInterfaceCanvas;

			pieceCount = pieceImagePrefabs.Length;
			
			if (pieceCount > 0) {
				pieceImageObjects = new GameObject[pieceCount];
				pieceImageComponents = new Image[pieceCount];
				
				for (int i = 0; i < pieceCount; i++) {
					imageObjectPrefab = pieceImagePrefabs[i];
					imageObject = null;
					imageComponent = null;
					if (imageObjectPrefab != null) {
						imageObject = Instantiate(imageObjectPrefab);
						imageComponent = imageObject.GetComponent<Image>();
						if (imageComponent != null) {
							imageObject.transform.SetParent(interfaceCanvas.transform, false);
							
							// If needed, place this GUI slide behind what's already there
							if (behind) {
								// Pieces are placed at sibling indexes 0, 1, 2, and so on, which
								// keeps their own order while putting all of them under older
								// siblings.
								siblingDecrement++;
								imageObject.transform.SetSiblingIndex(siblingDecrement - 1);
							}
							
							if (pieceOffsets != null && pieceOffsets.Length > i) {
								auxiliaryCall = imageObject.transform.localPosition;
								auxiliaryOffset = pieceOffsets[i];
								auxiliaryCall.x += auxiliaryOffset.x;
								auxiliaryCall.y += auxiliaryOffset.y;
								imageObject.transform.localPosition = auxiliaryCall;
							}
							
							imageColor = imageComponent.color;
							// Every piece starts transparent, and Reveal or the fade-in in Update
							// makes it visible.
							imageColor.a = 0f;
							piecesFadingIn = true;
							imageComponent.color = imageColor;
						} 
						else {
							Destroy(imageObject);
							imageObject = null;
						}
					}
					
					// Null entries are kept so that piece i still lines up with pieceOffsets[i]
					// and pieceSpeeds[i].
					pieceImageObjects[i] = imageObject;
					pieceImageComponents[i] = imageComponent;
				} // for
				
				// Success or not, at least this much can be said
				created = true;
			} // if
		}
	}
	
	/// <summary>
	/// Reveal the slide's component pieces for the first time.
	/// This will be necessary if the slide is created behind another.
	/// If both fade in and out are disabled, the slide will appear without a fade while this is executed.
	/// </summary>
	public void Reveal () {
		Image imageComponent = null;
		Color imageColor = Color.white;

		if (created){
			if (!revealed){
				// With a fade-in speed of zero or less, Update would never raise alpha, so the
				// pieces are made opaque here at once.
				if (piecesFadeInSpeed <= 0f && pieceImageComponents != null) {
					for (int i = 0; i < pieceImageComponents.Length; i++) {
						imageComponent = pieceImageComponents[i];
						if (imageComponent != null) {
							imageColor = imageComponent.color;
							imageColor.a = 1f;
							imageComponent.color = imageColor;

							Debug.Log("Debug : UISlide : revealed piece " + i
								+ " of slide to color " + imageComponent.color + ".");
						}
					} // for
					
					piecesFadingIn = false;
				}
				
				revealed = true;
			}
		}
	}
	
	public void Play () {
		if (created && !finished) {
			// Reveal does anything only on its first call, so calling Play again after Pause does
			// not reset the alpha.
			Reveal();

			started = true;
		}
	}
	
	public void Pause () {
		if (created && !finished) {
			started = false;
		}
	}
	
	// Update is called once per frame

	void Update () {
		GameObject pieceGameObject = null;
		Image pieceImageComponent = null;
		bool pieceImageFading = false;
		Color pieceColor = Color.clear;
		float pieceAlpha = 0f;
		Vector3 pieceSpeed = Vector3.zero;
		Vector3 piecePosition = Vector3.zero;
		Vector3 pieceScale = Vector3.one;

		if (started && !finished && pieceImageObjects != null && pieceImageComponents != null) {
			// The phases run in order: fade in, then hold, then fade out; only one branch runs in
			// each frame.
			if (piecesFadingIn) {
				for (int i = 0; i < pieceImageComponents.Length; i++) {
					pieceImageComponent = pieceImageComponents[i];
					if (pieceImageComponent != null) {
						pieceColor = pieceImageComponent.color;
						pieceAlpha = pieceColor.a;
						if (pieceAlpha < 1f) {
							pieceAlpha += piecesFadeInSpeed * Time.deltaTime;
							if (pieceAlpha >= 1f) {
								pieceAlpha = 1f;
							} else {
								pieceImageFading = true;
							}
						}
						pieceColor.a = pieceAlpha;
						pieceImageComponent.color = pieceColor;
					}
				} // for
				
				// The fade-in ends only when every piece reaches alpha 1; at a speed of 0.5 that
				// takes about 2 seconds.
				piecesFadingIn = pieceImageFading;
			} else if (piecesFadingOut) {
				for (int i = 0; i < pieceImageComponents.Length; i++) {
					pieceImageComponent = pieceImageComponents[i];
					if (pieceImageComponent != null) {
						pieceColor = pieceImageComponent.color;
						pieceAlpha = pieceColor.a;
						if (pieceAlpha > 0f) {
							pieceAlpha -= piecesFadeOutSpeed * Time.deltaTime;
							if (pieceAlpha <= 0f) {
								pieceAlpha = 0f;
							} else {
								pieceImageFading = true;
							}
						}
						pieceColor.a = pieceAlpha;
						pieceImageComponent.color = pieceColor;
					}
				} // for
				
				piecesFadingOut = pieceImageFading;
				// The slide finishes only after the fade-out reaches alpha 0; a fade-out speed of
				// 0 skips this phase entirely.
				finished = !piecesFadingOut;
			} else {
				// The hold timer counts only the time after the fade-in, so the actual on-screen
				// time is longer than duration.
				noFadeElapsed += Time.deltaTime;
				if (noFadeElapsed >= noFadeDuration) {
					if (piecesFadeOutSpeed > 0f){
						piecesFadingOut = true;
					} else {
						finished = true;
					}
				}
			}

			if (pieceSpeeds != null) {
				for (int i = 0; i < pieceImageObjects.Length; i++) {
					pieceGameObject = pieceImageObjects[i];
					
					// Movement and scaling go on in every phase, during the fades as well; z
					// scales all three axes by the same amount, so a value of -0.1 shrinks a piece
					// by 0.1 each second.
					if (pieceGameObject != null && pieceSpeeds.Length > i) {
						pieceSpeed = pieceSpeeds[i];

						// Piece displacement / translation
						piecePosition = pieceGameObject.transform.localPosition;
						piecePosition.x += pieceSpeed.x * Time.deltaTime;
						piecePosition.y += pieceSpeed.y * Time.deltaTime;
						pieceGameObject.transform.localPosition = piecePosition;

						// Piece zooming (by stretching in each of the three dimensions)
						pieceScale = pieceGameObject.transform.localScale;
						pieceScale.x += pieceSpeed.z * Time.deltaTime;
						pieceScale.y += pieceSpeed.z * Time.deltaTime;
						pieceScale.z += pieceSpeed.z * Time.deltaTime;
						pieceGameObject.transform.localScale = pieceScale;
					}
				} // for
			}
		} // if
	}
	
	/// <summary>
	/// Retrieve whether this slide has finished creating all of its pieces.
	/// </summary>
	public bool CurrentlyCreated () {
		return created;
	}

	/// <summary>
	/// Retrieve whether this slide has its pieces currently fading in.
	/// </summary>
	public bool CurrentlyFadingIn () {
		return piecesFadingIn;
	}

	/// <summary>
	/// Retrieve whether this slide has its pieces currently fading out.
	/// </summary>
	public bool CurrentlyFadingOut () {
		return piecesFadingOut;
	}
	
	/// <summary>
	/// Retrieve whether this slide has already started.
	/// </summary>
	public bool CurrentlyStarted () {
		return started;
	}
	
	/// <summary>
	/// Retrieve whether this slide has already finished.
	/// </summary>
	public bool CurrentlyFinished () {
		return finished;
	}
	
	/// <summary>
	/// Destroy this slide and any component pieces it has.
	/// Removes the pieces from the scene.
	/// </summary>
	public void Destroy () {
		// The whole state is reset here, so Create can build the pieces again later.
		if (pieceImageComponents != null) {
			for (int i = 0; i < pieceImageComponents.Length; i++) {
				pieceImageComponents[i] = null;
			}
			pieceImageComponents = null;
		}
		
		if (pieceImageObjects != null) {
			for (int i = 0; i < pieceImageObjects.Length; i++) {
				Destroy (pieceImageObjects[i]);
				pieceImageObjects[i] = null;
			}
			pieceImageObjects = null;
		}

		created = false;
		revealed = false;
		started = false;
		finished = false;

		interfaceCanvas = null;

		piecesFadingIn = false;
		piecesFadingOut = false;

		noFadeElapsed = 0f;
	}
}
