/*
 * Runs one character's scripted interaction. The character has a list of ids, and each id plays
 * either as a dialogue loaded from TextDatabase or as a minigame whose MiniGameController id
 * matches; GameController displays both. Awake splits the ids into consecutive sets, only ids in
 * the current set may play, and UnlockNextIdSet moves on to the next set. GameController calls
 * BeginInteraction, then AdvanceMessage after each message; that method picks the next index (an
 * outer id, a pending shortcut or the next id) and ends the interaction when nothing can be shown.
 * SetGameController must run before any message can be provided, and while an interlocutor is
 * known, Update turns the character toward it.
 */
using System;
using UnityEngine;

public class InteractionController: MonoBehaviour
{




	// CONSTANTS

	// Condition types

	public const int SMALLEST_CONDITION_TYPE = 0;
	
	/// <summary>
	/// The only condition type that ShouldExist handles; the smallest and biggest bounds both equal
	/// it.
	/// </summary>
	public const int CONDITION_TYPE_OWNED_ITEM = 0;

	public const int BIGGEST_CONDITION_TYPE = 0;

	/// <summary>
	/// Fraction of the remaining yaw angle turned each frame. With 0.05, a 90 degree gap shrinks by
	/// 4.5 degrees in one frame and by 4.275 in the next, so turning slows as the character nears
	/// the target.
	/// </summary>
	public const float FACING_INTERLOCUTOR_RATE = 0.05f;

	// INSPECTOR ASSIGNED VARIABLES

	public GameObject[] miniGameObjects;

	/// <summary>
	/// Ids of this character's messages. The position of an id here is the index used by every
	/// PerId array and by idSetPerId.
	/// </summary>
	public int[] ids;

	/// <summary>
	/// Per-index flag passed on to GameController. Indexes past the end of this or the other PerId
	/// arrays read as false or null.
	/// </summary>
	public bool[] blocksMovementPerId;

	public bool[] blocksInteractionsPerId;

	public GameObject[] viewTargetPerId;
	
	/// <summary>
	/// When true for an index, only one randomly chosen message of that id's line sets is shown.
	/// </summary>
	public bool[] randomizeDialoguePerId;

	/// <summary>
	/// Holds ids, not indexes: the id to jump to on the next advance after this index was reached
	/// through an outer id.
	/// </summary>
	public int[] shortcutIdPerId;
	
	/// <summary>
	/// Indexes into ids where each later id set begins, in any order. DefineIdSets sorts them and
	/// overwrites each consumed entry with -1, so after Awake the array no longer holds them.
	/// </summary>
	public int[] idSetLockIndex;

	/// <summary>
	/// When set, ShouldExist checks conditionType with conditionElementCode against the player. The
	/// item must be owned when conditionPositive is true and must not be owned when it is false.
	/// </summary>
	public bool hasExistenceCondition;
	public int conditionType;
	public int conditionElementCode;
	public bool conditionPositive;
	
	/// <summary>
	/// Re-runs ShouldExist when the interaction ends, and asks GameController to remove this
	/// character if it fails.
	/// </summary>
	public bool checkConditionAtEnd;

	/// <summary>
	/// Awake clamps this value into the range 1 to 3 and stores it in dialogueSlot.
	/// </summary>
	public int dialogueHeightSlot;
	
	public bool facesInterlocutor;

	/// <summary>
	/// Only adds logging of the computed id sets in Awake.
	/// </summary>
	public bool debug;

	// PRIVATE ATTRIBUTES

	private MiniGameController[] miniGames;
	
	private GameController gameController;

	/// <summary>
	/// Index an interaction restarts from. It moves forward past completed non-replayable minigames
	/// and to the first id of each newly unlocked set.
	/// </summary>
	private int startingIdIndex;
	
	/// <summary>
	/// Index of the message being shown. A value of -1, or one past the end of ids, makes
	/// ProvideCurrentMessage fail, which ends the interaction.
	/// </summary>
	private int currentIdIndex;
	
	/// <summary>
	/// Pending shortcut, armed by an outer-id jump and consumed by the next advance that has no
	/// matching outer id. Its index stays -1 when no valid shortcut was found.
	/// </summary>
	private bool shortcutIdDefined;
	
	private int shortcutIdToTake;
	
	private int shortcutIdToTakeIndex;
	
	/// <summary>
	/// Set number for each index of ids, built by DefineIdSets. It stays null when ids is null, and
	/// then every index counts as being in the set.
	/// </summary>
	private int[] idSetPerId;
	
	private int currentIdSet;
	
	private int totalIdSets;
	
	/// <summary>
	/// Set by UnlockNextIdSet so that the next AdvanceMessage stays on the new set's first id
	/// instead of skipping past it.
	/// </summary>
	private bool advanceKeepsId;
	
	private int dialogueSlot;
	
	private Animator animator;
	
	private HashIDs animationHash;
	
	/// <summary>
	/// speaking, startSpeaking and forceSilence mirror the animator bools set alongside them;
	/// Update clears startSpeaking once the speaking state is reached.
	/// </summary>
	private bool speaking;
	
	private bool startSpeaking;
	
	private bool forceSilence;
	
	/// <summary>
	/// Set by BeginInteraction and cleared when the interaction ends. It is faced whenever
	/// tempInterlocutor is null.
	/// </summary>
	private GameObject defaultInterlocutor;
	
	/// <summary>
	/// View target of the current index. It is set when that index's message is provided, cleared
	/// at every advance, and takes precedence over defaultInterlocutor.
	/// </summary>
	private GameObject tempInterlocutor;
	
	private Vector3 originalForward;
	
	// METHODS
	
	// vital
	void Awake()
	{
		miniGames = null;
		// Each minigame slot keeps the position of its GameObject. A null GameObject leaves a null
		// slot, which CurrentlyAtMiniGame skips.
		if (miniGameObjects != null && miniGameObjects.Length > 0)
		{
			miniGames = new MiniGameController[miniGameObjects.Length];
			for (int i = 0; i < miniGameObjects.Length; i++)
			{
				if (miniGameObjects[i] != null)
				{
					miniGames[i] = miniGameObjects[i].GetComponent<MiniGameController>();
				}
			}
		}
		gameController = null;
		startingIdIndex = 0;
		currentIdIndex = 0;
		shortcutIdDefined = false;
		shortcutIdToTake = -1;
		shortcutIdToTakeIndex = -1;
		
		idSetPerId = null;
		currentIdSet = -1;
		totalIdSets = 0;
		// Must run before anything reads idSetPerId or currentIdSet. It leaves currentIdSet at -1
		// only when ids is null.
		DefineIdSets();
		
		advanceKeepsId = false;
		
		dialogueSlot = dialogueHeightSlot;
		// Clamps the inspector value, so 0 becomes 1 and 5 becomes 3.
		if (dialogueSlot < 1)
		{
			dialogueSlot = 1;
		}
		else if (dialogueSlot > 3)
		{
			dialogueSlot = 3;
		}
		
		animator = null;
		animationHash = null;
		
		speaking = false;
		startSpeaking = false;
		forceSilence = false;
		
		defaultInterlocutor = null;
		tempInterlocutor = null;

		originalForward = transform.forward;
		
		if (debug)
		{
			if (idSetPerId != null)
			{
				Debug.Log("Debug : InteractionController : idSetPerId = " + UsefulFunctions.ArrayToStringInt(", ", idSetPerId) + ".");
			}
			else
			{
				Debug.Log("Debug : InteractionController : idSetPerId is null.");
			}
			Debug.Log("Debug : InteractionController : totalIdSets = " + totalIdSets + ".");
		}
	}
	
	// private multi-use
	private void DefineIdSets()
	{
		// Builds idSetPerId in two passes. The first collects set start indexes in ascending
		// order; the second labels every id from each start onward with that start's set number,
		// so later starts overwrite earlier labels. Example: six ids with idSetLockIndex {4, 2}
		// give starts {0, 2, 4}, idSetPerId {0, 0, 1, 1, 2, 2} and totalIdSets 3.
		int[] idSetStartIdIndexes = null;
		int contentIndexCandidate = -1;
		int startingIdIndexCandidate = -1;
		int constrainedStartingIdIndex = -1;
		int constrainedStartingIdIndexIndex = -1;
		int totalIds = 0;
		int totalIdSetsIndexes = 0;
		int setStartIdIndex = -1;
		
		// get indexes for the first id in each id set and save in auxiliary array
		if (ids != null)
		{
			// Set 0 always starts at index 0, and each lock index adds one more set.
			totalIdSets = 1;
			if (idSetLockIndex != null)
			{
				totalIdSets += idSetLockIndex.Length;
			}
			idSetStartIdIndexes = new int[totalIdSets];
			idSetStartIdIndexes[0] = 0;
			for (int i = 1; i < totalIdSets; i++)
			{
				// Selection step: the smallest entry not yet consumed becomes this set's start and
				// is then marked -1. Negative entries count as consumed, and when none is left the
				// start stays -1.
				startingIdIndexCandidate = 0;
				constrainedStartingIdIndexIndex = -1;
				constrainedStartingIdIndex = -1;
				if (idSetLockIndex != null)
				{
					for (int j = 0; j < idSetLockIndex.Length; j++)
					{
						contentIndexCandidate = idSetLockIndex[j];
						if (contentIndexCandidate >= startingIdIndexCandidate)
						{
							if (constrainedStartingIdIndex == -1 || contentIndexCandidate < constrainedStartingIdIndex)
							{
								constrainedStartingIdIndex = contentIndexCandidate;
								constrainedStartingIdIndexIndex = j;
							}
						}
					}
					startingIdIndexCandidate = constrainedStartingIdIndex;
					if (constrainedStartingIdIndexIndex > -1)
					{
						idSetLockIndex[constrainedStartingIdIndexIndex] = -1;
					}
				}
				idSetStartIdIndexes[i] = startingIdIndexCandidate;
			}
			
			// use auxiliary array to define the array with idSets for each id
			totalIds = ids.Length;
			idSetPerId = new int[totalIds];
			for (int i = 0; i < idSetStartIdIndexes.Length; i++)
			{
				setStartIdIndex = idSetStartIdIndexes[i];
				// A start of -1 means the lock entries ran out, so no later sets are counted. A
				// start at or past ids.Length still counts as a set, but no id belongs to it.
				if (setStartIdIndex == -1)
				{
					break;
				}
				for (int j = setStartIdIndex; j < totalIds; j++)
				{
					idSetPerId[j] = totalIdSetsIndexes;
				}
				totalIdSetsIndexes++;
			}
			
			currentIdSet = 0;
			// totalIdSets now counts the sets actually labelled, not the length of the start
			// array.
			totalIdSets = totalIdSetsIndexes;
		}
	}
	

	// public general use
	public void SetGameController(GameController newGameController, int sceneReceivedIndex)
	{
		MovementController movementController = null;
		
		gameController = newGameController;
		
		if (gameController != null)
		{
			// The MovementController on the same object receives the game controller's GameObject
			// and the scene index.
			movementController = GetComponent<MovementController>();
			if (movementController != null)
			{
				movementController.SetGameControllerObject(gameController.gameObject, sceneReceivedIndex);
			}
			
			animationHash = gameController.GetHashIDs();
			// The animator is only looked up when hash ids exist; otherwise the animation methods
			// do nothing.
			if (animationHash != null)
			{
				animator = GetComponent<Animator>();
			}
		}
	}
	
	public bool ShouldExist()
	{
		PlayerController playerController = null;
		
		// Returns true unless the condition is set and can be checked. A missing GameController or
		// player, or any condition type other than the owned-item one, keeps the character.
		if (hasExistenceCondition)
		{
			switch (conditionType)
			{
			case CONDITION_TYPE_OWNED_ITEM:
				if (gameController != null)
				{
					playerController = gameController.GetPlayerController();
					if (playerController != null)
					{
						if (conditionPositive)
						{
							if (!playerController.HasItem(conditionElementCode))
							{
								return false;
							}
						}
						else
						{
							if (playerController.HasItem(conditionElementCode))
							{
								return false;
							}
						}
					}
				}
				break;
			}
		}
		
		return true;
	}
	
	public void BeginInteraction(GameObject newInterlocutor)
	{
		advanceKeepsId = false;
		// A message is provided only when the interaction starts at the starting index. A
		// conversation left midway does not restart until ReadyNewInteractions resets the index.
		if (currentIdIndex == startingIdIndex)
		{
			Debug.Log("Debug : InteractionController : providing message.");
			// The interlocutor is remembered only when a message was actually shown and this
			// character turns to face it.
			if (ProvideCurrentMessage() && newInterlocutor != null && facesInterlocutor)
			{
				defaultInterlocutor = newInterlocutor;
			}
		}
	}
	
	private MiniGameController CurrentlyAtMiniGame()
	{
		// Looks up the current id among the minigames and returns the first whose id matches. It
		// returns null when the index is out of range or no minigame has that id.
		MiniGameController result = null;
		int currentId = -1;
		
		if (ids != null && currentIdIndex > -1 && currentIdIndex < ids.Length)
		{
			currentId = ids[currentIdIndex];
			
			if (miniGames != null)
			{
				for (int i = 0; i < miniGames.Length; i++)
				{
					result = miniGames[i];
					if (result != null && currentId == result.id)
					{
						return result;
					}
				}
			}
		}
		
		// all else fails
		return null;
	}
	
	/// <summary>
	/// Chooses the next index in priority order: an outer id that lies in the current set, then a
	/// pending shortcut, then the next index unless advanceKeepsId holds it in place. It then
	/// provides that message or ends the interaction.
	/// </summary>
	public void AdvanceMessage(bool useOuterId, int outerId)
	{
		MiniGameController currentMiniGame = null;
		bool innerIdFound = false;
		int newCandidateIdIndex = -1;
		bool shortcutIdFound = false;
		int innerShortcutId = -1;
		int newCandidateShortcutIdIndex = -1;
		bool innerIdSetValid = true;
		bool innerShortcutIdSetValid = true;
		
		Debug.Log("Debug : InteractionController : advancing message.");
		
		tempInterlocutor = null;
		
		// Inner Id Set
		if (useOuterId && ids != null)
		{
			// Only the first index holding outerId is considered. If that index lies in another
			// set, the search stops with nothing found.
			for (int i = 0; i < ids.Length; i++)
			{
				if (ids[i] == outerId)
				{
					if (idSetPerId != null && idSetPerId.Length > i)
					{
						innerIdSetValid = idSetPerId[i] == currentIdSet;
					}
					if (innerIdSetValid)
					{
						innerIdFound = true;
						newCandidateIdIndex = i;
						// Inner Shortcut Id Set
						if (shortcutIdPerId != null && i < shortcutIdPerId.Length)
						{
							innerShortcutId = shortcutIdPerId[i];
							// The shortcut id is matched against every index, so when it appears
							// more than once in the current set, the last such index wins.
							for (int j = 0; j < ids.Length; j++)
							{
								if (ids[j] == innerShortcutId)
								{
									if (idSetPerId != null && idSetPerId.Length > j)
									{
										innerShortcutIdSetValid = idSetPerId[j] == currentIdSet;
									}
									if (innerShortcutIdSetValid)
									{
										shortcutIdFound = true;
										newCandidateShortcutIdIndex = j;
									}
								}
							}
						}
					}
					break;
				}
			}
		}
		// Taken before currentIdIndex changes, so this is the minigame at the index just played,
		// not at the next one.
		currentMiniGame = CurrentlyAtMiniGame();
		
		// if interaction was triggered with the right id, choose my next message
		if (innerIdFound)
		{
			currentIdIndex = newCandidateIdIndex;
			
			// Armed even when no shortcut was found. Its index of -1 then makes the next plain
			// advance end the interaction.
			shortcutIdDefined = true;
			
			if (shortcutIdFound)
			{
				shortcutIdToTake = innerShortcutId;
				shortcutIdToTakeIndex = newCandidateShortcutIdIndex;
			}
			else
			{
				shortcutIdToTake = -1;
				shortcutIdToTakeIndex = -1;
			}
		}
		// if interaction was triggered with the wrong id, but a good shortcut id was chosen, do it. otherwise, go to next id in set.
		else if (shortcutIdDefined)
		{
			currentIdIndex = shortcutIdToTakeIndex;
			
			shortcutIdDefined = false;
			shortcutIdToTake = -1;
			shortcutIdToTakeIndex = -1;
		}
		else if (!advanceKeepsId)
		{
			currentIdIndex++;
		}
		else
		{
			advanceKeepsId = false;
		}
		
		if (currentMiniGame != null)
		{
			// A finished minigame that is not replayable moves startingIdIndex to the new index,
			// so later interactions begin after it.
			if (currentMiniGame.GetCompleted())
			{
				if (!currentMiniGame.replayable)
				{
					startingIdIndex = currentIdIndex;
				}
				if (!ProvideCurrentMessage())
				{
					EndInteraction();
				}
			}
			else if (innerIdFound)
			{
				if (!ProvideCurrentMessage())
				{
					EndInteraction();
				}
			}
			else
			{
				// A minigame that is not completed ends the interaction, unless the advance came
				// with a matching outer id.
				EndInteraction();
			}
		}
		else
		{
			if (!ProvideCurrentMessage())
			{
				EndInteraction();
			}
		}
	}
	
	private void EndInteraction()
	{
		bool removeAfter = false;
		
		// Clearing the interlocutor stops Update from turning toward it after the interaction.
		defaultInterlocutor = null;
		
		if (gameController != null)
		{
			if (checkConditionAtEnd)
			{
				// Example: under a positive owned-item condition, if the player no longer has the
				// item, ShouldExist returns false and the removal flag becomes true.
				removeAfter = !ShouldExist();
				Debug.Log("Debug : InteractionController : gonna end interaction with removal = " + removeAfter + ".");
				gameController.EndCurrentInteraction(this, true, removeAfter);
			}
			else
			{
				gameController.EndCurrentInteraction(this, true, false);
			}
		}
	}
	
	public void ReadyNewInteractions()
	{
		// Rewinds to the starting index so that the next BeginInteraction can provide a message
		// again.
		currentIdIndex = startingIdIndex;
	}
	
	/// <summary>
	/// Returns true only when GameController accepted a minigame or dialogue for the current index.
	/// It returns false when the index is outside the current set or range, when no GameController
	/// is set, or when initialisation is refused.
	/// </summary>
	private bool ProvideCurrentMessage()
	{
		MiniGameController currentMiniGame = null;
		bool currentBlocksMovement = false;
		bool currentBlocksInteractions = false;
		string[][] soundMessages = null;
		string[][] reducedSoundMessages = null;
		bool randomize = false;
		int pickedIndex = -1;
		TextDatabase textDatabase = null;
		Texture2D[] illustrations = null;
		Texture2D[] reducedIllustrations = null;
		bool currentIdInIdSet = true;
		
		AudioClip[] sounds = null;
		AudioClip[] reducedSounds = null;
		
		if (idSetPerId != null && currentIdIndex > -1 && idSetPerId.Length > currentIdIndex)
		{
			currentIdInIdSet = idSetPerId[currentIdIndex] == currentIdSet;
		}
		
		if (gameController != null && currentIdInIdSet)
		{
			// check if it's minigame time
			currentMiniGame = CurrentlyAtMiniGame();
			// A minigame id is never shown as dialogue; if GameController refuses the minigame,
			// the method returns false.
			if (currentMiniGame != null)
			{
				if (blocksMovementPerId != null && currentIdIndex < blocksMovementPerId.Length)
				{
					currentBlocksMovement = blocksMovementPerId[currentIdIndex];
				}
				if (blocksInteractionsPerId != null && currentIdIndex < blocksInteractionsPerId.Length)
				{
					currentBlocksInteractions = blocksInteractionsPerId[currentIdIndex];
				}
				Debug.Log("Debug : InteractionController : initializing miniGame.");
				if (gameController.InitializeMiniGame(currentMiniGame.id, this, currentBlocksMovement, currentBlocksInteractions, false))
				{
					if (viewTargetPerId != null && currentIdIndex < viewTargetPerId.Length)
					{
						tempInterlocutor = viewTargetPerId[currentIdIndex];
					}
					return true;
				}
			}
			// if not, give the dialogue
			else if(ids != null && currentIdIndex > -1 && currentIdIndex < ids.Length)
			{
				if (blocksMovementPerId != null && currentIdIndex < blocksMovementPerId.Length)
				{
					currentBlocksMovement = blocksMovementPerId[currentIdIndex];
				}
				if (blocksInteractionsPerId != null && currentIdIndex < blocksInteractionsPerId.Length)
				{
					currentBlocksInteractions = blocksInteractionsPerId[currentIdIndex];
				}
				textDatabase = TextDatabase.GetInstance();
				if (textDatabase != null)
				{
					// ReadLineSets loads the id's lines, and the message copy, sounds and
					// illustrations are then read from that state, so these calls must stay in
					// this order.
					textDatabase.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, ids[currentIdIndex]);
					soundMessages = textDatabase.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
					sounds = textDatabase.GetSounds(TextDatabase.ELEMENT_DIALOGUE);
					illustrations = textDatabase.GetIllustrations();
				}
				if (soundMessages != null && randomizeDialoguePerId != null)
				{
					if (currentIdIndex < randomizeDialoguePerId.Length)
					{
						randomize = randomizeDialoguePerId[currentIdIndex];
					}
					if (randomize && soundMessages.Length > 0)
					{
						reducedSoundMessages = new string[1][];
						reducedSounds = new AudioClip[1];
						reducedIllustrations = new Texture2D[1];
						// Example: three messages with pickedIndex 1 give one-element arrays
						// holding message 1, plus sound 1 and illustration 1 when present. Where
						// the sounds or illustrations array is shorter, that element is null.
						pickedIndex = UnityEngine.Random.Range(0, soundMessages.Length);
						reducedSoundMessages[0] = soundMessages[pickedIndex];
						if (pickedIndex < sounds.Length)
						{
							reducedSounds[0] = sounds[pickedIndex];
						}
						else
						{
							reducedSounds[0] = null;
						}
						if (pickedIndex < illustrations.Length)
						{
							reducedIllustrations[0] = illustrations[pickedIndex];
						}
						else
						{
							reducedIllustrations[0] = null;
						}
						soundMessages = reducedSoundMessages;
						sounds = reducedSounds;
						illustrations = reducedIllustrations;
					}
				}
				Debug.Log("Debug : InteractionController : initializing dialogue.");
				if (gameController.InitializeDialogue(ids[currentIdIndex], soundMessages, sounds, null, illustrations, this, currentBlocksMovement,
				                                      currentBlocksInteractions, dialogueSlot))
				{
					// The view target for this index takes over facing from the default
					// interlocutor.
					if (viewTargetPerId != null && currentIdIndex < viewTargetPerId.Length)
					{
						tempInterlocutor = viewTargetPerId[currentIdIndex];
					}
					return true;
				}
			}
		}
		
		return false;
	}
	
	public MiniGameController[] GetMiniGames()
	{
		return miniGames;
	}
	
	public void UnlockNextIdSet()
	{
		Debug.Log("Debug : InteractionController : unlocking next id set.");
		// Does nothing on the last set. Otherwise it moves the current and starting indexes to the
		// first index labelled with the new set, drops any pending shortcut, and sets
		// advanceKeepsId so the next AdvanceMessage shows that id.
		if (currentIdSet < totalIdSets - 1)
		{
			currentIdSet++;
			if (idSetPerId != null && ids != null)
			{
				for (int i = 0; i < idSetPerId.Length; i++)
				{
					if (idSetPerId[i] == currentIdSet)
					{
						if (ids.Length > i)
						{
							currentIdIndex = i;
							startingIdIndex = i;
							shortcutIdDefined = false;
							shortcutIdToTake = -1;
							shortcutIdToTakeIndex = -1;
							advanceKeepsId = true;
						}
						else
						{
							currentIdSet--;
						}
						break;
					}
				}
			}
		}
	}
	
	public void TriggerDialogueAnimation()
	{
		// Lifts forced silence and raises both speaking bools. Update lowers startSpeaking once
		// the animator reaches a speaking or delaying state.
		if (animationHash != null && animator != null)
		{
			forceSilence = false;
			animator.SetBool(animationHash.forceSilenceBool, false);
			startSpeaking = true;
			animator.SetBool(animationHash.startSpeakingBool, true);
			speaking = true;
			animator.SetBool(animationHash.speakingBool, true);
		}
	}
	
	void Update()
	{
		AnimatorStateInfo currentAnimatorStateInfo = new AnimatorStateInfo();
		int currentStateHash = -1;
		MovementController movementController = null;
		bool movementToTarget = false;
		
		// check for start speaking animation ending
		if (animationHash != null && animator != null && startSpeaking)
		{
			currentAnimatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
			currentStateHash = currentAnimatorStateInfo.nameHash;
			// Only layer 0 is checked; until it reaches one of these states, the start bool stays
			// raised.
			if (currentStateHash == animationHash.speakingState || currentStateHash == animationHash.delayingAnimationState)
			{
				startSpeaking = false;
				animator.SetBool(animationHash.startSpeakingBool, false);
			}
		}
		if (facesInterlocutor)
		{
			movementController = GetComponent<MovementController>();
			if (movementController != null)
			{
				movementToTarget = movementController.HasTarget();
			}
			// Facing is skipped while the MovementController has a target, so walking keeps its
			// own heading.
			if (!movementToTarget)
			{
				FaceTargetDirection();
			}
		}
	}
	
	public void CancelDialogueAnimation()
	{
		// Reverses TriggerDialogueAnimation: every speaking bool is lowered and forceSilence is
		// raised.
		if (animationHash != null && animator != null)
		{
			startSpeaking = false;
			animator.SetBool(animationHash.startSpeakingBool, false);
			forceSilence = true;
			animator.SetBool(animationHash.forceSilenceBool, true);
			speaking = false;
			animator.SetBool(animationHash.speakingBool, false);
		}
	}
	
	private void FaceTargetDirection()
	{
		Vector3 target = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 currentDirection = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 cross = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 newRotation = new Vector3(0.0f, 0.0f, 0.0f);
		float angle = 0.0f;
		float rotationAmount = 0.0f;
		
		if (tempInterlocutor != null)
		{
			target = tempInterlocutor.transform.position - transform.position;
		}
		else if (defaultInterlocutor != null)
		{
			target = defaultInterlocutor.transform.position - transform.position;
		}
		else
		{
			return;
		}
		
		// Both vectors are flattened onto the horizontal plane, so only yaw changes.
		target.y = 0.0f;
		currentDirection = new Vector3(transform.forward.x, 0.0f, transform.forward.z);
		
		// Vector3.Angle is unsigned, from 0 to 180 degrees. Angles under 0.01 count as already
		// facing the target.
		angle = Vector3.Angle(currentDirection, target);
		if (angle < 0.01f)
		{
			return;
		}
		
		cross = Vector3.Cross(currentDirection, target);
		rotationAmount = FACING_INTERLOCUTOR_RATE * angle;
		// The sign of the cross product's y tells the side. It is positive when the target is to
		// the right, which matches a positive yaw; a negative y turns the other way.
		if (Vector3.Dot(Vector3.up, cross) < 0.0f)
		{
			rotationAmount = -rotationAmount;
		}
		
		newRotation = transform.rotation.eulerAngles;
		newRotation.y += rotationAmount;
		transform.rotation = Quaternion.Euler(newRotation);
	}
}
