using UnityEngine;

/// <summary>
/// Represents a GUI slideshow, with support for audio.
/// </summary>
public class GUISlideShow : MonoBehaviour {
	
	/// <summary> Prefabs for the slides in the slideshow (often one prefab per slide) </summary>
	public GameObject[] slideObjectModels;

	/// <summary> Prefab for an audio source object (used to play audio associated with a slide) </summary>
	public GameObject audioSourceModel;

	/// <summary> 
	/// Audio clips associated with slides.
	/// Association is by index (first clip for first slide, second clip for second slide...)
	/// </summary>
	public AudioClip[] audioClips;

	/// <summary>
	/// The delays, in seconds from the start of the slideshow, before each slideshow-associated audio clip starts to play. 
	/// Association is by index.
	/// </summary>
	public float[] audioClipDelays;
	
	/// <summary>
	/// The audio source channel that is used to play each slideshow-associated audio clip. 
	/// Association is by index.
	/// </summary>
	public int[] audioChannelIndexes;

	private int slideIndexFront;
	private int slideIndexBack;
	
	private GameObject slideObjectFront;
	private GameObject slideObjectBack;
	
	private GUISlide slideComponentFront;
	private GUISlide slideComponentBack;

	private float depthFrontImage;
	private float depthFrontText;
	private float depthBackImage;
	private float depthBackText;
	
	private bool created;
	private bool started;
	private bool finished;

	private int screenProportionMode;

	private GameObject[] audioSourceObjects;
	private AudioSource[] audioSourceComponents;
	
	private float secondsElapsed;

	// Awake gets called before Start.

	void Awake () {
		// -1 means no channel index has been seen yet; the loop keeps the highest value, so
		// indexes {2, 0, 5} give 5 and then six sources.
		int numberOfAudioSources = -1;
		GameObject audioSourceObject = null;
		AudioSource audioSourceComponent = null;

		slideIndexFront = -1;
		slideIndexBack = -1;

		slideObjectFront = null;
		slideObjectBack = null;

		slideComponentFront = null;
		slideComponentBack = null;

		// Define depths for the GUI elements
		
		depthFrontImage = DisplayDepthManager.GetElementDepth(7); // Seven
		// Text sits 0.1 above its slide's image depth, so the front and back slides each keep
		// their image and text in a fixed order.
		depthFrontText = depthFrontImage + 0.1f;
		depthBackImage = DisplayDepthManager.GetElementDepth(6); // Six
		depthBackText = depthBackImage + 0.1f;
		
		created = false;
		started = false;
		finished = false;

		// Start with the default screen proportion mode
		screenProportionMode = 0;

		audioSourceObjects = null;
		audioSourceComponents = null;
		
		// Look through audioChannelIndexes, looking for the highest channel index.
		// Create an audio source for each channel index 
		if (audioChannelIndexes != null && audioSourceModel != null) {
			for (int i = 0; i < audioChannelIndexes.Length; i++) {
				// The -1 check lets a first value below -1 still be taken; if every index is
				// negative the highest stays negative, the count after the increment is zero or
				// less, and a negative count would throw when the arrays are allocated.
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
					// Every channel from 0 up to the highest gets a source, even channels no clip
					// uses, so a clip's channel number can index the array directly.
					audioSourceObject = Instantiate(audioSourceModel, Vector3.zero, 
						Quaternion.identity) as GameObject;
					
					audioSourceObjects[i] = audioSourceObject;
				
					// Stays null if the prefab carries no AudioSource; PlayAudioClip then skips
					// any clip sent to that channel.
					audioSourceComponent = audioSourceObject.GetComponent<AudioSource>();
					audioSourceComponents[i] = audioSourceComponent;
				}
			}
		}

		secondsElapsed = 0f;
	}
	
	/// <summary>
	/// Play the slideshow with the specified screen proportion mode.
	/// The standard screen proportion mode is Screen3DSize.SCREEN_PROPORTION_4x3.
	/// The wide screen proportion mode, Screen3DSize.SCREEN_PROPORTION_16X9, may make piece proportions strange.
	/// This can be used to test the pieces scaling mechanism.
	/// </summary>
	public void Play (int newScreenProportionMode) {
		// Starts at -1 so the first search begins at prefab index 0; the same counter carries on
		// into the back-slide search, so the back slide is always a later prefab than the front
		// one.
		int candidateIndex = -1;
		bool exhausted = false;
		GameObject candidatePrefab = null;
		Vector3 auxiliaryPosition = Vector3.zero;
		Vector3 auxiliaryRotation = Vector3.zero;

		// Creation runs only once; later calls only go on to resume playback of the front slide.
		if (!created && slideObjectModels != null) {
			// Create the first perspective slide that doesn't have errors
			
			screenProportionMode = newScreenProportionMode;
			
			// Prefabs that are null or have no GUISlide are skipped until one works or the array
			// runs out.
			while (slideComponentFront == null && !exhausted) {
				// Get the prefab object for the next perspective slide (if there is one)
				candidatePrefab = null;
				for (int i = candidateIndex + 1; i < slideObjectModels.Length; i++) {
					candidatePrefab = slideObjectModels[i];
					if (candidatePrefab != null) {
						candidateIndex = i;
						break;
					}
				} // for
				
				// If we couldn't determine a viable candidate, we're out
				if (candidatePrefab == null) {
					// No non-null prefab is left, so nothing is created and created stays false.
					return;
				}
				
				// Create a test instance of the candidate object and get its slide component
				
				slideObjectFront = Instantiate(candidatePrefab, Vector3.zero, Quaternion.identity) as GameObject;
				slideComponentFront = slideObjectFront.GetComponent<GUISlide>();
				if (slideComponentFront != null) {
					slideComponentFront.Create(depthFrontImage, 
						depthFrontText, 
						screenProportionMode);
					slideIndexFront = candidateIndex;
					created = true;
					
					slideComponentFront.Play();
					if (slideComponentFront.CurrentlyStarted()) {
						started = true;
					}
					
				}
				else {
					// Destroy the prefab instance, we won't be using this. Continue with another candidate.
					Destroy(slideObjectFront);
					slideObjectFront = null;
					// A rejected last prefab ends the search here, since the for loop cannot set
					// candidateIndex any higher.
					if (candidateIndex == slideObjectModels.Length - 1) {
						exhausted = true;
					}
				}
			} // while
			
			// If we didn't create anything, there's nothing to play and we're out
			if (!created) {
				return;
			}
			
			//////////////////////////////
			
			// Create the second perspective slide that doesn't have errors
			
			// Get the prefab object for the next perspective slide (if there is one)
			candidatePrefab = null;
			// exhausted may already be true from the front search, and then no back slide is
			// looked for.
			while (slideComponentBack == null && !exhausted) {
				candidatePrefab = null;
				for (int i = candidateIndex + 1; i < slideObjectModels.Length; i++) {
					candidatePrefab = slideObjectModels[i];
					if (candidatePrefab != null) {
						candidateIndex = i;
						break;
					}
				} // for
				
				// If we couldn't determine a viable candidate, we're out
				if (candidatePrefab == null) {
					// Returning here skips the resume step below, which is harmless because the
					// front slide was already played above.
					return;
				}
				
				// Create a test instance of the candidate object and get its slide component
				
				slideObjectBack = Instantiate(candidatePrefab, Vector3.zero, Quaternion.identity) as GameObject;
				slideComponentBack = slideObjectBack.GetComponent<GUISlide>();
				if (slideComponentBack != null) {
					// Create the slide only if no other is currently fading in
					if (!slideComponentFront.CurrentlyFadingIn()) {
						slideComponentBack.Create(depthBackImage, 
							depthBackText, 
							screenProportionMode);
					}
					slideIndexBack = candidateIndex;

				}
				else {
					// Destroy the prefab instance, we won't be using this. Continue with another candidate.
					Destroy(slideObjectBack);
					slideObjectBack = null;
					if (candidateIndex == slideObjectModels.Length - 1) {
						exhausted = true;
					}
				}
			} // while
			
		} // if

		// Resumes a slide that was paused or whose first Play did not report as started.
		if (created && !started && !finished && slideComponentFront != null){
			slideComponentFront.Play();
			if (slideComponentFront.CurrentlyStarted()) {
				started = true;
			}
		} // if
	}
	
	/// <summary>
	/// normalFlow is false when the show was interrupted by a click; in that case, with audio clips
	/// set, the show finishes instead of moving to the next slide.
	/// </summary>
	private void AdvanceSlide(bool normalFlow) {
		int candidateIndex = -1;
		bool exhausted = false;
		GameObject candidatePrefab = null;
		AudioSource audioSourceComponent = null;

		if (created) {
			if (slideComponentFront != null) {
				// Destroy the resources associated with the slide that just finished
				
				slideComponentFront.Destroy();
				slideComponentFront = null;
			}
			
			if (slideObjectFront != null) {
				Destroy(slideObjectFront);
				slideObjectFront = null;
			}
			slideIndexFront = -1;
			
			// Check whether there is another pending slide
			if (slideComponentBack != null) {
				// In "finish" mode, the next slide doesn't play 
				// (it was only shown to test for erroneous pieces and positioning)
				if (audioClips == null || normalFlow) {
					// It'll play, set it as the front slide and check for a new back slide

					if (slideComponentBack.CurrentlyCreated()) {
						// The back slide already created its pieces;
						// they need adjusting so as to account for the current depth.
						slideComponentBack.RedefineDepthRates(depthFrontImage, depthFrontText);
					}
					else {
						// The slide wasn't previously created, create it now
						slideComponentBack.Create(depthFrontImage, 
							depthFrontText, 
							screenProportionMode);
					}
					
					slideComponentFront = slideComponentBack;
					slideComponentBack = null;
					
					slideObjectFront = slideObjectBack;
					slideObjectBack = null;
					
					slideIndexFront = slideIndexBack;
					slideIndexBack = -1;
					
					if (slideObjectModels != null) {
						// The next back slide is searched for from just after the new front slide,
						// so slides play in array order.
						candidateIndex = slideIndexFront;
						while (slideComponentBack == null && !exhausted) {
							// Get the prefab object for the next perspective slide (if there is one)
							candidatePrefab = null;
							for (int i = candidateIndex + 1; i < slideObjectModels.Length; i++) {
								candidatePrefab = slideObjectModels[i];
								if (candidatePrefab != null) {
									candidateIndex = i;
									break;
								}
							} // for
							
							// If we could determine a viable candidate, set up an instance of it
							if (candidatePrefab != null) {
								// Create a test instance of the candidate object and get its slide component
								
								slideObjectBack = Instantiate(candidatePrefab, Vector3.zero, 
									Quaternion.identity) as GameObject;
								
								slideComponentBack = slideObjectBack.GetComponent<GUISlide>();
								if (slideComponentBack != null) {
									// Create the slide only if no other is currently fading in
									if (!slideComponentFront.CurrentlyFadingIn()) {
										slideComponentBack.Create(depthBackImage, 
											depthBackText, 
											screenProportionMode);
									}
									slideIndexBack = candidateIndex;
									
								}
								else {
									// Destroy the prefab instance, we won't be using this.
									// Continue with another candidate.
									Destroy(slideObjectBack);
									slideObjectBack = null;
									if (candidateIndex == slideObjectModels.Length - 1) {
										exhausted = true;
									}
								}
									
							}
							else {
								exhausted = true;
							}
						} // while
					} // if
					
					// Play runs after the new back slide is set up, so that a front slide that is
					// not fading in lets the back slide be created at once.
					slideComponentFront.Play();
				} // if
				else {
					// The rest are error slides, discard. Stop any audio.
					
					if (slideComponentBack.CurrentlyCreated()) {
						slideComponentBack.Destroy();
						slideComponentBack = null;
					}
					
					if (slideObjectBack != null) {
						Destroy(slideObjectBack);
						slideObjectBack = null;
					}
					slideIndexBack = -1;
					
					if (audioSourceComponents != null) {
						for (int i = 0; i < audioSourceComponents.Length; i++) {
							audioSourceComponent = audioSourceComponents[i];
							if (audioSourceComponent != null && audioSourceComponent.isPlaying) {
								audioSourceComponent.Stop();
							}
						}
					}
					
					finished = true;
				} // else
			} // if
			else {
				// No back slide means the front slide was the last one.
				finished = true;
			} // else
		} // if
	}
	
	// Update is called once per frame
	void Update () {
		bool slideAdvanceCondition = false;
		bool interrupted = false;
		AudioClip audioClip = null;
		float elapsedTime = 0f;
		float elapsedTimeTolerance = 0f;
		int channelIndex = -1;
		AudioSource audioSourceComponent = null;
		
		// The back slide is created in the first frame where the front slide is no longer fading
		// in, if the search left it uncreated.
		if (slideComponentFront != null) {
			if (slideComponentBack != null && 
				!slideComponentFront.CurrentlyFadingIn() && 
				!slideComponentBack.CurrentlyCreated()) {
				
				slideComponentBack.Create(depthBackImage, 
					depthBackText, 
					screenProportionMode);
			}
			
			if (slideComponentFront.CurrentlyStarted() &&
				slideComponentFront.CurrentlyFinished()) {
	
				slideAdvanceCondition = true;
			}
		}

		// A left click anywhere counts as a skip, and it can be the same frame in which the slide
		// also finished on its own.
		if (Input.GetMouseButtonDown(0)) {
			// While this is a generic left-click, it just might not be a good idea. Proceed with caution...
			slideAdvanceCondition = true;
			interrupted = true;
		}
		
		if (slideAdvanceCondition) {
			Debug.Log("Debug : GUISlideShow : slide advance condition met.");
		
			AdvanceSlide(!interrupted);
		
		}
		
		if (!finished && started && audioClips != null) {
			// The previous and current elapsed times bracket each frame, so a clip starts in the
			// one frame whose interval holds its delay; with a delay of 2.0, a frame going from
			// 1.98 to 2.01 starts it.
			elapsedTime = secondsElapsed;
			secondsElapsed += Time.deltaTime;

			for (int i = 0; i < audioClips.Length; i++) {
				audioClip = audioClips[i];
				
				if (audioClip != null) {
					// A clip with no matching delay entry uses 0, which plays it in the first
					// frame.
					elapsedTimeTolerance = 0f;
					if (audioClipDelays != null && audioClipDelays.Length > i) {
						elapsedTimeTolerance = audioClipDelays[i];
					}
					
					if (elapsedTime <= elapsedTimeTolerance && 
						secondsElapsed > elapsedTimeTolerance) {
						
						// A clip with no channel entry or an out-of-range channel is passed a null
						// source and does not play.
						channelIndex = -1;
						if (audioChannelIndexes != null && audioChannelIndexes.Length > i) {
							channelIndex = audioChannelIndexes[i];
						}
						
						if (audioSourceComponents != null && channelIndex > -1 
							&& channelIndex < audioSourceComponents.Length) {
							
							// audioSourceComponent is not reset between clips, so after one valid
							// channel a later clip with a bad channel plays on that earlier
							// source.
							audioSourceComponent = audioSourceComponents[channelIndex];
						}
						
						PlayAudioClip(audioClip, audioSourceComponent);
					}
				}
			} // for
		}
	}
	
	/// <summary>
	/// Determine whether the slideshow has finished
	/// </summary>
	public bool CurrentlyFinished () {
		return finished;
	}
	
	/// <summary>
	/// Pause the slideshow
	/// Make sure to explicitly handle pause behavior in child classes
	/// if stopping execution without invoking GUISlideShow.Pause().
	/// </summary>
	public void Pause () {
		if (created && started && !finished && slideComponentFront != null){
			slideComponentFront.Pause();
			// started is cleared only if the slide really paused, so that Play can resume it
			// later.
			if (!slideComponentFront.CurrentlyStarted()) {
				started = false;
			}
		} // if
	}
	
	/// <summary>
	/// Plays the specified audio clip through the specified audio source component.
	/// </summary>
	public void PlayAudioClip (AudioClip audioClip, 
		AudioSource audioSource) {
		
		if (audioSource != null && audioClip != null) {
			// Each channel plays one clip at a time; a new clip cuts off the one already on that
			// source.
			if (audioSource.isPlaying) {
				audioSource.Stop();
			}
			
			audioSource.clip = audioClip;		
			audioSource.Play();
		}
	}
	
}
