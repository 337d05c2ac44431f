/*
 * Base Unity component that runs a mini-game's lifecycle. It links each selectable object's
 * SelectionController back to itself. When Initialize runs, it turns on hovering and selection,
 * creates an interface from a prefab, loads speech, status and exit messages from the TextDatabase
 * and opens the interface. Each frame, Update polls EvaluateClosure until interactions have
 * stopped and the interface reports closed; it then clears the interface, evaluates completion and
 * asks the GameController to react once. SetInitializationPermission(true) must come before
 * Initialize, and DestroyInterface acts only after closure; subclasses override the virtual hooks.
 */
using UnityEngine;

public class MiniGameController : MonoBehaviour
{
	public GameObject[] selectableObjects;
	public int id;
	public int[] branchingIds;
	public GameObject miniGameInterfaceModel;
	public bool hidesLocalInterface;
	public bool hidesBackgroundMusic;
	public bool allowedWithScene;
	public bool startsWithScene;
	public bool replayable;
	public bool savesState;
	public bool ownCamera;
	public bool camTranslationEnabled;
	public bool camRotationEnabled;
	/// <summary>
	/// GetCameraPropertySet picks one of these three positions by screenProportionMode: 0 (or any
	/// unknown value) gives SN, 1 gives TT and 2 gives PM.
	/// </summary>
	public Vector3 camFixedPositionSN;
	public Vector3 camFixedPositionTT;
	public Vector3 camFixedPositionPM;
	public Vector3 camFixedRotationDegrees;
	public Vector3 camProjectionsFromPlayer;
	public Vector3 camRotationFromPlayerDegrees;
	/// <summary>
	/// Parallel to selectableObjects, so index k names the same object in both; an entry is null
	/// where the object is null or has no SelectionController.
	/// </summary>
	protected SelectionController[] selectionControllers;
	protected GameController gameController;
	/// <summary>
	/// Gate for Initialize; Update clears it when a non-replayable mini-game closes completed, so
	/// that mini-game cannot start again.
	/// </summary>
	protected bool allowed;
	protected bool initialized;
	protected bool stopped;
	protected bool interfaced;
	protected bool opened;
	protected bool closed;
	protected bool completed;
	/// <summary>
	/// Ensures ReactToMiniGameClosure is called at most once per session; CloseImmediately sets it
	/// so Update never calls it.
	/// </summary>
	protected bool requestedReaction;
	protected GameObject miniGameInterfaceObject;
	protected MiniGameInterface miniGameInterface;
	protected string[][] speechLineSets;
	protected string[][] statusLineSets;
	protected string[][] exitLineSets;
	/// <summary>
	/// An index of -1 means FeedInterfaceMessages sends no message of that kind.
	/// </summary>
	protected int speechLineSetIndex;
	protected int statusLineSetIndex;
	protected int exitLineSetIndex;
	protected AudioClip[] speechSounds;
	protected AudioClip[] statusSounds;
	protected AudioClip[] exitSounds;
	/// <summary>
	/// Together with branchingIdSet false, -1 means no branch has been chosen.
	/// </summary>
	protected int chosenBranchingId;
	protected bool branchingIdSet;
	protected AudioSource audioSource;
	protected int screenProportionMode;


	protected virtual void Awake()
	{
		int k;
		GameObject selObj = null;
		selectionControllers = null;
		// When selectableObjects is null, selectionControllers stays null and every loop over it
		// is skipped.
		if (selectableObjects != null)
		{
			selectionControllers = new SelectionController[selectableObjects.Length];
			for (k=0; k<selectableObjects.Length; k++)
			{
				selObj = selectableObjects[k];
				if (selObj != null)
				{
					selectionControllers[k] = selObj.GetComponent<SelectionController>();
				}
				else
				{
					selectionControllers[k] = null;
				}
			}
		}
		gameController = null;
		allowed = false;
		initialized = false;
		stopped = false;
		interfaced = false;
		opened = false;
		closed = false;
		completed = false;
		requestedReaction = false;
		miniGameInterfaceObject = null;
		miniGameInterface = null;
		speechLineSets = null;
		statusLineSets = null;
		exitLineSets = null;
		speechLineSetIndex = -1;
		statusLineSetIndex = -1;
		exitLineSetIndex = -1;
		speechSounds = null;
		statusSounds = null;
		exitSounds = null;
		chosenBranchingId = -1;
		branchingIdSet = false;
		// May be null, in which case PlayAudioClip plays nothing and returns false.
		audioSource = GetComponent<AudioSource>();
		screenProportionMode = 0;
	}

	public virtual void SetGameController(GameController newGameController)
	{
		gameController = newGameController;
		if (gameController != null)
		{
			screenProportionMode = gameController.GetScreenProportionMode();
		}
	}

	public virtual bool LoadState(MiniGameSavedState savedState)
	{
		// The base accepts any state whose id matches and restores nothing, matching GetState,
		// which saves null stateValues; for example, id 3 with savedState.id 3 returns true.
		if ((savedState != null) &&
		    (savedState.id == id))
		{
			return true;
		}
		return false;
	}

	public virtual MiniGameSavedState GetState()
	{
		MiniGameSavedState state = null;
		state = new MiniGameSavedState();
		state.id = id;
		state.stateValues = null;
		return state;
	}

	public void SetInitializationPermission(bool permitted)
	{
		allowed = permitted;
	}

	/// <summary>
	/// Runs the stages in order, and each stage sets the flag the next one checks. Reset undoes a
	/// partial start when no interface component is found or the interface does not open. Returns
	/// false when already initialized or not allowed.
	/// </summary>
	public virtual bool Initialize()
	{
		if (!initialized)
		{
			if (allowed)
			{
				StartInteractions();
				if ((initialized) && (!stopped))
				{
					CreateInterface();
					if (interfaced)
					{
						OpenInterface();
						if ((opened) && (!closed))
						{
							// requestedReaction is cleared so that Update can notify the
							// GameController when this session closes.
							completed = EvaluateCompletion();
							requestedReaction = false;
							return true;
						}
						else
						{
							Reset();
						}
					}
					else
					{
						Reset();
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The lock flags leave the material toggles untouched. Passing k lets selection callbacks such
	/// as SetAsSelected name the object by index.
	/// </summary>
	protected virtual void StartInteractions(bool lockHoveringMaterial = false, bool lockSelectionMaterial = false)
	{
		int k;
		SelectionController selectionCtrlr = null;
		if (selectionControllers != null)
		{
			for (k=0; k<selectionControllers.Length; k++)
			{
				selectionCtrlr = selectionControllers[k];
				if (selectionCtrlr != null)
				{
					selectionCtrlr.SetMiniGameController(this, k);
					selectionCtrlr.SetHoveringEnabled(true);
					selectionCtrlr.SetSelectionEnabled(true);
					if (!lockHoveringMaterial)
					{
						selectionCtrlr.SetHoveringMaterialEnabled(true);
					}
					if (!lockSelectionMaterial)
					{
						selectionCtrlr.SetSelectionMaterialEnabled(true);
					}
				}
			}
		}
		// Any branch left from an earlier session is discarded.
		chosenBranchingId = -1;
		branchingIdSet = false;
		initialized = true;
		stopped = false;
	}

	protected virtual void CreateInterface()
	{
		if ((initialized) && (miniGameInterface == null))
		{
			// A prefab is instantiated only when no interface object exists yet, so a leftover
			// object is reused.
			if ((miniGameInterfaceObject == null) &&
			    (miniGameInterfaceModel != null))
			{
				miniGameInterfaceObject = Instantiate(miniGameInterfaceModel, Vector3.zero, Quaternion.identity) as GameObject;
			}
			if (miniGameInterface == null)
			{
				miniGameInterface = GetInterfaceComponent();
				if (miniGameInterface != null)
				{
					miniGameInterface.SetController(this);
					// interfaced becomes true only if the object carries a MiniGameInterface,
					// which Initialize requires.
					interfaced = true;
				}
			}
			GetMessagesFromSource();
			FeedInterfaceMessages();
		}
	}

	protected virtual MiniGameInterface GetInterfaceComponent()
	{
		if (miniGameInterfaceObject != null)
		{
			return miniGameInterfaceObject.GetComponent<MiniGameInterface>();
		}
		return null;
	}

	protected virtual void OpenInterface()
	{
		if (miniGameInterface != null)
		{
			miniGameInterface.Open();
			opened = true;
			closed = false;
		}
	}

	/// <summary>
	/// Disables hovering and selection but not their materials; setting stopped is what lets
	/// EvaluateClosure report closure.
	/// </summary>
	public virtual void CeaseInteractions()
	{
		int k;
		SelectionController selectionCtrlr = null;
		if ((initialized) && (!stopped))
		{
			if (selectionControllers != null)
			{
				for (k=0; k<selectionControllers.Length; k++)
				{
					selectionCtrlr = selectionControllers[k];
					if (selectionCtrlr != null)
					{
						selectionCtrlr.SetSelectionEnabled(false);
						selectionCtrlr.SetHoveringEnabled(false);
					}
				}
			}
			stopped = true;
		}
	}

	/// <summary>
	/// Clear is used when immediately is true, otherwise Close; the closed flag is not set here but
	/// is detected later through EvaluateClosure.
	/// </summary>
	public void CloseInterface(bool immediately = false)
	{
		if ((opened) &&
		    (!closed) &&
		    (miniGameInterface != null))
		{
			if (immediately)
			{
				miniGameInterface.Clear();
			}
			else
			{
				miniGameInterface.Close();
			}
		}
	}

	protected virtual void Update()
	{
		if ((initialized) && (!closed))
		{
			// Closure needs stopped, so a closed interface alone does not end the mini-game until
			// CeaseInteractions has run.
			closed = EvaluateClosure();
			if (closed)
			{
				if (miniGameInterface != null)
				{
					miniGameInterface.Clear();
				}
				completed = EvaluateCompletion();
				if ((gameController != null) && (!requestedReaction))
				{
					if ((completed) && (!replayable))
					{
						allowed = false;
					}
					gameController.ReactToMiniGameClosure();
					requestedReaction = true;
				}
			}
		}
	}

	/// <summary>
	/// With no interface, the result equals stopped; for example, stopped true while the
	/// interface's GetClosed returns false gives false.
	/// </summary>
	public virtual bool EvaluateClosure()
	{
		bool isClosed = true;
		isClosed = stopped;
		if ((isClosed) &&
		    (miniGameInterface != null))
		{
			isClosed = miniGameInterface.GetClosed();
		}
		return isClosed;
	}

	public virtual bool EvaluateCompletion()
	{
		return false;
	}

	public virtual void CloseImmediately()
	{
		CeaseInteractions();
		CloseInterface(true);
		if (!closed)
		{
			closed = EvaluateClosure();
		}
		completed = EvaluateCompletion();
		// Marks the reaction as done so Update will not call ReactToMiniGameClosure for this
		// session.
		requestedReaction = true;
	}

	public void DestroyInterface()
	{
		// Requires closed; clearing initialized lets Initialize run again later.
		if ((closed) && (miniGameInterface != null))
		{
			miniGameInterface = null;
			if (miniGameInterfaceObject != null)
			{
				Destroy(miniGameInterfaceObject);
				miniGameInterfaceObject = null;
			}
			initialized = false;
		}
	}

	private void Reset()
	{
		CeaseInteractions();
		CloseInterface(true);
		// closed is forced true so DestroyInterface passes its guard; then every flag but allowed
		// returns to its state before initialization.
		closed = true;
		DestroyInterface();
		initialized = false;
		stopped = false;
		interfaced = false;
		opened = false;
		closed = false;
		completed = false;
		requestedReaction = false;
	}

	public bool GetAllowed()
	{
		return allowed;
	}

	public bool GetInitialized()
	{
		return initialized;
	}

	public bool GetStopped()
	{
		return stopped;
	}

	public bool GetOpened()
	{
		return opened;
	}

	public bool GetClosed()
	{
		return closed;
	}

	public bool GetCompleted()
	{
		return completed;
	}

	public MiniGameInterface GetInterface()
	{
		return miniGameInterface;
	}

	protected virtual void GetMessagesFromSource()
	{
		TextDatabase textDatabase = null;
		textDatabase = TextDatabase.GetInstance();
		if (textDatabase != null)
		{
			textDatabase.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, id);
			// Each set is fetched only while null, so messages load once and are reused on every
			// replay. The sounds at each index pair with the line set at the same index.
			if (speechLineSets == null)
			{
				speechLineSets = textDatabase.GetMessageCopy(TextDatabase.ELEMENT_SPEECH);
				speechSounds = textDatabase.GetSounds(TextDatabase.ELEMENT_SPEECH);
			}
			if (statusLineSets == null)
			{
				statusLineSets = textDatabase.GetMessageCopy(TextDatabase.ELEMENT_STATUS);
				statusSounds = textDatabase.GetSounds(TextDatabase.ELEMENT_STATUS);
			}
			if (exitLineSets == null)
			{
				exitLineSets = textDatabase.GetMessageCopy(TextDatabase.ELEMENT_EXIT);
				exitSounds = textDatabase.GetSounds(TextDatabase.ELEMENT_EXIT);
			}
		}
	}

	protected virtual void FeedInterfaceMessages()
	{
		AudioClip audioClip = null;
		ChooseCurrentMessageIndexes();
		if (miniGameInterface != null)
		{
			// The sound array and the line array are checked separately, so a message can be sent
			// with a null clip. For example, index 0 with an empty speechSounds sends speech lines
			// with no clip.
			if (speechLineSetIndex > -1)
			{
				if ((speechSounds != null) && (speechLineSetIndex < speechSounds.Length))
				{
					audioClip = speechSounds[speechLineSetIndex];
				}
				if ((speechLineSets != null) && (speechLineSetIndex < speechLineSets.Length))
				{
					miniGameInterface.SetSpeechMessage(speechLineSets[speechLineSetIndex], audioClip);
				}
				// Reset so a speech clip is not passed on with the status message.
				audioClip = null;
			}
			if (statusLineSetIndex > -1)
			{
				if ((statusSounds != null) && (statusLineSetIndex < statusSounds.Length))
				{
					audioClip = statusSounds[statusLineSetIndex];
				}
				if ((statusLineSets != null) && (statusLineSetIndex < statusLineSets.Length))
				{
					miniGameInterface.SetStatusMessage(statusLineSets[statusLineSetIndex], audioClip);
				}
				audioClip = null;
			}
			if (exitLineSetIndex > -1)
			{
				if ((exitSounds != null) && (exitLineSetIndex < exitSounds.Length))
				{
					audioClip = exitSounds[exitLineSetIndex];
				}
				if ((exitLineSets != null) && (exitLineSetIndex < exitLineSets.Length))
				{
					miniGameInterface.SetExitMessage(exitLineSets[exitLineSetIndex], audioClip);
				}
			}
		}
	}

	/// <summary>
	/// The base uses the first set of each kind; an override can return -1 to send no message of
	/// that kind.
	/// </summary>
	protected virtual void ChooseCurrentMessageIndexes()
	{
		speechLineSetIndex = 0;
		statusLineSetIndex = 0;
		exitLineSetIndex = 0;
	}

	public virtual void SetAsSelected(bool selected, int controllerIndex)
	{
		// Ignores indexes outside either array, so a bad callback index only skips the log.
		if ((selectionControllers != null) &&
		    (controllerIndex > -1) &&
		    (controllerIndex < selectionControllers.Length) &&
		    (selectableObjects != null) &&
		    (controllerIndex < selectableObjects.Length))
		{
			if (selected)
			{
				Debug.Log("Debug : MiniGameController : selected " + selectableObjects[controllerIndex].name + ".");
			}
			else
			{
				Debug.Log("Debug : MiniGameController : unselected " + selectableObjects[controllerIndex].name + ".");
			}
		}
	}

	public CameraPropertySet GetCameraPropertySet()
	{
		CameraPropertySet cameraProperties = null;
		Vector3 camFixedPosition = Vector3.zero;
		switch (screenProportionMode)
		{
		case 0:
		default:
			camFixedPosition = camFixedPositionSN;
			break;
		case 1:
			camFixedPosition = camFixedPositionTT;
			break;
		case 2:
			camFixedPosition = camFixedPositionPM;
			break;
		}
		cameraProperties = new CameraPropertySet(camTranslationEnabled, camRotationEnabled, camFixedPosition, camFixedRotationDegrees, camProjectionsFromPlayer, camRotationFromPlayerDegrees);
		return cameraProperties;
	}

	public virtual void SetChosenIndex(int menuItemIndex)
	{
	}

	public virtual void SetAsArrived(int controllerIndex)
	{
	}

	public virtual void ReactToMouseUp(int controllerIndex)
	{
	}

	public virtual void SetAsRotated(int controllerIndex)
	{
	}

	public bool GetBranchingIdSet()
	{
		return branchingIdSet;
	}

	public int GetBranchingId()
	{
		return chosenBranchingId;
	}

	/// <summary>
	/// Returns the chosen id and clears it, so each branch is taken once; returns -1 when none was
	/// chosen.
	/// </summary>
	public int DropBranchingId()
	{
		int id = -1;
		id = chosenBranchingId;
		chosenBranchingId = -1;
		branchingIdSet = false;
		return id;
	}

	protected bool PlayAudioClip(AudioClip audioClip)
	{
		if (audioSource != null)
		{
			// Playback stops even for a null clip, so passing null silences the source; true means
			// a new clip started.
			audioSource.Stop();
			if (audioClip != null)
			{
				audioSource.clip = audioClip;
				audioSource.Play();
				return true;
			}
		}
		return false;
	}

	public void UseAssistanceAudio(AudioClip[] audioClips)
	{
		// Without a GameController the clips are silently ignored.
		if (gameController != null)
		{
			gameController.UseAssistanceAudio(audioClips);
		}
	}

	public int GetScreenProportionMode()
	{
		return screenProportionMode;
	}
}
