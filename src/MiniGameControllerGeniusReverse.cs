using UnityEngine;
using UnityEngine.UI;

// This class is designed to handle the exercise in which the user is required to compose
// a specific melody by requesting individual sounds.

public class MiniGameControllerGeniusReverse : MiniGameController
{
	// Constants.
	
	// State constants.
	public const int SMALLEST_GENIUS_REVERSE_STATE = 0;

	/// <summary>
	/// Composing accepts new notes, silences and erasures; playing steps through the composed
	/// sequence one element at a time in Update.
	/// </summary>
	public const int GENIUS_REVERSE_STATE_COMPOSING = 0;
	public const int GENIUS_REVERSE_STATE_PLAYING = 1;

	public const int BIGGEST_GENIUS_REVERSE_STATE = 1;

	// Miscellaneous time constants.
	public const float MIN_SECONDS_ELEMENT_TRANSFORMATION = 0.1f;
	/// <summary>
	/// Both durations are floored at these minimums in Awake, so each played element lasts at least
	/// 0.2 seconds in total.
	/// </summary>
	public const float MIN_SECONDS_ELEMENT_EXTRA = 0.1f;

	// Characteristic constants.
	public const int MAX_NOTES_PER_LINE = 18;
	public const int MAX_NOTE_LINES = 2;

	// Name strings.
	public const string NOTE_STRING_ABSENT = "  ";
	public const string NOTE_STRING_INVALID = "null";

	// Separator element constants.
	public const string NOTE_SEPARATOR = " - ";
	public const string NOTE_LIST_END = ".";

	// Public fields.
	public float secondsElementTransformation;
	public float secondsElementExtra;

	/// <summary>
	/// Menu item indexes for the extra options, matched in SetChosenIndex; they should follow the
	/// order in which CreateInterface adds the extra captions.
	/// </summary>
	public int playOptionIndex;
	public int silentOptionIndex;
	public int eraseOptionIndex;
	
	// Protected fields.
	protected float secondsAtElementTransformation;
	protected float secondsAtElementExtra;
	/// <summary>
	/// Time between successive elements during playback, for example 0.3 plus 0.2 gives one element
	/// every 0.5 seconds.
	/// </summary>
	protected float secondsAtElementTotal;
	
	protected float elapsedSeconds;
	
	// Elements which the user is allowed to use to compose the melody.
	protected GeniusElementInterface[] geniusInterfaces;
	
	// Characteristics.
	protected int maxNotesPerLine;
	protected int maxNoteLines;
	/// <summary>
	/// Capacity of the composition: with 2 lines of 18 notes, at most 36 notes or silences can be
	/// stored.
	/// </summary>
	protected int maxCompositionNotes;

	// Sequence of the indexes of the elements which have been selected by the user.
	protected int[] compositionIndexes;
	
	protected int currentState;
	/// <summary>
	/// Number of stored elements and the slot for the next one; -1 means no composition has started
	/// or been restored yet.
	/// </summary>
	protected int currentCompositionIndex;	
	protected int currentReproductionIndex;
	
	// Extra options for the melody edition interface.
	protected string[] extraOptionCaptions;
	protected AudioClip[] extraOptionSounds;


	// Public methods.

	// Constructors.

	public MiniGameControllerGeniusReverse()
	{

	}


	// Other methods.
	
	// Awake(): initialization.
	protected override void Awake()
	{
		GameObject selectable;
		
		int count;
		
		// Initialize some fields.
		base.Awake();

		// Copy the inspector values into working fields so the minimum floors never change the
		// serialized settings.
		this.secondsAtElementTransformation = this.secondsElementTransformation;
		if (this.secondsAtElementTransformation < MIN_SECONDS_ELEMENT_TRANSFORMATION) {
			this.secondsAtElementTransformation = MIN_SECONDS_ELEMENT_TRANSFORMATION;
		}
		this.secondsAtElementExtra = this.secondsElementExtra;
		if (this.secondsAtElementExtra < MIN_SECONDS_ELEMENT_EXTRA) {
			this.secondsAtElementExtra = MIN_SECONDS_ELEMENT_EXTRA;
		}
		this.secondsAtElementTotal = this.secondsAtElementTransformation + this.secondsAtElementExtra;

		this.geniusInterfaces = null;
		if (this.selectableObjects != null) {
			count = this.selectableObjects.Length;
			if (count > 0) {
				// Kept parallel to selectableObjects, so a controller index addresses the same
				// element in both arrays; null entries mark objects without the component.
				this.geniusInterfaces = new GeniusElementInterface[count];
				for (int i = 0; i < count; i++) {
					selectable = this.selectableObjects [i];
					if (selectable != null) {
						this.geniusInterfaces [i] = selectable.GetComponent<GeniusElementInterface> ();
					} else {
						this.geniusInterfaces [i] = null;
					}
				}
			}
		}

		this.maxNotesPerLine = MAX_NOTES_PER_LINE;
		if (this.maxNotesPerLine < 1) {
			this.maxNotesPerLine = 1;
		}

		this.maxNoteLines = MAX_NOTE_LINES;
		if (this.maxNoteLines < 1) {
			this.maxNoteLines = 1;
		}

		this.maxCompositionNotes = this.maxNoteLines * this.maxNotesPerLine;
		this.compositionIndexes = new int[this.maxCompositionNotes];
		for (int i = 0; i < this.maxCompositionNotes; i++) {
			// -2 marks a slot never written; -1 is reserved for a silence, so the two must stay
			// distinct.
			this.compositionIndexes [i] = -2;
		}

		// -1 keeps Update and SetAsSelected inactive until StartInteractions switches to
		// composing.
		this.currentState = -1;

		this.currentCompositionIndex = -1;

		this.currentReproductionIndex = -1;


		this.extraOptionCaptions = null;
		this.extraOptionSounds = null;
	}


	// Methods which set and get data.
	
	// SetGameController(newGameController): associates this mini-game controller with a given game controller.
	public override void SetGameController(GameController newGameController) {
		GeniusElementInterface geniusInterface;

		HashIDs tempHashIDs;

		// Take the data from the given game controller and save it in this mini-game controller.
		base.SetGameController(newGameController);
		
		if ((this.gameController != null) && (this.geniusInterfaces != null)) {
			tempHashIDs = this.gameController.GetHashIDs ();
			if (tempHashIDs != null) {
				for (int i = 0; i < this.geniusInterfaces.Length; i++) {
					geniusInterface = this.geniusInterfaces [i];
					if (geniusInterface != null) {
						geniusInterface.SetHashIDs (tempHashIDs);
					}
				}
			}
		}
	}


	// LoadState(savedState): sets this mini-game controller's saved state if the given state's
	// identifier matches this one.
	public override bool LoadState(MiniGameSavedState savedState)
	{
		int[] stateValues;

		int valuesCount;
		
		if ((savedState != null) && (savedState.id == this.id)) {
			stateValues = savedState.stateValues;
			if (stateValues != null) {
				valuesCount = stateValues.Length;
				if (valuesCount > 0) {
					// Layout is the note count first, then that many element indexes, matching
					// GetState.
					this.currentCompositionIndex = stateValues[0];
					if (this.currentCompositionIndex < -1) {
						this.currentCompositionIndex = -1;
					}
					// The notes are copied only if the saved array holds at least the stated
					// count; otherwise the count is still restored over the current contents.
					if ((this.currentCompositionIndex > 0) && (this.compositionIndexes != null) && (stateValues.Length > this.currentCompositionIndex)) {
						for (int i = 0; i < this.currentCompositionIndex; i++) {
							if (this.compositionIndexes.Length > i) {
								this.compositionIndexes [i] = stateValues [i + 1];
							}
						}
					}

					return true;
				}
			}
		}

		return false;
	}


	// GetState(): gets this mini-game controller's state.
	public override MiniGameSavedState GetState()
	{
		MiniGameSavedState returnState = null;
		
		int[] stateValues = null;

		int valuesCount;
		
		returnState = new MiniGameSavedState();
		returnState.id = this.id;

		// The array always reserves room for the whole composition, even though only the first
		// currentCompositionIndex slots are filled; the rest stay zero.
		valuesCount = 1;
		if (this.compositionIndexes != null) {
			valuesCount += this.compositionIndexes.Length;
		}

		stateValues = new int[valuesCount];
		stateValues [0] = this.currentCompositionIndex;

		if ((this.currentCompositionIndex > 0) && (this.compositionIndexes != null)) {
			for (int i = 0; i < this.currentCompositionIndex; i++) {
				if (this.compositionIndexes.Length > i) {
					stateValues [i + 1] = this.compositionIndexes [i];
				}
			}
		}

		returnState.stateValues = stateValues;
		
		return returnState;
	}


	// StartInteractions(): makes this mini-game ready to handle user interactions.
	protected override void StartInteractions(bool lockHoveringMaterial = false, bool lockSelectionMaterial = false)
	{
		// Call base method.
		base.StartInteractions (true, true);

		// Begin the composition sequence, if the current state is not saved.
		this.currentState = GENIUS_REVERSE_STATE_COMPOSING;
		// Only a fresh game starts at zero, so a count restored by LoadState survives the restart
		// of interactions.
		if (currentCompositionIndex == -1) {
			this.currentCompositionIndex = 0;
		}
	}


	// Methods related to the user's choice confirmation interface.

	// GetInterfaceComponent(): returns the user interface's confirmation component.
	protected override MiniGameInterface GetInterfaceComponent()
	{
		if (this.miniGameInterfaceObject != null) {
			return this.miniGameInterfaceObject.GetComponent<MiniGameInterfaceMenu>();
		}

		return null;
	}


	// CreateInterface(): sets up the user interface.
	protected override void CreateInterface() {
		string[] messageLines;

		AudioClip tempSound;

		// Perform the basic user interface configurations.
		base.CreateInterface ();

		// Configure the interface further.
		if (this.interfaced) {
			// Extra options are appended after the base menu items, so their menu indexes follow
			// those items.
			if ((this.miniGameInterface != null) && (this.extraOptionCaptions != null)) {
				for (int i = 0; i < this.extraOptionCaptions.Length; i++) {
					messageLines = null;
					messageLines = new string[1];
					messageLines [0] = this.extraOptionCaptions [i];
					tempSound = null;
					if ((this.extraOptionSounds != null) && (i < this.extraOptionSounds.Length)) {
						tempSound = this.extraOptionSounds [i];
					}

					this.miniGameInterface.AddMenuItem (messageLines, tempSound, null, Color.black, true);
				}
			}
		}
	}


	// GetMessagesFromSource(): gets the messages needed to build the interface according to the current conditions.
	protected override void GetMessagesFromSource()
	{
		TextDatabase textSource;

		string[][] allLineSets;

		int lineSetsCount;

		string[] tempLineSet;

		string tempString;

		// Call base method.
		base.GetMessagesFromSource ();

		// Get the required messages.
		if (this.extraOptionCaptions == null) {
			textSource = TextDatabase.GetInstance ();

			if (textSource != null) {
				// Only the first line of each message set becomes a menu caption; an empty set
				// leaves a null caption.
				allLineSets = textSource.GetMessageCopy (3);
				if (allLineSets != null) {
					lineSetsCount = allLineSets.Length;
					if (lineSetsCount > 0) {
						this.extraOptionCaptions = new string[lineSetsCount];

						for (int i = 0; i < lineSetsCount; i++) {
							tempString = null;

							tempLineSet = allLineSets [i];
							if ((tempLineSet != null) && (tempLineSet.Length > 0)) {
								tempString = tempLineSet [0];
							}

							this.extraOptionCaptions [i] = tempString;
						}
					}

					this.extraOptionSounds = textSource.GetSounds (3);
				}
			}
		}
	}


	// FeedInterfaceMessages(): provides the user interface with interaction instructions.
	protected override void FeedInterfaceMessages()
	{
		// Declarations.
		int elementIndex;

		string[] messageLines;

		string messageLine = string.Empty;

		int lineIndex;

		// Set the message.
		if ((this.miniGameInterface != null) && (this.compositionIndexes != null)) {
			messageLines = null;
			messageLines = new string[this.maxNoteLines];
			for (int i = 0; i < this.maxNoteLines; i++) {
				messageLines[i] = null;
			}

			lineIndex = 0;
			// Builds the note list, wrapping every maxNotesPerLine notes; with 18 per line, the
			// 19th note starts the second line.
			for (int i = 0; i < this.currentCompositionIndex; i++) {
				if (this.compositionIndexes.Length > i) {
					elementIndex = this.compositionIndexes [i];
	
					// Names are joined with NOTE_SEPARATOR, and the first name on each line has no
					// leading separator.
					if (messageLine != string.Empty) {
						messageLine += NOTE_SEPARATOR;
					}
					messageLine += this.GetNameFromIndex (elementIndex);

					if (((i + 1) % this.maxNotesPerLine) == 0) {
						messageLines[lineIndex] = messageLine;
						messageLine = string.Empty;
						lineIndex++;
					}
				} else {
					break;
				}
			}

			// Add NOTE_LIST_END to the last line's end.
			if (messageLine != string.Empty) {
				messageLine += NOTE_LIST_END;
				messageLines[lineIndex] = messageLine;
			} else if ((messageLine == string.Empty) && (lineIndex > 0)) {
				messageLine = messageLines [lineIndex - 1];
				messageLine += NOTE_LIST_END;
				messageLines [lineIndex - 1] = messageLine;
			}
				
			this.miniGameInterface.SetSpeechMessage (messageLines, null);
		}

		// Call base method.
		base.FeedInterfaceMessages();
	}

	
	// ChooseCurrentMessageIndexes(): calculates the indexes corresponding
	// to the current messages to feed the user interface with.
	protected override void ChooseCurrentMessageIndexes()
	{
		this.statusLineSetIndex = 0;

		this.exitLineSetIndex = 0;

		this.speechLineSetIndex = -1;
	}


	// GetNameFromIndex(index): returns the appropriate note name for a given index.
	protected virtual string GetNameFromIndex(int index)
	{
		GeniusElementInterface tempInterface;

		string returnString;

		// A silence is shown as blank spaces so it still takes a slot in the displayed list.
		if (index == -1) {
			return NOTE_STRING_ABSENT;
		}

		if ((this.geniusInterfaces != null) && (index > -1) && (index < this.geniusInterfaces.Length)) {
			tempInterface = this.geniusInterfaces [index];
			if (tempInterface != null) {
				returnString = tempInterface.elementName;
				if (returnString != null) {
					returnString = returnString.ToUpper ();
				}
				return returnString;
			}
		}

		return NOTE_STRING_INVALID;
	}


	// SetAsSelected(selected, controllerIndex): makes a given selectable object become selected or deselected.
	public override void SetAsSelected(bool selected, int controllerIndex) {
		GeniusElementInterface geniusInterface;

		// Add the element behind the given controller index to the composition sequence, if allowed.
		if ((this.currentState == GENIUS_REVERSE_STATE_COMPOSING) && (this.geniusInterfaces != null) && (this.compositionIndexes != null) && (controllerIndex > -1) && (controllerIndex < this.geniusInterfaces.Length)) {
			// Once the composition is full the selection is ignored, but the element still reacts
			// so the player hears it.
			if (this.currentCompositionIndex < this.compositionIndexes.Length) {
				this.compositionIndexes [this.currentCompositionIndex] = controllerIndex;
				this.currentCompositionIndex++;
				this.FeedInterfaceMessages ();
			}

			geniusInterface = this.geniusInterfaces [controllerIndex];
			if (geniusInterface != null) {
		        	geniusInterface.ReactToSelection (false, this.secondsAtElementTransformation);
			}
		}
	}


	// SetChosenIndex(menuItemIndex): makes a given menu item be the one
	// chosen by the user.
	public override void SetChosenIndex(int menuItemIndex)
	{
		// Every extra option needs at least one stored element, so erase never runs below zero and
		// play never starts on an empty melody.
		if ((menuItemIndex > -1) && (this.currentCompositionIndex > 0)) {
			if (menuItemIndex == this.playOptionIndex) {
				// Play the composed musical sequence.
				this.currentState = GENIUS_REVERSE_STATE_PLAYING;
				// -1 makes Update start the first element on the next frame instead of waiting a
				// full interval.
				this.currentReproductionIndex = -1;
				this.elapsedSeconds = 0f;
			} else {
				if (menuItemIndex == this.silentOptionIndex) {
					// Register a silence in the composed musical sequence, if allowed.
					if ((this.currentState == GENIUS_REVERSE_STATE_COMPOSING) && (this.compositionIndexes != null) && (this.currentCompositionIndex < this.compositionIndexes.Length)) {
						this.compositionIndexes [this.currentCompositionIndex] = -1;
						this.currentCompositionIndex++;
						this.FeedInterfaceMessages ();
					}
				} else {
					if ((menuItemIndex == this.eraseOptionIndex) && (this.currentState == GENIUS_REVERSE_STATE_COMPOSING) && (this.compositionIndexes != null)) {
						// Remove the added note or silence from the composed melody.
						this.currentCompositionIndex--;
						// The erased slot is overwritten with -1; it lies beyond the count, so it
						// is neither shown nor played.
						if (this.currentCompositionIndex < this.compositionIndexes.Length) {
							this.compositionIndexes [this.currentCompositionIndex] = -1;
						}
						this.FeedInterfaceMessages ();
					}
				}
			}
		}
	}
	
	
	// Update(): called by every frame update cycle, before rendering.
	protected override void Update()
	{
		// Declarations.
		int controlledObjectIndex = -1;

		GeniusElementInterface geniusInterface;

		bool nextIndexActivated = false;

		// Handle the action reproduction if activated.
		base.Update ();

		if (this.initialized && !this.stopped && (this.currentState == GENIUS_REVERSE_STATE_PLAYING) && (this.compositionIndexes != null) && (this.geniusInterfaces != null)) {
			if (this.currentReproductionIndex == -1) {
				this.currentReproductionIndex = 0;
				// The first element always comes from slot 0; a silence at slot 0 plays nothing
				// but still takes one interval.
				if (this.compositionIndexes.Length > 0) {
					controlledObjectIndex = this.compositionIndexes [0];
				}

				if ((controlledObjectIndex > -1) && (controlledObjectIndex < this.geniusInterfaces.Length)) {
					geniusInterface = this.geniusInterfaces [controlledObjectIndex];
					if (geniusInterface != null) {
						geniusInterface.ReactToSelection (false, this.secondsAtElementTransformation);
					}
				}
			} else {
				this.elapsedSeconds += Time.deltaTime;
				if (this.elapsedSeconds >= this.secondsAtElementTotal) {
					this.currentReproductionIndex++;

					// Playback ends after the last stored element's interval; the state then
					// returns to composing.
					if (this.currentReproductionIndex < this.currentCompositionIndex) {
						if (this.compositionIndexes.Length > this.currentReproductionIndex) {
							controlledObjectIndex = this.compositionIndexes [this.currentReproductionIndex];
							if ((controlledObjectIndex > -1) && (controlledObjectIndex < this.geniusInterfaces.Length)) {
								geniusInterface = this.geniusInterfaces [controlledObjectIndex];
								if (geniusInterface != null) {
									geniusInterface.ReactToSelection (false, this.secondsAtElementTransformation);
								}
							}
						}

						this.elapsedSeconds = 0f;
						nextIndexActivated = true;
					}

					if (!nextIndexActivated) {
						this.currentState = GENIUS_REVERSE_STATE_COMPOSING;
					}
				}
			}
		}
	}
}
