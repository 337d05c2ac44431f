using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents a UI slideshow, with support for audio.
/// </summary>
public class UISlideShow : MonoBehaviour {

	/// <summary> Prefabs for the slides in the slideshow (often one prefab per slide) </summary>
	public GameObject[] slidePrefabs;

	/// <summary>
	/// The audio source channel that is used to play each slideshow-associated audio clip.
	/// Association is by index.
	/// </summary>
	public int[] audioChannelIndexes;

	/// <summary> Prefab for an audio source object (used to play audio associated with a slide) </summary>
	public GameObject audioSourcePrefab;
	
	/// <summary> 
	/// Audio clips associated with slides.
	/// Association is by index (first clip for first slide, second clip for second slide...)
	/// </summary>
	public AudioClip[] audioClips;
	
	/// <summary>
	/// The delays, in seconds from the start of the slideshow, before each slideshow-associated audio clip starts.
	/// Association is by index.
	/// </summary>
	public float[] audioClipDelays;

	private GameObject interfaceCanvas;

	private GameObject[] slideObjects;
	private UISlide[] slideComponents;
	
	private GameObject[] audioSourceObjects;
	private AudioSource[] audioSourceComponents;

	private bool loaded;
	private bool started;
	private bool finished;

	private float secondsElapsed;

	private int slideIndexFront;
	private int slideIndexBack;

	private UISlide slideComponentFront;
	private UISlide slideComponentBack;

	// Awake gets called before Start.

	void Awake () {
		int numberOfAudioSources = -1;
		GameObject audioSourceObject = null;
		AudioSource audioSourceComponent = null;

		interfaceCanvas = null;

		slideObjects = null;
		slideComponents = null;
		
		audioSourceObjects = null;
		audioSourceComponents = null;
		
		loaded = false;
		started = false;
		finished = false;
		
		secondsElapsed = 0f;
		
		slideIndexFront = -1;
		slideIndexBack = -1;
		
		slideComponentFront = null;
		slideComponentBack = null;
		
		// Look through audioChannelIndexes, looking for the highest channel index.
		// Create an audio source for each channel index 
		if (audioChannelIndexes != null && audioSourcePrefab != null) {
			for (int i = 0; i < audioChannelIndexes.Length; i++) {
				if (audioChannelIndexes[i] > numberOfAudioSources 
					|| numberOfAudioSources == -1) {
					
					numberOfAudioSources = audioChannelIndexes[i];
				}
			}
			
			if (numberOfAudioSources != -1) {
				// Channels are based on an array, so channel index 0 means array index 0.
				// If we have a channel index 5, we need six sources (indices 0 to 5).
				numberOfAudioSources++;
				
				// Create an audio source object and an audio source component for each channel index
				
				audioSourceObjects = new GameObject[numberOfAudioSources];
				audioSourceComponents = new AudioSource[numberOfAudioSources];
				
				for (int i = 0; i < numberOfAudioSources; i++) {
					audioSourceObject = Instantiate(audioSourcePrefab, Vector3.zero, 
						Quaternion.identity) as GameObject;
					
					audioSourceObjects[i] = audioSourceObject;
					
					audioSourceComponent = audioSourceObject.GetComponent<AudioSource>();
					audioSourceComponents[i] = audioSourceComponent;
				}
			}
		}
	}

	/// <summary>
	/// allSlides creates every slide at once, while otherwise only the first one that works is
	/// created and the rest are created later in Update.
	/// </summary>
	public void Load (GameObject newInterfaceCanvas, bool allSlides) {
		int count = 0;
		GameObject prefabComponent = null;
		GameObject standbySlideObject = null;
		UISlide standbyUISlideComponent = null;
		bool successfulCreationSoFar = false;

		if (!loaded && slidePrefabs != null && slideObjects == null && slideComponents == null
			&& newInterfaceCanvas != null) {

			interfaceCanvas = newInterfaceCanvas;

			count = slidePrefabs.Length;
			
			if (count > 0) {
				// Create the slide objects, get the slide components
				
				slideObjects = new GameObject[count];
				slideComponents = new UISlide[count];
				
				for (int i = 0; i < count; i++) {
					prefabComponent = slidePrefabs[i];
					if (prefabComponent != null) {
						standbySlideObject = Instantiate(prefabComponent);
						standbyUISlideComponent = standbySlideObject.GetComponent<UISlide>();
						if (standbyUISlideComponent != null) {
							// A single valid prefab is enough to go on; null entries are kept so
							// that slide indexes still match slidePrefabs.
							successfulCreationSoFar = true;
						} else {
							Destroy(standbySlideObject);
							standbySlideObject = null;
						}
					}
					
					slideObjects[i] = standbySlideObject;
					slideComponents[i] = standbyUISlideComponent;

					standbySlideObject = null;
					standbyUISlideComponent = null;
				} // for

				if (!successfulCreationSoFar) {
					// The arrays are dropped without destroying their entries, because every entry
					// is already null at this point.
					slideObjects = null;
					slideComponents = null;
					return;
				}
				else {
					successfulCreationSoFar = false;

					if (allSlides){
						// Slides are created from last to first, so each later slide ends up lower
						// among the canvas children and drawn behind earlier ones; the loop ends
						// with the lowest index at the front and the next one at the back.
						for (int i = count; i > 0; i--) {
							standbyUISlideComponent = slideComponents[i - 1];
							if (standbyUISlideComponent != null) {
								standbyUISlideComponent.Create(interfaceCanvas);
								if (standbyUISlideComponent.CurrentlyCreated()) {
									successfulCreationSoFar = true;

									if (slideIndexFront == -1) {
										slideIndexFront = i - 1;
										slideComponentFront = standbyUISlideComponent;
									} else {
										slideIndexBack = slideIndexFront;
										slideComponentBack = slideComponentFront;

										slideIndexFront = i - 1;
										slideComponentFront = standbyUISlideComponent;
									}
									
									Debug.Log("Debug : UISlideShow : at load, slideIndexFront became " 
										+ slideIndexFront + ".");
								} else {
									standbyUISlideComponent.Destroy();
									slideComponents[i - 1] = null;
									standbySlideObject = slideObjects[i - 1];
									Destroy(standbySlideObject);
									slideObjects[i - 1] = null;
								}
							}
						} // for
					} else {
						for (int i = 0; i < count; i++) {
							standbyUISlideComponent = slideComponents[i];
							if (standbyUISlideComponent != null) {
								standbyUISlideComponent.Create(interfaceCanvas);
								if (standbyUISlideComponent.CurrentlyCreated()) {
									successfulCreationSoFar = true;
									slideIndexFront = i;
									slideComponentFront = standbyUISlideComponent;

									break;
								} else {
									standbyUISlideComponent.Destroy();
									slideComponents[i] = null;
									standbySlideObject = slideObjects[i];
									Destroy(standbySlideObject);
									slideObjects[i] = null;
								}
							}
						} // for
					} // else

					loaded = successfulCreationSoFar;
					if (!loaded){
						// If no slide could create its pieces, everything is torn down and loaded
						// stays false.
						Clear();
					}
				} // else
			} // if
		} // if
	}

	/// <summary>
	/// Audio sources are only stopped here, never destroyed, so they can be used again after
	/// another Load.
	/// </summary>
	public void Clear(){
		UISlide slideComponent = null;
		GameObject slideObject = null;
		AudioSource audioSourceComponent = null;

		if (slideComponents != null) {
			for (int i = 0; i < slideComponents.Length; i++) {
				slideComponent = slideComponents[i];
				if (slideComponent != null) {
					slideComponent.Destroy();
					slideComponents[i] = null;
				}
			} // for
			slideComponents = null;
		} // if

		if (slideObjects != null) {
			for (int i = 0; i < slideObjects.Length; i++) {
				slideObject = slideObjects[i];
				if (slideObject != null) {
					Destroy(slideObject);
					slideObjects[i] = null;
				}
			} // for
			slideObjects = null;
		} // if

		slideIndexFront = -1;
		slideIndexBack = -1;
		slideComponentFront = null;
		slideComponentBack = null;

		loaded = false;
		started = false;
		finished = false;
		secondsElapsed = 0f;

		if (audioSourceComponents != null) {
			for (int i = 0; i < audioSourceComponents.Length; i++) {
				audioSourceComponent = audioSourceComponents[i];
				if (audioSourceComponent != null && audioSourceComponent.isPlaying) {
					audioSourceComponent.Stop();
				}
			}
		}

		interfaceCanvas = null;
	}

	public void Play () {
		UISlide slideComponent = null;

		// Unlike Play, there is no pause here, so once started stays true it can only be reset by
		// Clear.
		if (loaded && !started && slideComponentFront != null) {
			slideComponentFront.Play();
			started = slideComponentFront.CurrentlyStarted();
		}
	}

	// Update is called once per frame

	void Update () {
		UISlide slideComponent = null;
		GameObject slideObject = null;
		float elapsedTime = 0f;
		AudioClip audioClip = null;
		float elapsedTimeTolerance = 0f;
		int channelIndex = -1;
		AudioSource audioSourceComponent = null;

		if (started && !finished) {
 			// One or more generic detectors to interrupt the slideshow.
			if (Input.GetMouseButtonDown(0)) {
				// Clear resets the flags, and they are set again at once so the show reads as
				// loaded and finished rather than as never loaded.
				Clear();
				loaded = true;
				started = true;
				finished = true;
			}

			if (!finished && slideComponentFront != null) {
				// If the back slide hasn't been created yet (as determined by previous iterations), 
				// but the front slide is finished fading in, then we can start searching for it again.
				if (!slideComponentFront.CurrentlyFadingIn()) {
					if (slideComponentBack == null && slideIndexFront > -1) {
						if (slideComponents != null) {
							for (int i = slideIndexFront + 1; i < slideComponents.Length; i++) {
								slideComponent = slideComponents[i];
								if (slideComponent != null) {
									slideComponent.Create(interfaceCanvas, true);
									if (slideComponent.CurrentlyCreated()) { 
										slideIndexBack = i;
										slideComponentBack = slideComponent;

										break;
									} else {
										slideComponent.Destroy();
										slideComponents[i] = null;
										if (slideObjects != null && slideObjects.Length > i) {
											slideObject = slideObjects[i];
											if (slideObject != null) {
												Destroy(slideObject);
												slideObjects[i] = null;
											}
										}
									}
								}
							} // for
						}
					}

					if (slideComponentBack != null) {
						Debug.Log("Debug : UISlideShow : requesting revelation of slide " + slideIndexBack + ".");
						// Reveal does nothing after its first call, so calling it in every frame
						// is harmless.
						slideComponentBack.Reveal();
					}
				}

				// The same frame that destroys the front slide promotes the back slide and plays
				// it, so there is no gap between slides.
				if (slideComponentFront.CurrentlyFinished()) {
					slideComponentFront.Destroy();

					if (slideComponents != null && slideIndexFront > -1 
						&& slideIndexFront < slideComponents.Length) {

						slideComponents[slideIndexFront] = null;
					}

					if (slideObjects != null && slideIndexFront > -1 
						&& slideIndexFront < slideObjects.Length) {

						slideObject = slideObjects[slideIndexFront];
						if (slideObject != null) {
							Destroy(slideObject);
							slideObjects[slideIndexFront] = null;
						}
					}

					if (slideComponentBack != null) {
						slideIndexFront = slideIndexBack;
						slideComponentFront = slideComponentBack;
						slideIndexBack = -1;
						slideComponentBack = null;

						slideComponentFront.Play();
					} else {
						finished = true;
					}
				}
			} // if

			if (!finished && audioClips != null) {
				// Audio time counts only frames while the show is playing, and a click stops this
				// because it marks the show finished.
				elapsedTime = secondsElapsed;
				secondsElapsed += Time.deltaTime;
				
				for (int i = 0; i < audioClips.Length; i++) {
					audioClip = audioClips[i];
					
					if (audioClip != null) {
						elapsedTimeTolerance = 0f;
						if (audioClipDelays != null && audioClipDelays.Length > i) {
							elapsedTimeTolerance = audioClipDelays[i];
						}
						
						if (elapsedTime <= elapsedTimeTolerance && 
							secondsElapsed > elapsedTimeTolerance) {
							
							channelIndex = -1;
							if (audioChannelIndexes != null && audioChannelIndexes.Length > i) {
								channelIndex = audioChannelIndexes[i];
							}
							
							if (audioSourceComponents != null && channelIndex > -1 
								&& channelIndex < audioSourceComponents.Length) {
								
								// audioSourceComponent is not reset between clips, so a clip with
								// an invalid channel may play on the source found for an earlier
								// clip in the same frame.
								audioSourceComponent = audioSourceComponents[channelIndex];
							}
							
							PlayAudioClip(audioClip, audioSourceComponent);
						}
					}
				} // for
			}
		} // if
	}

	/// <summary>
	/// Plays the specified audio clip through the specified audio source component.
	/// </summary>
	private void PlayAudioClip (AudioClip audioClip, 
		AudioSource audioSource) {
		
		if (audioSource != null && audioClip != null) {
			if (audioSource.isPlaying) {
				audioSource.Stop();
			}
			
			audioSource.clip = audioClip;		
			audioSource.Play();
		}
	}
	
	/// <summary>
	/// Retrieve whether this slideshow has been loaded into a UI canvas.
	/// </summary>
	public bool CurrentlyLoaded () {
		return loaded;
	}
	
	/// <summary>
	/// Retrieve whether this slideshow has already started.
	/// </summary>
	public bool CurrentlyStarted () {
		return started;
	}
	
	/// <summary>
	/// Retrieve whether this slideshow has finished.
	/// </summary>
	public bool CurrentlyFinished () {
		return finished;
	}
}
