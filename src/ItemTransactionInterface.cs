/*
 * Shows temporary on-screen text balloons announcing items received, used or dropped, each kind
 * with its own color, phrase and audio cues. Each display call instantiates balloonTextModel and
 * appends it to the received or the lost list, each kept as parallel arrays of object, BalloonText
 * and elapsed time. It then stacks the balloon above that list's earlier balloons and opens it.
 * Update advances the timers, starts closure after displayDuration and removes balloons that
 * finish or lose their component. Click handlers replay or close the balloon under the mouse, and
 * ClearBalloons removes all. Awake must run first, since it sets anchors, depth and duration.
 */
using UnityEngine;

public class ItemTransactionInterface : MonoBehaviour
{
	/// <summary>
	/// The shown text is the before part, then the item name, then the after part; a null item name
	/// concatenates as empty, which leaves a pair of quotes with nothing between them.
	/// </summary>
	public const string RECEIVED_BEFORE_NAME = "PARABÉNS! VOCÊ PEGOU \"";
	public const string RECEIVED_AFTER_NAME = "\".";

	public const string USED_BEFORE_NAME = "VOCÊ USOU \"";
	public const string USED_AFTER_NAME = "\".";

	public const string DROPPED_BEFORE_NAME = "VOCÊ LARGOU \"";
	public const string DROPPED_AFTER_NAME = "\".";

	// the constants determine where the balloons are placed and how big they are
	public const float SCREEN_TO_BALLOON_RATE = 0.03f; // balloons are in the left or right screen borders, not too near the center 
	public const float BALLOON_HEIGHT_RATE = 0.09f; // balloon height
	public const float BALLOON_BORDER_HEIGHT_RATE = 0.02f; // space between two overlapping balloons

	/// <summary>
	/// Base widths per balloon kind, as screen rates, to which LETTER_WIDTH_RATE times the name
	/// length is added; a received balloon for a 10-letter name is 0.34 + 10 × 0.014 = 0.48 wide.
	/// </summary>
	public const float RECEIVED_WIDTH_RATE = 0.34f;
	public const float USED_WIDTH_RATE = 0.21f;
	public const float DROPPED_WIDTH_RATE = 0.23f;
	/// <summary>
	/// Width is estimated from the character count alone, so wide and narrow letters count the
	/// same.
	/// </summary>
	public const float LETTER_WIDTH_RATE = 0.014f;

	// the minimum time for a balloon to be displayed in screen
	public const float MINIMUM_DISPLAY_DURATION = 2.0f;

	// Prefab
	public GameObject balloonTextModel;
	/// <summary>
	/// Color for received balloons; balloonColorLost serves both used and dropped balloons.
	/// </summary>
	public Color balloonColorReceived;
	public Color balloonColorLost;
	/// <summary>
	/// Chooses the screen side for received balloons, and lost balloons always go to the opposite
	/// side. The flag is read in Awake to set the anchors and again at each display call to apply
	/// the x shift.
	/// </summary>
	public bool receivedAtRight;
	/// <summary>
	/// Read only once, in Awake, and raised to MINIMUM_DISPLAY_DURATION if smaller; changing it
	/// later has no effect.
	/// </summary>
	public float displayDurationSeconds;

	// Audio
	public AudioClip receivedAudio;
	public AudioClip usedAudio;
	public AudioClip droppedAudio;

	/// <summary>
	/// Index i in the object, component and elapsed-time arrays of one list always refers to the
	/// same balloon. The arrays grow by one on each display call, shrink by one in Update when a
	/// balloon is removed, and are null when the list is empty.
	/// </summary>
	private GameObject[] receivedObjects;
	private GameObject[] lostObjects;
	private BalloonText[] receivedComponents;
	private BalloonText[] lostComponents;
	
	/// <summary>
	/// x and y are screen rates of the anchor corner, and z carries the display depth set in Awake.
	/// </summary>
	private Vector3 receivedAnchorRates;
	private Vector3 lostAnchorRates;
	private float receivedWidthRate;
	/// <summary>
	/// Set anew by every DisplayLost call from the used or the dropped base width.
	/// </summary>
	private float lostWidthRate;

	private float receivedHeightRate;
	private float lostHeightRate;
	
	private float[] receivedElapsedTimes;
	private float[] lostElapsedTimes;
	
	/// <summary>
	/// Seconds a balloon stays open before Update starts closing it.
	/// </summary>
	private float displayDuration;

	private float balloonDepth;
	
	void Awake()
	{
		Vector3 leftBalloonAnchorRates;
		Vector3 rightBalloonAnchorRates;

		float balloonHeight = 0.0f;

		receivedObjects = null;
		lostObjects = null;
		receivedComponents = null;
		lostComponents = null;
		
		// Vertical rate of the lowest balloon; each further balloon in the same list sits one
		// BALLOON_HEIGHT_RATE plus BALLOON_BORDER_HEIGHT_RATE higher.
		balloonHeight = 0.12f;


		// The depth from DisplayDepthManager travels in the anchor's z, so SetBalloonProperties
		// receives position and depth together.
		balloonDepth = DisplayDepthManager.GetElementDepth(5);
		
		leftBalloonAnchorRates  = new Vector3(SCREEN_TO_BALLOON_RATE, balloonHeight, balloonDepth);
		// 0.97 mirrors SCREEN_TO_BALLOON_RATE from the right edge (1 − 0.03); right-side balloons
		// later subtract their width from it, so their right edge ends there.
		rightBalloonAnchorRates = new Vector3(0.97f             , balloonHeight, balloonDepth);


		if(receivedAtRight)
		{
			receivedAnchorRates = rightBalloonAnchorRates;

			lostAnchorRates = leftBalloonAnchorRates;
		}
		else
		{
			receivedAnchorRates = leftBalloonAnchorRates;

			lostAnchorRates = rightBalloonAnchorRates;
		}

		receivedWidthRate = RECEIVED_WIDTH_RATE;
		lostWidthRate = 0.0f;

		receivedHeightRate = BALLOON_HEIGHT_RATE;
		lostHeightRate = BALLOON_HEIGHT_RATE;

		receivedElapsedTimes = null;
		lostElapsedTimes = null;
		
		displayDuration = displayDurationSeconds;
		
		// For example, a set value of 0.5 becomes 2.0.
		if(displayDuration < MINIMUM_DISPLAY_DURATION)
			displayDuration = MINIMUM_DISPLAY_DURATION;

	}
	
	/// <summary>
	/// Returns without effect if balloonTextModel is unset. The new balloon's slot is the list's
	/// length before appending, and its height is set only here, so balloons already on screen keep
	/// their positions when earlier ones are removed.
	/// </summary>
	public void DisplayReceived(string itemName, AudioClip itemSound, bool quietly)
	{
		string[] strings;
		
		AudioClip[] audio;
		
		float balloonWidth;
		
		float itemNameWidth = 0.0f;
		
		Vector3 anchorRates;

		GameObject newBalloonObject; // for the new created object
		BalloonText newBalloon;
		
		GameObject[] allReceivedObjects;
		BalloonText[] allReceivedComponents;
		
		float[] allReceivedElapsedTimes;
		
		int receivedArrayIndex = 0;
		int newArrayIndex;
		
		if(balloonTextModel != null)
		{
			// Spawned at the origin; the real placement comes from SetBalloonProperties below.
			newBalloonObject = (GameObject) Instantiate(balloonTextModel, Vector3.zero, Quaternion.identity);
			
			newBalloon = newBalloonObject.GetComponent<BalloonText>();
			
			if(newBalloon != null)
			{
				// An empty list is null rather than zero-length, so the first balloon builds the
				// three arrays and keeps slot 0.
				if(receivedObjects == null) // if it is the first
				{
					receivedObjects = new GameObject[1];
					receivedObjects[0] = newBalloonObject;
					
					receivedComponents = new BalloonText[1];
					receivedComponents[0] = newBalloon;
					
					receivedElapsedTimes = new float[1];
					receivedElapsedTimes[0] = 0.0f;
				}
				else // if it isnt the first
				{
					// Grows the list by copying into arrays one element longer; the old length
					// becomes the new balloon's index and stacking slot.
					receivedArrayIndex = receivedObjects.Length;
					
					allReceivedObjects = new GameObject[receivedArrayIndex + 1];
					allReceivedComponents = new BalloonText[receivedArrayIndex + 1];
					allReceivedElapsedTimes = new float[receivedArrayIndex + 1];

					for(newArrayIndex = 0; newArrayIndex < receivedArrayIndex; newArrayIndex++)
					{
						allReceivedObjects[newArrayIndex] = receivedObjects[newArrayIndex];
						allReceivedComponents[newArrayIndex] = receivedComponents[newArrayIndex];
						allReceivedElapsedTimes[newArrayIndex] = receivedElapsedTimes[newArrayIndex];
					}

					allReceivedObjects[receivedArrayIndex] = newBalloonObject;
					allReceivedComponents[receivedArrayIndex] = newBalloon;
					allReceivedElapsedTimes[receivedArrayIndex] = 0.0f;
					
					receivedObjects = allReceivedObjects;
					receivedComponents = allReceivedComponents;
					receivedElapsedTimes = allReceivedElapsedTimes;
				}

				// set the balloon coordinates
				if(itemName != null)
					itemNameWidth = (itemName.Length * LETTER_WIDTH_RATE);
				
				balloonWidth = receivedWidthRate + itemNameWidth;
				
				anchorRates = receivedAnchorRates;
				
				// On the right side the anchor marks the right edge, so x moves left by the width;
				// for a 10-letter name this gives 0.97 − 0.48 = 0.49.
				if(receivedAtRight)
					anchorRates.x = anchorRates.x - balloonWidth;
				
				// Stacks by slot; for example, slot 2 lands at 0.12 + 2 × (0.09 + 0.02) = 0.34.
				anchorRates.y = anchorRates.y + (receivedArrayIndex * (receivedHeightRate + BALLOON_BORDER_HEIGHT_RATE));
				
				newBalloon.SetBalloonProperties(anchorRates, balloonWidth, receivedHeightRate, balloonColorReceived, 0);
				
				// set the balloon text lyrics and audio cues
				strings = new string[1];
				
				strings[0] = RECEIVED_BEFORE_NAME + itemName + RECEIVED_AFTER_NAME;
				
				// The generic received cue comes first and the item's own clip second; itemSound
				// may be null.
				audio = new AudioClip[2];
				
				audio[0] = receivedAudio;
				audio[1] = itemSound;
				
				
				newBalloon.SetLines(strings, audio, !quietly);
				
				// start count down timer
				newBalloon.StartBalloonOpening();
			}
			else
			{
				// An instance without BalloonText is destroyed at once, so no untracked object is
				// left in the scene.
				Destroy(newBalloonObject);
			}
		}
	}
	
	/// <summary>
	/// Both wrappers share DisplayLost, so used and dropped balloons go into one list, stack
	/// together and share one color.
	/// </summary>
	public void DisplayUsed(string itemName, AudioClip itemSound, bool quietly)
	{
		DisplayLost(itemName, true, itemSound, quietly);
	}
	
	public void DisplayDropped(string itemName, AudioClip itemSound, bool quietly)
	{
		DisplayLost(itemName, false, itemSound, quietly);
	}
	
	// Helper method for the old DisplayDropped and DisplayUsed, which have the same behaviour untill now.
	private void DisplayLost(string itemName, bool itemUsed, AudioClip itemSound, bool quietly)
	{
		string[] strings;
		
		string leftPhrasePart = string.Empty;
		string rightPhrasePart = string.Empty;
		
		AudioClip[] audio;

		float balloonWidth;

		float itemNameWidth = 0.0f;

		Vector3 anchorRates;

		GameObject newBalloonObject; // for the new created object
		BalloonText newBalloon;

		GameObject[] allLostObjects;
		BalloonText[] allLostComponents;
		
		float[] allLostElapsedTimes;
		
		int lostArrayIndex = 0;
		int newArrayIndex;
		
		// Uses the same growth and placement steps as DisplayReceived, but against the lost arrays
		// and lostAnchorRates.
		if(balloonTextModel != null)
		{
			newBalloonObject = (GameObject) Instantiate(balloonTextModel, Vector3.zero, Quaternion.identity);
			
			newBalloon = newBalloonObject.GetComponent<BalloonText>();
			
			if(newBalloon != null)
			{
				if(lostObjects == null) // if it is the first
				{
					lostObjects = new GameObject[1];
					lostObjects[0] = newBalloonObject;
					
					lostComponents = new BalloonText[1];
					lostComponents[0] = newBalloon;
					
					lostElapsedTimes = new float[1];
					lostElapsedTimes[0] = 0.0f;
				}
				else // if it isnt the first
				{
					lostArrayIndex = lostObjects.Length;
					
					allLostObjects = new GameObject[lostArrayIndex + 1];
					allLostComponents = new BalloonText[lostArrayIndex + 1];
					allLostElapsedTimes = new float[lostArrayIndex + 1];
					
					for(newArrayIndex = 0; newArrayIndex < lostArrayIndex; newArrayIndex++)
					{
						allLostObjects[newArrayIndex] = lostObjects[newArrayIndex];
						allLostComponents[newArrayIndex] = lostComponents[newArrayIndex];
						allLostElapsedTimes[newArrayIndex] = lostElapsedTimes[newArrayIndex];
					}
					
					allLostObjects[lostArrayIndex] = newBalloonObject;
					allLostComponents[lostArrayIndex] = newBalloon;
					allLostElapsedTimes[lostArrayIndex] = 0.0f;
					
					lostObjects = allLostObjects;
					lostComponents = allLostComponents;
					lostElapsedTimes = allLostElapsedTimes;
				}

				// Used and dropped balloons differ only in base width, phrase and leading cue; a
				// 10-letter name gives 0.21 + 0.14 = 0.35 when used or 0.23 + 0.14 = 0.37 when
				// dropped.
				if(itemUsed)
					lostWidthRate = USED_WIDTH_RATE;
				else
					lostWidthRate = DROPPED_WIDTH_RATE;

				if(itemName != null)
					itemNameWidth = (itemName.Length * LETTER_WIDTH_RATE);
				
				balloonWidth = lostWidthRate + itemNameWidth;
				
				anchorRates = lostAnchorRates;
				
				// Lost balloons are on the right exactly when received ones are on the left, so
				// the width shift tests the negated flag.
				if(!receivedAtRight)
					anchorRates.x = anchorRates.x - balloonWidth;
				
				anchorRates.y = anchorRates.y + (lostArrayIndex * (lostHeightRate + BALLOON_BORDER_HEIGHT_RATE));
				
				newBalloon.SetBalloonProperties(anchorRates, balloonWidth, lostHeightRate, balloonColorLost, 0);
				
				// set the balloon text lyrics and audio cues
				audio = new AudioClip[2];

				if(itemUsed)
				{
					leftPhrasePart = USED_BEFORE_NAME;
					rightPhrasePart = USED_AFTER_NAME;
					
					audio[0] = usedAudio;
				}
				else
				{
					leftPhrasePart = DROPPED_BEFORE_NAME;
					rightPhrasePart = DROPPED_AFTER_NAME;
					
					audio[0] = droppedAudio;
				}

				strings = new string[1];
				
				strings[0] = leftPhrasePart + itemName + rightPhrasePart;
				
				audio[1] = itemSound;
				
				newBalloon.SetLines(strings, audio, !quietly);
				
				
				// start count down timer
				newBalloon.StartBalloonOpening();
			}
			else
			{
				Destroy(newBalloonObject);
			}
		}
	}
	
	/// <summary>
	/// Components are aborted before their GameObjects are destroyed. All arrays end null, so the
	/// next display call of either kind starts again from slot 0 at the lowest position.
	/// </summary>
	public void ClearBalloons()
	{
		BalloonText component;
		GameObject container;
		
		if(receivedComponents != null)
		{
			for(int arrayIndex = 0; arrayIndex < receivedComponents.Length; arrayIndex++)
			{
				component = receivedComponents[arrayIndex];
				
				if(component != null)
				{
					component.AbortBalloon();
					receivedComponents[arrayIndex] = null;
				}
			}
			
			receivedComponents = null;
		}
		
		if(receivedObjects != null)
		{
			for(int arrayIndex = 0; arrayIndex < receivedObjects.Length; arrayIndex++)
			{
				container = receivedObjects[arrayIndex];
				
				if(container != null)
				{
					Destroy(container);
					receivedObjects[arrayIndex] = null;
				}
			}
			
			receivedObjects = null;
		}
		
		if(lostComponents != null)
		{
			for(int arrayIndex = 0; arrayIndex < lostComponents.Length; arrayIndex++)
			{
				component = lostComponents[arrayIndex];
				
				if(component != null)
				{
					component.AbortBalloon();
					lostComponents[arrayIndex] = null;
				}
			}
			
			lostComponents = null;
		}
		
		if(lostObjects != null)
		{
			for(int arrayIndex = 0; arrayIndex < lostObjects.Length; arrayIndex++)
			{
				container = lostObjects[arrayIndex];
				
				if(container != null)
				{
					Destroy(container);
					lostObjects[arrayIndex] = null;
				}
			}
			
			lostObjects = null;
		}
		
		receivedElapsedTimes = null;
		lostElapsedTimes = null;
	}
	
	// Update is called once per frame
	void Update ()
	{
		GameObject newBalloonObject;
		BalloonText component;
		
		bool needsDestroying = false;
		
		GameObject[] allReceivedObjects;
		BalloonText[] allReceivedComponents;
		
		float[] allReceivedElapsedTimes;
		
		int itemIndex;
		int arraySize;
		
		// Each list is processed only when its three arrays exist and share one length; otherwise
		// that list is left untouched this frame.
		if(receivedObjects != null && 
		   receivedComponents != null && 
		   receivedElapsedTimes != null
		  )
		{
			arraySize = receivedObjects.Length;
			
			if(arraySize == receivedComponents.Length &&
			   arraySize == receivedElapsedTimes.Length
			  )
			{
				// iterate throw all received balloons
				for(itemIndex = 0; itemIndex < arraySize; itemIndex++)
				{
					// used to know whether the balloon should be removed
					needsDestroying = false;
					
					component = receivedComponents[itemIndex];
					
					if(component != null)
					{
						// Once the timer reaches displayDuration, closure starts. On every later
						// frame until the balloon reports finished, the else branch calls
						// StartBalloonClosure again. With 2 seconds at 60 frames per second,
						// counting takes about 120 frames.
						if(!component.CurrentlyFinished())
						{
							// count down until the balloon is buried automatically
							if(receivedElapsedTimes[itemIndex] < displayDuration)
							{
								receivedElapsedTimes[itemIndex] += Time.deltaTime;
								
								if(receivedElapsedTimes[itemIndex] >= displayDuration)
								{
									component.StartBalloonClosure();
								}
							}
							else
							{
								component.StartBalloonClosure();
							}
						}
						else // remove the balloon
						{
							needsDestroying = true;
						}
					}
					else
					{
						// A missing component also removes the entry; this includes one destroyed
						// elsewhere, which Unity compares as equal to null.
						needsDestroying = true;
					}

					// remove the balloon from all record lists, and destroy its object and component
					if(needsDestroying)
					{
						if(component != null)
						{
							component.AbortBalloon();
							receivedComponents[itemIndex] = null;
						}

						newBalloonObject = receivedObjects[itemIndex];
						
						if(newBalloonObject != null)
						{
							Destroy(newBalloonObject);
							receivedObjects[itemIndex] = null;
						}
							
						// Rebuilds each array one element shorter without this index; earlier
						// entries keep their index and later ones move down by one.
						if(arraySize > 1)
						{
							allReceivedObjects = new GameObject[arraySize-1];
							allReceivedComponents = new BalloonText[arraySize-1];
							allReceivedElapsedTimes = new float[arraySize-1];
							
							// copy the preceding valid elements
							for(int backwardLoop = 0; backwardLoop < itemIndex; backwardLoop ++)
							{
								allReceivedObjects[backwardLoop] = receivedObjects[backwardLoop];
								allReceivedComponents[backwardLoop] = receivedComponents[backwardLoop];
								allReceivedElapsedTimes[backwardLoop] = receivedElapsedTimes[backwardLoop];
							}
							
							// copy the forward valid elements
							for(int forwardLoop = itemIndex; forwardLoop < arraySize - 1; forwardLoop ++)
							{
								allReceivedObjects[forwardLoop] = receivedObjects[forwardLoop + 1];
								allReceivedComponents[forwardLoop] = receivedComponents[forwardLoop + 1];
								allReceivedElapsedTimes[forwardLoop] = receivedElapsedTimes[forwardLoop + 1];
							}
							
							receivedObjects = allReceivedObjects;
							receivedComponents = allReceivedComponents;
							receivedElapsedTimes = allReceivedElapsedTimes;
						}
						else
						{
							// Removing the last balloon returns the list to null, the state that
							// DisplayReceived treats as empty.
							receivedObjects = null;
							receivedComponents = null;
							receivedElapsedTimes = null;
						}
						
						// Stepping back makes the loop revisit this index, which now holds the
						// next balloon. With size 3 and index 1 removed, the loop continues at
						// index 1 of the two-element arrays, which is the former index 2.
						arraySize--;
						itemIndex--;
					}
				}
			}
		}
		
		// the same process for the lost items
		if(lostObjects != null && 
		   lostComponents != null && 
		   lostElapsedTimes != null
		   )
		{
			// The lost list follows the same steps; the allReceived locals are reused here as
			// scratch arrays.
			arraySize = lostObjects.Length;
			
			if(arraySize == lostComponents.Length &&
			   arraySize == lostElapsedTimes.Length
			   )
			{
				// iterate throw all lost balloons
				for(itemIndex = 0; itemIndex < arraySize; itemIndex++)
				{
					// used to know whether the balloon should be removed
					needsDestroying = false;
					
					component = lostComponents[itemIndex];
					
					if(component != null)
					{
						if(!component.CurrentlyFinished())
						{
							// count down until the balloon is buried automatically
							if(lostElapsedTimes[itemIndex] < displayDuration)
							{
								lostElapsedTimes[itemIndex] += Time.deltaTime;
								
								if(lostElapsedTimes[itemIndex] >= displayDuration)
								{
									component.StartBalloonClosure();
								}
							}
							else
							{
								component.StartBalloonClosure();
							}
						}
						else // remove the balloon
						{
							needsDestroying = true;
						}
					}
					else
					{
						needsDestroying = true;
					}
					
					// remove the balloon from all record lists, and destroy its object and component
					if(needsDestroying)
					{
						if(component != null)
						{
							component.AbortBalloon();
							lostComponents[itemIndex] = null;
						}

						newBalloonObject = lostObjects[itemIndex];
						
						if(newBalloonObject != null)
						{
							Destroy(newBalloonObject);
							lostObjects[itemIndex] = null;
						}
						
						if(arraySize > 1)
						{
							allReceivedObjects = new GameObject[arraySize-1];
							allReceivedComponents = new BalloonText[arraySize-1];
							allReceivedElapsedTimes = new float[arraySize-1];
							
							// copy the preceding valid elements
							for(int backwardLoop = 0; backwardLoop < itemIndex; backwardLoop ++)
							{
								allReceivedObjects[backwardLoop] = lostObjects[backwardLoop];
								allReceivedComponents[backwardLoop] = lostComponents[backwardLoop];
								allReceivedElapsedTimes[backwardLoop] = lostElapsedTimes[backwardLoop];
							}
							
							// copy the forward valid elements
							for(int forwardLoop = itemIndex; forwardLoop < arraySize - 1; forwardLoop ++)
							{
								allReceivedObjects[forwardLoop] = lostObjects[forwardLoop + 1];
								allReceivedComponents[forwardLoop] = lostComponents[forwardLoop + 1];
								allReceivedElapsedTimes[forwardLoop] = lostElapsedTimes[forwardLoop + 1];
							}
							
							lostObjects = allReceivedObjects;
							lostComponents = allReceivedComponents;
							lostElapsedTimes = allReceivedElapsedTimes;
						}
						else
						{
							lostObjects = null;
							lostComponents = null;
							lostElapsedTimes = null;
						}
						
						arraySize--;
						itemIndex--;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Received balloons are tested before lost ones, and the first one under the mouse wins. True
	/// tells the caller the click was used; false means no balloon was hit.
	/// </summary>
	public bool ReactToSingleClick()
	{
		BalloonText component;
		
		if(receivedComponents != null)
		{
			for(int arrayIndex = 0; arrayIndex < receivedComponents.Length; arrayIndex++)
			{
				component = receivedComponents[arrayIndex];
				
				if(component != null && component.ContainsMouse())
				{
					// Replays that balloon's clips and leaves the balloon and its timer as they
					// are.
					component.PlayAudioClips(0f);
					return true;
				}
			}
		}
		
		if(lostComponents != null)
		{
			for(int arrayIndex = 0; arrayIndex < lostComponents.Length; arrayIndex++)
			{
				component = lostComponents[arrayIndex];
				
				if(component != null && component.ContainsMouse())
				{
					component.PlayAudioClips(0f);
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Searches in the same order as ReactToSingleClick, but starts closing the balloon early;
	/// Update removes it once it reports finished, regardless of its timer.
	/// </summary>
	public bool ReactToDoubleClick()
	{
		BalloonText component;
		
		if(receivedComponents != null)
		{
			for(int arrayIndex = 0; arrayIndex < receivedComponents.Length; arrayIndex++)
			{
				component = receivedComponents[arrayIndex];
				
				if(component != null && component.ContainsMouse())
				{
					component.StartBalloonClosure();
					return true;
				}
			}
		}
		
		if(lostComponents != null)
		{
			for(int arrayIndex = 0; arrayIndex < lostComponents.Length; arrayIndex++)
			{
				component = lostComponents[arrayIndex];
				
				if(component != null && component.ContainsMouse())
				{
					component.StartBalloonClosure();
					return true;
				}
			}
		}
		
		return false;
	}
}
