using UnityEngine;

/// <summary>
/// Writes dialogue text in a balloon, one text set at a time.
/// </summary>
public class BalloonDialogue : BalloonGeneric
{

	//// CONSTANTS ////
	public const int SMALLEST_BALLOON_SLOT = 1;
	/// <summary>
	/// Slots are numbered 1 to 3, not 0 to 2. Any other value passed to SetBalloonSlotProperties is
	/// treated as the high slot.
	/// </summary>
	public const int BALLOON_SLOT_LOW = 1;
	public const int BALLOON_SLOT_MEDIUM = 2;
	public const int BALLOON_SLOT_HIGH = 3; 
	public const int BIGGEST_BALLOON_SLOT = 3;
	
	/// <summary>
	/// These minimums are applied in Awake so that inspector values of zero or below still give a
	/// visible margin and balloon.
	/// </summary>
	public const float BALLOON_SLOT_HEIGHT_RATE_MIN = 0.1f;
	public const float SCREEN_TO_BALLOON_RATE_MIN = 0.01f;
	public const float BALLOON_TO_CONTENT_RATE_MIN = 0.01f;
	
	public const float DEFAULT_COLOR_R = 0f;
	public const float DEFAULT_COLOR_G = 0f;
	public const float DEFAULT_COLOR_B = 1f;
	public const float DEFAULT_COLOR_A = 1f;
	
	/// <summary>
	/// The image fades in and out by this much alpha per call. From 0 to 1 takes about 20 calls.
	/// </summary>
	public const float IMAGE_ALPHA_STEP = 0.05f;
		
	//// MEMBERS ////

	// Options. Setting them in the inspector is desired.
	public GameObject textObjectModel;						// This is the GUIText model that will be instantiated.
	/// <summary>
	/// All rates are fractions of the screen, from 0 to 1, and are used as viewport positions.
	/// </summary>
	public float balloonSlotHeightRate;						// Balloon height over available screen height.
	public float screenToBalloonRate;						// Margin between balloon boundaries and screen boundaries.
	public float balloonToContentRate;						// Margin between balloon boundaries and balloon's content sprites'.

	// Dialogue info
	private string[][] lines;								// Contains an arbitrary number of text sets to be shown.
	/// <summary>
	/// This array is kept parallel to lines and clips. Index i of each belongs to text set i, and
	/// all three grow together in AddLineSet.
	/// </summary>
	private Texture2D[] images;
	/// <summary>
	/// The index starts at -1, before the first set. It is advanced past the last set to signal
	/// that the dialogue is over.
	/// </summary>
	private int currentSetIndex;							// Contains the index of the text set currently written.
	
	// Instance containers
	private GameObject textObject;							// Contains the actual instance of GUIText object.
	private GameObject imageObject;							// Contains the actual instance of the GUITexture object.
	private GUIText textComponent;							// Contains the actual GUIText component.
	private GUITexture imageComponent;						// Contains the actual GUITexture component.
	
	// General container auxiliaries
	private Texture2D currentImage;							// Contains the currently shown image.
	private bool textFullyShown;							// True if the text has just finished being shown.
	private bool imageFullyShown;							// True if the image has just finished being shown.

	// Balloon position local auxiliaries
	private float balloonDepth;								// Contains the balloon depth in the array of depths for ui elements.
	private float balloonToContentDepth;					// Contains the depth difference between balloon and its content sprites.
	private Vector3 contentAnchorRates;						// Contains the lower corner for balloon's content elements.
	private Vector3 textAnchorRates; 						// Contains the lower corner for text containers.
	private Vector3 imageAnchorRates; 						// Contains the lower corner for image containers.
	private Vector3 imageCenterRates;						// Contains the center of the image container.
	private int currentBalloonSlot;							// Contains an index depending of the current screen slot for the balloon.

	// Audio
	private AudioClip[] clips;								// Contains an equal number of audio clips as lines are in the line set.
	private AudioClip extraClip;							// Contains an extra clip to play at the end of a balloon set execution.
	private AudioSource audioSource;						// Audio source for the clips.
	private bool currentClipPlayed;							// Just to check if the current audio source has already played.

	// Game controller
	private GameController gameController;					// to access global data and make changes on it.

	
	
	//// INITIALIZATION ////
	protected override void Awake () {

		// Call base method
		base.Awake();

		// General content
		lines = null;
		images = null;
		currentSetIndex = -1;
		
		// Instance containers
		textObject = null;
		imageObject = null;
		textComponent = null;
		imageComponent = null;

		// General container auxiliaries
		currentImage = null;
		textFullyShown = false;
		imageFullyShown = false;
		
		// Balloon position local auxiliaries
		balloonDepth = DisplayDepthManager.GetElementDepth(2);
		// The depth offset between balloon and content reuses this constant's value, 0.1.
		balloonToContentDepth = BALLOON_SLOT_HEIGHT_RATE_MIN;
		contentAnchorRates = new Vector3(0f, 0f, 0f);
		textAnchorRates = new Vector3(0f, 0f, 0f);
		imageAnchorRates = new Vector3(0f, 0f, 0f);
		imageCenterRates = new Vector3(0f, 0f, 0f);
		currentBalloonSlot = -1;

		// The clamps run after the fields are read from the inspector, so they override too-small
		// inspector values. Larger values are not capped.
		if (balloonSlotHeightRate < BALLOON_SLOT_HEIGHT_RATE_MIN) {
			balloonSlotHeightRate = BALLOON_SLOT_HEIGHT_RATE_MIN;
		}
		if (screenToBalloonRate < SCREEN_TO_BALLOON_RATE_MIN) {
			screenToBalloonRate = SCREEN_TO_BALLOON_RATE_MIN;
		}
		if (balloonToContentRate < BALLOON_TO_CONTENT_RATE_MIN) {
			balloonToContentRate = BALLOON_TO_CONTENT_RATE_MIN;
		}
		
		// Audio
		clips = null;
		extraClip = null;
		audioSource = GetComponent<AudioSource>();
		currentClipPlayed = false;

		// Reference to control global data
		gameController = null;
	}


	/// <summary>
	/// Sets the game controller field.
	/// </summary>
	/// <param name="newGameController">New game controller.</param>
	public void SetGameController(GameController newGameController) {
	
		gameController = newGameController;
		
		return;
	}


	/// <summary>
	/// The game controller is told only about a gradual closure that has completed. An immediate
	/// closure never triggers the notification.
	/// </summary>
	protected override void AdvanceBalloonClosure( bool immediately = false) {
		
		// Call base method.
		base.AdvanceBalloonClosure(immediately);

		// Extra check
		if (!immediately && balloonFinished && gameController != null) {

			// Let the GameController know the dialogue is finished.
			gameController.ReactToDialogueClosure();
		}

		return;
	}
	
	
	
	//// INPUT METHODS ////

	/// <summary>
	/// Sets properties needed to create a new balloon at opening.
	/// </summary>
	/// <param name="newSlot">New balloon screen slot.</param>
	/// <param name="newColor">New balloon color.</param>
	/// <param name="newDecorationStyle">New balloon decoration style.</param>
	public void SetBalloonSlotProperties(int newSlot, Color newColor, int newDecorationStyle = BalloonDecorator.DECORATION_STYLE_FF) {

		// Position attributes: Lower left corner coordinates, and content element depth.
		Vector3 newAnchorRates = new Vector3(0f, 0f, 0f);
		// This is the vertical room left beside the balloon. For example, a screen margin of 0.05
		// and a balloon height of 0.25 give 1 − (0.1 + 0.25) = 0.65.
		float contentPortion = 1f - (2 * screenToBalloonRate + balloonSlotHeightRate);
		float newContentDepth = balloonDepth + balloonToContentDepth;
	
		// Slot properties change only while the balloon is idle. Calls at other times are silently
		// ignored.
		if (IsIdle()) {
			
			switch(newSlot) {
					
			case BALLOON_SLOT_LOW:
				currentBalloonSlot = BALLOON_SLOT_LOW;
				// The anchor y is the balloon's top edge, measured from the screen bottom. Low
				// slot with the numbers above: top at 0.30, so the balloon spans 0.05 to 0.30. The
				// image is centered in the free space above, at 0.30 + 0.65 / 2 = 0.625.
				newAnchorRates = new Vector3(screenToBalloonRate, 
				                             (screenToBalloonRate + balloonSlotHeightRate), 
				                             balloonDepth);
				imageCenterRates = new Vector3(0.5f, (newAnchorRates.y + contentPortion / 2), newContentDepth);
				break;
			
			case BALLOON_SLOT_MEDIUM:
				currentBalloonSlot = BALLOON_SLOT_MEDIUM;
				// The medium slot centers the balloon vertically, with its top at 0.5 plus half
				// its height. The image is then drawn at the screen center, over the balloon.
				newAnchorRates = new Vector3(screenToBalloonRate, 
				                             0.5f + balloonSlotHeightRate / 2, 
				                             balloonDepth);
				imageCenterRates = new Vector3(0.5f, 0.5f, newContentDepth);
				break;
			
			case BALLOON_SLOT_HIGH:
				currentBalloonSlot = BALLOON_SLOT_HIGH;
				// The high slot puts the balloon top at 1 − margin, for example 0.95. The image is
				// centered in the free space below, at 0.05 + 0.65 / 2 = 0.375.
				newAnchorRates = new Vector3(screenToBalloonRate, 
				                             (1 - screenToBalloonRate), 
				                             balloonDepth);
				imageCenterRates = new Vector3(0.5f, (screenToBalloonRate + contentPortion / 2), newContentDepth);
				break;
			
			default:
				currentBalloonSlot = BALLOON_SLOT_HIGH;
				newAnchorRates = new Vector3(screenToBalloonRate, 
				                             (1 - screenToBalloonRate), 
                                             balloonDepth);
				imageCenterRates = new Vector3(0.5f, (screenToBalloonRate + contentPortion / 2), newContentDepth);
				break;
			}

			// Call base method to set balloon properties.
			base.SetBalloonProperties(newAnchorRates, 
			                          (1 - (2 * screenToBalloonRate)), 
			                          balloonSlotHeightRate, 
			                          newColor, 
                                      newDecorationStyle);

			// Get the left corner rates for the text element
			contentAnchorRates = new Vector3(balloonAnchorRates.x + balloonToContentRate, 
			                                 balloonAnchorRates.y - balloonToContentRate,
			                                 newContentDepth);

			// Sets the default attributes for sub containers and help variables, whether we use them or not.
			textAnchorRates = contentAnchorRates;
		}
	}

	
	/// <summary>
	/// Adds one text set to list.
	/// </summary>
	/// <param name="newLineSet">New text set.</param>
	public void AddLineSet(string[] newLineSet, AudioClip newAudioClip, Texture2D newImage) {
		
		// Empty cases.
		bool emptyText = (newLineSet == null ? true : false);
		// A set is dropped only when both text and image are null. A set with only a voice clip is
		// never queued.
		bool emptyImage = (newImage == null ? true : false);
		if (emptyText && emptyImage) {
			
			// We don't add an empty set.
			return;
		}
		
		// Create the new array and its components.
		string[][] newLineSets = null;
		string[] tempLineSet = null;
		// The arrays are rebuilt one element larger on every call, copying the old content. This
		// costs time proportional to the number of queued sets.
		int count = 0, arrayLength = 0;
		
		AudioClip[] newClips = null;

		Texture2D[] newImages = null;

		// Depending of whether lines is already defined, define the new array length.
		if (lines == null) {
			arrayLength = 1;
		} else {
			arrayLength = lines.Length + 1;
		}
		
		// Initialize the new concatenated array.
		newLineSets = new string[arrayLength][];
		newClips = new AudioClip[arrayLength];
		newImages = new Texture2D[arrayLength];

		// Fill the new array with the content of previous array.
		for (int i = 0; i < (arrayLength - 1); i++) {
			
			// Dirty work helping variable.
			tempLineSet = lines[i];

			// Empty cases.
			if (tempLineSet == null) {
				
				// Empty text sets are always stored as null, so a stored set is either null or has
				// at least one line.
				newLineSets[i] = null;
				
			} else if (tempLineSet.Length < 1) {

				newLineSets[i] = null;
				
			} else {
				
				// Create an array for the text set.
				count = tempLineSet.Length;
				newLineSets[i] = new string[count];
				
				// Individually copy text from old to new set. 
				for (int j = 0; j < count; j++) {
					
					newLineSets[i][j] = lines[i][j];
				}
			}
			
			// The clip and image arrays always have the same length as lines, so this index cannot
			// go past their end.
			newClips[i] = clips[i];

			newImages[i] = images[i];
		}
		
		// Add the last text set.
		if (newLineSet != null) {

			// Create an array for the text set.
			count = newLineSet.Length;
			if (count > 0) {

				newLineSets[arrayLength - 1] = new string[count];
				
				// Individually copy text from old to new set. 
				for (int j = 0; j < count; j++) {
					
					newLineSets[arrayLength - 1][j] = newLineSet[j];
				}
			} else {
				
				// We don't add empty sets.
				newLineSets[arrayLength - 1] = null;
			}
		} else {
			
			// We don't add nothing at all.
			newLineSets[arrayLength - 1] = null;
		}
		
		// Change the old array for the new array.
		lines = newLineSets;
		
		// Release references.
		tempLineSet = null;
		newLineSets = null;

		// The clip and image are stored even when the text is null, keeping all three arrays
		// aligned.
		newClips[arrayLength - 1] = newAudioClip;
		clips = newClips;
		newClips = null;

		newImages[arrayLength - 1] = newImage;
		images = newImages;
		newImages = null;
	}
	
	
	public void SetExtraClip( AudioClip newAudioClip) {

		extraClip = newAudioClip;
	}
	
	
	/// <summary>
	/// Determines whether this instance has an empty set of text sets.
	/// </summary>
	/// <returns><c>true</c> if this instance has an empty the set of text sets; otherwise, <c>false</c>.</returns>
	public bool EmptyLineSets() {

		return (lines == null);
	}


	/// <summary>
	/// Shows next line set in queue. 
	/// If the balloon is not fully opened or lines is not defined, the input is ignored.
	/// If interactionLocked is <code>true</code>, the input is ignored.
	/// </summary>
	/// <returns><c>true</c> if next line set could change; otherwise, <c>false</c>.</returns>
	public bool ShowNextLineSet() {

		// Empty cases. 
		if (interactionLocked || lines == null || !balloonSet) {
			
			// Input is refused while a transition holds the lock, before any set is queued, or
			// before the balloon properties are set.
			return false;
		}
		
		// Here the next line can be shown
		interactionLocked = true;
		
		// Advance the index
		currentSetIndex++;
		
		// Since we have advanced one set, set the corresponding members to their default state.
		currentClipPlayed = false;
		textFullyShown = false;
		imageFullyShown = false;

		// Make the balloon clear the content and be ready to fill it with the next set.
		contentAppearing = false;
		contentDisappearing = true;
		// The next set is always shown through an empty pass. EmptyBalloon decides whether to open
		// the balloon, show the set or close the balloon.
		EmptyBalloon(false);

		return true;

	}
	
	
	
	//// UPDATE AUXILIARY METHODS ////
	
	/// <summary>
	/// If attached and embedded GUIText is null, then create one an initialize it; 
	/// then add text to the one attached to the script instance.
	/// Also sets related properties for positioning.
	/// </summary>
	protected override void FillBalloon() {

		// FillBalloon runs repeatedly while content appears. The text is written in one call,
		// while the image needs many calls to fade in.
		string newLine = string.Empty;
		string[] lineSet = null;
		int setLength = 0;

		Texture2D newImage = null;
		float imageWidthRate = 0;
		float imageHeightRate = 0;

		Color tempColor = Color.black;

		//// Text handling
		if (!textFullyShown) {

			// Empty cases
			if (textObject == null && textObjectModel != null) {
				
				// Textual element doesn't exist yet, but the model exist. Then we create a text element from the model.
				textObject = Instantiate(textObjectModel, 
				                         textAnchorRates, 
				                         Quaternion.identity) as GameObject;
			}

			// Extra checks.
			if (textObject != null && textComponent == null) {

				// If textual element exists, but its script component reference is null, assign the reference.
				textComponent = textObject.GetComponent<GUIText>();
			}
			
			if (textComponent != null) {
				
				if (lines != null && currentSetIndex >= 0 && currentSetIndex < lines.Length) {
					
					// Creates a string from the line set indexed by currentSetIndex.
					lineSet = lines[currentSetIndex];
					// A null set, whether image-only or originally empty, leaves the text empty.
					if (lineSet != null) {
						
						setLength = lineSet.Length;
						for (int i = 0; i < setLength - 1; i++) {
							
							// Lines are joined with newlines. No newline follows the last line, so
							// a one-line set adds none.
							newLine = newLine + lineSet[i] + "\n";
						}
						
						// Last line in set must not have a 'new line' at the end.
						newLine = newLine + lineSet[setLength - 1];
					}
				}

				// Set the text property.
				textComponent.text = newLine;

				// Set auxiliary flags.
				textFullyShown = true;
			}
		}

		//// Image handling
		if (!imageFullyShown) {

			// Empty cases
			if (currentImage == null) {

				// Get the new image to show.
				if (images != null) {
					// The currentImage check above means a new image is picked up only after the
					// previous one has fully faded out in EmptyBalloon.
					if (currentSetIndex > -1 && currentSetIndex < images.Length) {
						
						newImage = images[currentSetIndex];
					}
				}

				if (newImage != null) {
					
					// Compute the lowerLeft corner anchor.
					imageWidthRate = (float)(newImage.width) / (float)(Screen.width);
					imageHeightRate = (float)(newImage.height) / (float)(Screen.height);

					// Set the image's anchor at lower left corner.
					imageAnchorRates = new Vector3(imageCenterRates.x - imageWidthRate / 2, 
					                               imageCenterRates.y + imageHeightRate / 2, 
					                               imageCenterRates.z);

					// Instantiate the GUITexture component and its object.
					if (imageObject == null) {

						if (imageObject == null && textureObjectModel != null) {
							
							imageObject = Instantiate(textureObjectModel, 
							                          imageAnchorRates, 
							                          Quaternion.identity) as GameObject;
						}

						if (imageComponent == null && imageObject != null) {

							imageComponent = imageObject.GetComponent<GUITexture>();
						}
						
					} else {
						
						// If already created, set the object's position according to the new image anchor.
						imageObject.transform.position = imageAnchorRates;
					}

					// Extra checks.
					if (imageComponent != null) {

						// Set the Clear color for the initialization.
						tempColor = imageComponent.color;
						// Each new image starts fully transparent and fades in on later calls.
						tempColor.a = 0f;
						imageComponent.color = tempColor;

						// Set the texture image.
						imageComponent.texture = newImage;

						// Set the inset rectangle for the texture.
						imageComponent.pixelInset = new Rect(0f, 
						                                     -newImage.height, 
						                                     newImage.width, 
						                                     newImage.height);

						// Set its apparition pending.
						currentImage = newImage;
						// If no image component could be made, imageFullyShown stays false, so the
						// content-appearing phase never ends by itself.
						imageFullyShown = false;
					}

				} else {

					// No image to show, so image is fully shown.
					imageFullyShown = true;
				}

			} else if (imageComponent != null) {
				
				// The image has been instantiated, albeit not fully shown yet.
				tempColor = imageComponent.color;
				// Alpha is not clamped and may slightly exceed 1 on the last step.
				tempColor.a += IMAGE_ALPHA_STEP;
				if ((tempColor.a) >= 1f) {

					// Image has arrived opacity.
					imageFullyShown = true;
				}
				imageComponent.color = tempColor;
			}
		}
		
		//// Extra conditions
		if (textFullyShown && imageFullyShown) {
			
			// Signal the end of the appearing process.
			contentAppearing = false;
		}

		//// Audio handling
		if (!currentClipPlayed) {

			// The clip is started once per set, on the first fill call, even if no text or image
			// component exists.
			PlayCurrentClip();
			currentClipPlayed = true;
		}
	}

	
	/// <summary>
	/// If attached and embedded GUIText is not null, then command it to empty the text, and set it to null.
	/// </summary>
	/// <param name="immediately"><c>true</c> to empty instantly the balloon; otherwise, <c>false</c>.</param>
	protected override void EmptyBalloon(bool immediately = false) {
		
		Color tempColor = Color.black;
		bool textIsCleared = false;
		bool imageIsCleared = false;

		//// Text handling
		if (textComponent != null) {

			// Text is cleared at once. Only the image fades out.
			textComponent.text = string.Empty;
			textIsCleared = true;

		} else {

			// There was not text to clear.
			textIsCleared = true;
		}


		//// Image handling
		if (imageComponent != null) {

			tempColor = imageComponent.color;
			if (!immediately) {
				
				// A gradual empty lowers alpha by one step per call. An image at full opacity
				// needs about 20 calls to clear.
				tempColor.a -= IMAGE_ALPHA_STEP;
			} else {

				tempColor.a = 0f;
			}

			if (tempColor.a <= 0f) {

				// Image has arrived transparency, and ready to be free.
				imageIsCleared = true;
				// Releasing currentImage lets the next FillBalloon load the next set's image.
				currentImage = null;
			}
			imageComponent.color = tempColor;

		} else {

			// There was not image to clear.
			imageIsCleared = true;
		}


		//// Conditions
		if (textIsCleared && imageIsCleared) {
			
			// Useful for all cases.
			contentDisappearing = false;

			// The close, open and show decisions are made only once everything is cleared, and not
			// while a closure is already running.
			if (!balloonClosing) {

				// If all the line sets have been read, close balloon.
				if (currentSetIndex >= lines.Length) {
					
					// If needed, play extra clip.
					PlayCurrentClip( true);					
					
					// Set the Advance closure process for the game cycle.
					StartBalloonClosure();
					// Clearing this flag again keeps the closure from re-entering the empty pass.
					contentDisappearing = false;
					
				} else if (!balloonOpen) {
					
					// Get started the opening process.
					StartBalloonOpening();
					
				} else {
					
					// Get started the appeareance of the next line set.
					contentAppearing = true;
				}
			}

			// Once closing, every call here releases the components and the queued data. The
			// balloon can then be filled anew.
			if (balloonClosing) {
				
				// Don't need to keep references to the components.
				if (textComponent != null) {

					textComponent.text = string.Empty;
					textComponent = null;
				}
				
				if (textObject != null) {
					
					Destroy(textObject);
					textObject = null;
				}
				
				// Don't need to keep references to the components.
				if (imageComponent != null) {

					imageComponent.texture = null;
					imageComponent = null;
				}
				
				if (imageObject != null) {
					
					Destroy(imageObject);
					imageObject = null;
				}

				// Line sets are not needed anymore.
				lines = null;
				currentSetIndex = -1;
				clips = null;
				extraClip = null;
				// Resetting the index to -1 lets a fresh queue start from its first set.
				images = null;
				
			}
		
		} // end text and image cleared
		
	}



	/// <summary>
	/// Notifies the script of a left click input, showing the next set of lines.
	/// </summary>
	/// <returns><c>true</c> if the next line set could be shown; otherwise, <c>false</c>.</returns>
	public bool ReactToLeftClick() {

		// If this object has been selected, show another set of lines.
		return ShowNextLineSet();
	}
	
	
	/// <summary>
	/// Only the right key advances. Up and down are accepted but unused.
	/// </summary>
	public bool ReactToDirections(bool pressedUp, bool pressedDown, bool pressedRight) {
		
		
		// Only additional keys for now.
		if (balloonOpen && !contentAppearing && pressedRight) {
			
			// This returns true whenever the conditions hold, even if ShowNextLineSet refuses the
			// input because of the lock.
			ShowNextLineSet();
			return true;
		}
		
		
		// No key used. Part of the contract.
		return false;
	}
	



	/// <summary>
	/// Plays a clip according to line set index and extra condition.
	/// Clips must be imported with extra clip at the end. That is, an extra clip has one index equal to number of text sets.
	/// </summary>
	/// <param name="extra">If set to <c>true</c> use extra clip if any.</param>
	private void PlayCurrentClip(bool extra=false) {
		
		// Both calls, including the extra clip, need the clips array to be non-null. A dialogue
		// queued without any clips array plays nothing.
		if (audioSource != null && clips != null) {
			
			if (audioSource.isPlaying) {
				
				// Any clip still playing is cut off, so two voice clips never overlap.
				audioSource.Stop();
			}
			
			if (!extra) {
				
				// A null entry plays nothing. The previous clip has already been stopped by then.
				if (currentSetIndex >= 0 && 
				    currentSetIndex < clips.Length && 
				    clips[currentSetIndex] != null) {
					
					audioSource.clip = clips[currentSetIndex];
					Debug.Log("Debug : BalloonDialogue : playing clip " + audioSource.clip.name + ".");
					audioSource.Play();
					
				}
				
			} else {

				if (extraClip != null) {
					
					audioSource.clip = extraClip;
					audioSource.Play();
					
				}
			}
			
		}
		
	}


	/// <summary>
	/// Gets the balloon screen slot.
	/// </summary>
	/// <returns>The balloon screen slot.</returns>
	public int GetBalloonScreenSlot() {

		return currentBalloonSlot;
	}



	/// <summary>
	/// Changes the line in one line set.
	/// </summary>
	/// <param name="lineSetIndex">Line set index.</param>
	/// <param name="lineIndex">Line index.</param>
	/// <param name="newLine">New line.</param>
	private void ChangeLine(int lineSetIndex, int lineIndex, string newLine) {
		
		if (lines == null) {
			
			return;
		}
		
		if (lineSetIndex < 0 || lineSetIndex >= lines.Length) {
			
			return;
		}
		
		// A null set was stored for empty text, so this check would throw on it. Callers should
		// only change lines in sets that have text.
		if (lineIndex < 0 || lineIndex >= lines[lineSetIndex].Length) {
			
			return;
		}
		
		lines[lineSetIndex][lineIndex] = newLine;
	}
	
	
	
	/// <summary>
	/// Prints all lines stored in array lines.
	/// </summary>
	private void PrintLines() {
		
		if (lines != null) {
			
			for (int i = 0; i < lines.Length; i++) {
				
				if (lines[i] != null) {
					Debug.Log("Debug : BalloonDialog : line set " + i + ":");
					for (int j = 0; j < lines[i].Length; j++) {
						Debug.Log("Debug : BalloonDialog : " + lines[i][j]);
					}
				} else {
					Debug.Log("Debug : BalloonDialog : line set " + i + " is null.");
				}
			}
		}
		
	}
	
}
