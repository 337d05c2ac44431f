using UnityEngine;
using UnityEngine.UI;

// This class is designed to handle the color exercise.

public class MiniGameControllerMaterials : MiniGameController
{
	// Constants.
	public const string DEFAULT_OPTION_CAPTION = "Cor Original";
	public const string ABSENT_ITEM_CAPTION = "Sem Tinta";
	public const string INVALID_ITEM_CODE_CAPTION = "InvalidItemCode";

	
	// Public fields.

	// Main materials.
	public Material[] selectableMaterials;
	/// <summary>
	/// Parallel to selectableMaterials; entry 0 is never read, because option 0 is the original
	/// color and needs no item.
	/// </summary>
	public int[] neededItemCodes;

	// Special objects.
	public GameObject transformationTarget;

	// Indexes.
	public int requestedMaterialIndex;

	// Hierarchy links.
	public GameObject animatedSubject;

	// Specific images.
	public Texture2D[] itemAbsenceIcons;
	public Texture2D[] itemPresenceIcons;

	
	// Private fields.
	private Renderer targetRenderer;

	// Special objects.
	private PlayerController player;

	// Eligible selections.
	private bool[] shownItems;

	// Chosen values.
	private int chosenMaterialIndex;

	// Animation data.
	private Animator anim;
	private HashIDs hash;

	// Textual content.
	private string defaultOptionCaption;
	private AudioClip defaultOptionSound;
	private string absentItemCaption;
	private AudioClip absentItemSound;
	private string invalidItemCodeCaption;
	
	private string[][] dialogueLineSets;
	private AudioClip[] dialogueSounds;

	private bool playSpeech;

	// Activity auxiliary data.
	private bool startSpeaking;
	private bool forceSilence;
	private bool happy;
	

	// Public methods.

	// Constructors.

	public MiniGameControllerMaterials()
	{

	}


	// Other methods.

	// Awake(): initialization.
	protected override void Awake()
	{
		GameObject tempRootObject;

		// Call base method.
		base.Awake ();

		// Materials are applied through this renderer; without it choices are recorded but nothing
		// changes visually.
		this.targetRenderer = null;
		if (this.transformationTarget != null) {
			this.targetRenderer = this.transformationTarget.GetComponent<Renderer> ();
		}

		this.player = null;
		this.shownItems = null;

		this.chosenMaterialIndex = -1;

		this.anim = null;
		this.hash = null;

		this.defaultOptionCaption = DEFAULT_OPTION_CAPTION;
		this.defaultOptionSound = null;
		this.absentItemCaption = ABSENT_ITEM_CAPTION;
		this.absentItemSound = null;
		this.invalidItemCodeCaption = INVALID_ITEM_CODE_CAPTION;
		this.dialogueLineSets = null;
		this.dialogueSounds = null;
		this.playSpeech = false;
		
		this.startSpeaking = false;
		this.forceSilence = false;
		this.happy = false;
	}


	// Methods which set and get data.
	
	// SetGameController(newGameController): associates this mini-game controller with a given game controller.
	public override void SetGameController(GameController newGameController) {
		GameObject playerObject;

		// Take the data from the given game controller and save it in this mini-game controller.
		base.SetGameController(newGameController);

		if (this.gameController != null) {
			playerObject = this.gameController.GetPlayer ();
			if (playerObject != null) {
				this.player = playerObject.GetComponent<PlayerController> ();
			}

			this.hash = this.gameController.GetHashIDs();
			if ((this.hash != null) && (this.animatedSubject != null)) {
				this.anim = this.animatedSubject.GetComponent<Animator> ();
			}
		}
	}


	// LoadState(savedState): sets this mini-game controller's saved state if the given state's
	// identifier matches this one.
	public override bool LoadState(MiniGameSavedState savedState)
	{
		// Declarations.
		int[] stateValues;

		int savedMaterialIndex;
		
		Material savedMaterial;

		// Extract the data.
		if ((savedState != null) && (savedState.id == this.id)) {
			stateValues = savedState.stateValues;
			if ((stateValues != null) && (stateValues.Length > 0)) {
				savedMaterialIndex = stateValues [0];

				// An out-of-range index rejects the whole state, so the previous choice and
				// completion are kept.
				if ((this.selectableMaterials != null) && (this.transformationTarget != null) && (savedMaterialIndex > -1) && (this.selectableMaterials.Length > savedMaterialIndex)) {
					savedMaterial = this.selectableMaterials [savedMaterialIndex];
					if (this.targetRenderer != null) {
						this.targetRenderer.material = savedMaterial;
					}

					this.chosenMaterialIndex = savedMaterialIndex;
					// Completion and the happy pose are recomputed from the restored choice rather
					// than saved.
					this.completed = this.EvaluateCompletion();

					if ((this.anim != null) && (this.hash != null)) {
						this.happy = this.completed;
						anim.SetBool(hash.happyBool, this.happy);
					}
					
					return true;
				}
			}
		}

		// Do not load, if data is erroneous.
		return false;
	}


	// GetState(): gets this mini-game controller's state.
	public override MiniGameSavedState GetState()
	{
		MiniGameSavedState returnState = null;
		int[] stateValues = null;

		// Extract the data.
		returnState = new MiniGameSavedState();
		returnState.id = this.id;

		stateValues = new int[1];
		// Saves -1 when nothing has been chosen; LoadState rejects that and returns false.
		stateValues[0] = this.chosenMaterialIndex;

		returnState.stateValues = stateValues;
		
		return returnState;
	}

	
	// Methods related to the user's choice interface.
	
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
		// Declarations.
		int itemCode;

		Material equipment;

		string[][] lineSets;
		string[] singleLines;
		AudioClip[] sounds;

		ItemDatabase itemDatabase = null;

		bool anyMaterial;

		Color[] lineColors;
		Color defaultLineColor;

		float fractionOffset;

		bool interfaceBuilt;

		Texture2D tempImage = null;

		// Declare and initialize some auxiliary variables.
		this.playSpeech = true;

		// Begin with the base method.
		base.CreateInterface ();

		// The interface depends on the existence of selectable materials.
		if (this.selectableMaterials == null) {
			this.interfaced = false;
		} else if (this.selectableMaterials.Length < 1) {
			this.interfaced = false;
		}

		// Build the interface.
		if (this.interfaced && (this.miniGameInterface != null)) {
			// Configure the selectable items.
			this.shownItems = new bool[this.selectableMaterials.Length];

			lineSets = new string[this.selectableMaterials.Length][];
			sounds = new AudioClip[this.selectableMaterials.Length];
			lineColors = new Color[this.selectableMaterials.Length];
			for (int i = 0; i < this.shownItems.Length; i++) {
				this.shownItems [i] = true;

				// Configure the data.
				singleLines = new string[1];
				// Option 0 always restores the original color and takes its caption and sound from
				// the text source.
				if (i != 0) {
					equipment = this.selectableMaterials [i];
					if (equipment != null) {
						singleLines [0] = equipment.name;
					} else {
						singleLines [0] = "null material";
					}
					sounds [i] = null;
				} else {
					singleLines [0] = this.defaultOptionCaption;
					sounds [0] = this.defaultOptionSound;
				}
				lineSets [i] = singleLines;
				lineColors [i] = Color.black;
			}

			// Show items that are in possession of the player.
			if (this.neededItemCodes != null) {
				if (this.gameController != null) {
					itemDatabase = this.gameController.GetItemDatabase ();
				}
				// Each paint option is hidden until the player is shown to own the needed item.
				for (int i = 1; i < this.neededItemCodes.Length; i++) {
					if (i < this.shownItems.Length) {
						this.shownItems [i] = false;

						itemCode = this.neededItemCodes [i];
						singleLines = new string[1];
						// Only item codes 0 to 20 are accepted; other codes show the invalid
						// caption and keep the option hidden.
						if ((itemCode >= 0) && (itemCode <= 20)) {
							// Without a player the option stays hidden and keeps the material name
							// as its caption.
							if (this.player != null) {
								if (this.player.HasItem (itemCode)) {
									if (itemDatabase != null) {
										singleLines = new string[1];
										singleLines [0] = itemDatabase.GetNameFromCode (itemCode);
										lineSets [i] = singleLines;
										sounds [i] = itemDatabase.GetSoundFromCode (itemCode);
									}
									this.shownItems [i] = true;
								} else {
									singleLines = new string[1];
									singleLines [0] = this.absentItemCaption;
									lineSets [i] = singleLines;
									sounds [i] = this.absentItemSound;
								}
							}
						} else {
							singleLines = new string[1];
							singleLines [0] = this.invalidItemCodeCaption;
							lineSets [i] = singleLines;
							sounds [i] = null;
						}

						// Owned paints get a caption color by item code; any other code stays
						// black.
						if (this.shownItems[i]) {
							switch (itemCode) {
							case 6:
								lineColors [i] = new Color (1f, 0.2f, 0.2f, 1f);
								break;
							case 7:
								lineColors [i] = new Color (0.3f, 1f, 0.25f, 1f);
								break;
							case 8:
								lineColors [i] = new Color (0, 0.6f, 1f, 1f);
								break;
							case 9:
								lineColors [i] = Color.yellow;
								break;
							case 10:
								lineColors [i] = new Color (1f, 0.5f, 0f, 1f);
								break;
							case 11:
								lineColors [i] = new Color (0.5f, 0.2f, 1f, 1f);
								break;
							case 12:
								lineColors [i] = new Color (1f, 0.5f, 0.6f, 1f);
								break;
							}
						}
					}
				}
			}

			// Show the menu items.
			interfaceBuilt = false;
			for (int i = 0; i < this.shownItems.Length; i++) {
				if (i != 0) {
					if (!this.shownItems[i]) {
						anyMaterial = false;
						if ((this.itemAbsenceIcons != null) && (this.itemAbsenceIcons.Length > i)) {
							// tempImage carries over from the previous option when no icon exists
							// for this index, so an option can show the last icon.
							tempImage = this.itemAbsenceIcons [i];
							if (tempImage != null) {
								anyMaterial = true;
							}
						}
					} else {
						anyMaterial = true;
						if ((this.itemPresenceIcons != null) && (this.itemPresenceIcons.Length > i)) {
							tempImage = this.itemPresenceIcons [i];
						}
					}
				} else {
					// The original color option is always added as not needing material.
					anyMaterial = false;
				}

				this.miniGameInterface.AddMenuItem(lineSets[i], sounds[i], tempImage, lineColors[i], anyMaterial);
				interfaceBuilt = true;
			}

			if (!interfaceBuilt) {
				this.interfaced = false;
			}
		} else {
			this.interfaced = false;
		}
	}
	

	// SetChosenIndex(menuItemIndex): makes a given menu item be the one which has been chosen
	// by the user as the target material for the Transformation Exercise.
	public override void SetChosenIndex(int menuItemIndex)
	{
		Material setMaterial;

		// A hidden option (paint not owned) is ignored, but completion and messages are still
		// refreshed below.
		if ((this.selectableMaterials != null) && (this.shownItems != null) && (menuItemIndex > -1) && (menuItemIndex < this.selectableMaterials.Length) && (menuItemIndex < this.shownItems.Length) && this.shownItems[menuItemIndex]) {
			// Effect the material change indicated by the user.
			setMaterial = this.selectableMaterials [menuItemIndex];
			if (this.targetRenderer != null) {
				this.targetRenderer.material = setMaterial;
			}

			this.chosenMaterialIndex = menuItemIndex;
		}

		this.completed = this.EvaluateCompletion();

		// Make the hollow character react to a match with the conclusion condition.
		if ((this.anim != null) && (this.hash != null)) {
			happy = completed;
			anim.SetBool(hash.happyBool, this.happy);

			Debug.Log ("Debug : MiniGameControllerMaterials : setting happy to " + happy + ".");
		}

		// Update the visual interface instructions.
		this.FeedInterfaceMessages ();
	}

	
	// GetMessagesFromSource(): gets the messages needed to build the interface according to the current conditions.
	protected override void GetMessagesFromSource()
	{
		TextDatabase textSource;

		string[] tempLineSet;

		// Call base method.
		base.GetMessagesFromSource ();

		// Get the required messages.
		if (this.dialogueLineSets == null) {
			textSource = TextDatabase.GetInstance ();

			if (textSource != null) {
				// Message set 0 gives the default caption and set 1 the absent-paint caption;
				// missing sets keep the built-in text.
				this.dialogueLineSets = textSource.GetMessageCopy (3);
				if (this.dialogueLineSets != null) {
					if (this.dialogueLineSets.Length > 0) {
						tempLineSet = this.dialogueLineSets [0];
						if ((tempLineSet != null) && (tempLineSet.Length > 0)) {
							this.defaultOptionCaption = tempLineSet [0];
						}
					}

					if (this.dialogueLineSets.Length > 1) {
						tempLineSet = this.dialogueLineSets [1];
						if ((tempLineSet != null) && (tempLineSet.Length > 0)) {
							this.absentItemCaption = tempLineSet [0];
						}
					}
				}

				this.dialogueSounds = textSource.GetSounds (3);
				if (this.dialogueSounds != null) {
					if (this.dialogueSounds.Length > 0) {
						this.defaultOptionSound = this.dialogueSounds[0];
					}
					if (this.dialogueSounds.Length > 1) {
						this.absentItemSound = this.dialogueSounds [1];
					}
				}

			}
		}
	}


	// ChooseCurrentMessageIndexes(): calculates the indexes corresponding
	// to the current messages to feed the user interface with.
	protected override void ChooseCurrentMessageIndexes()
	{
		int oldSpeechIndex;

		oldSpeechIndex = this.speechLineSetIndex;
		if (this.completed) {
			this.speechLineSetIndex = 1;
		} else {
			this.speechLineSetIndex = 0;
		}
		// Speech replays only when the completion state flips the speech line set.
		if (this.speechLineSetIndex != oldSpeechIndex) {
			this.playSpeech = true;
		}

		this.statusLineSetIndex = 0;

		this.exitLineSetIndex = 0;
	}


	// FeedInterfaceMessages(): provides the user interface with interaction instructions.
	protected override void FeedInterfaceMessages()
	{
		// Call base method.
		base.FeedInterfaceMessages ();

		Debug.Log ("Debug : MiniGameControllerMaterials : feeding interface messages. playSpeech = " + playSpeech + ".");

		// Start the speech audio, if necessary. Make the hollow character start speaking as well.
		if (this.playSpeech && (this.miniGameInterface != null)) {
			this.miniGameInterface.PlaySpeechAudio (0f);
			// Cleared after playing so later feeds without a speech change stay silent.
			this.playSpeech = false;
			if ((this.anim != null) && (this.hash != null)) {
				this.forceSilence = false;
				this.anim.SetBool (this.hash.forceSilenceBool, false);
				this.startSpeaking = true;
				this.anim.SetBool (this.hash.startSpeakingBool, true);
				Debug.Log ("Debug : MiniGameControllerMaterials : setting startSpeaking to " + startSpeaking + ".");
			}
		}
	}


	// Update(): called by every frame update cycle, before rendering.
	protected override void Update()
	{
		AnimatorStateInfo tempStateInfo;
		tempStateInfo = new AnimatorStateInfo ();

		// Handle the hollow character's speech start transition, if necessary.
		if ((this.anim != null) && (this.hash != null)) {
			if (this.startSpeaking) {
				tempStateInfo = this.anim.GetCurrentAnimatorStateInfo(0);
				// startSpeaking is held until the animator reaches a speaking state, so the
				// transition isn't lost to a one-frame pulse.
				if ((tempStateInfo.nameHash == this.hash.speakingHappyState) || (tempStateInfo.nameHash == this.hash.speakingUnhappyState)) {
					this.startSpeaking = false;
					this.anim.SetBool (this.hash.startSpeakingBool, false);
				}
			}
		}

		// Call base method.
		base.Update ();
	}


	// EvaluateCompletion(): evaluates whether the required conditions have been met.
	public override bool EvaluateCompletion()
	{
		if (this.chosenMaterialIndex == this.requestedMaterialIndex) {
			return true;
		}

		return false;
	}
}
