using UnityEngine;

/// <summary>
/// Tracks one story event through the disallowed, waiting, triggered and finished states. It saves
/// only whether the event is finished.
/// </summary>
public class EventController : MonoBehaviour {
    // Events can be in any of the following four states:
    // 1. disallowed (0) -> From beginning of story until their completion (and afterwards)
    // 2. allowed-waiting (1) -> Once an event is active, it is waiting to be triggered
    // 3. allowed-triggered (2) -> Trigger has been activated by the player
    // 4. finished (3) -> Trigger received all needed inputs and event is over
    public const int SMALLEST_EVENT_STATE = 0;
    public const int EVENT_STATE_DISALLOWED = 0;
    public const int EVENT_STATE_ALLOWED_WAITING = 1;
    public const int EVENT_STATE_ALLOWED_TRIGGERED = 2;
    public const int EVENT_STATE_FINISHED = 3;
    /// <summary>
    /// Keep this equal to the highest state value if a state is added.
    /// </summary>
    public const int BIGGEST_EVENT_STATE = 3;

    // Triggers that Events can have with different values (for example: door pressed, dialogue exited, minigame finished, etc.), plus
    // "being allowed" and "being executed" are included among the triggers, the former relates to for events issued from other events
    // and the latter relates to events that issue minigames and cannot be finished until the player has completed the minigame
    public const int SMALLEST_EVENT_TRIGGER = 0;
    public const int EVENT_TRIGGER_BEING_ALLOWED = 0;
    public const int EVENT_TRIGGER_BEING_EXECUTED = 1;
    public const int EVENT_TRIGGER_POSITION_REACHED = 2;
    public const int EVENT_TRIGGER_SUBJECT_ON_GROUND = 3;
	public const int EVENT_TRIGGER_DIALOGUE_CLOSURE = 4;
	public const int EVENT_TRIGGER_MINIGAME_CLOSURE = 5;
	public const int EVENT_TRIGGER_MINIGAME_COMPLETION = 6;
	public const int EVENT_TRIGGER_MINIGAME_FAILURE = 7;
    /// <summary>
    /// Keep this equal to the highest trigger value if a trigger is added.
    /// </summary>
    public const int BIGGEST_EVENT_TRIGGER = 7;
    
    // SETTINGS
    
    // BASIC SETTINGS
    
    public int eventId;
    public bool allowedWithScene;
    public bool allowingEffectFullBlock;
    public bool triggeringEffectFullBlock;
    public int subjectIndex;
    public int startTriggerCode;
    public int startTriggerId;
    public int endTriggerCode;
    public int endTriggerId;
    
    // EFFECT SETTINGS
    
    // Sets target destination text
    public bool setsTarget;
    public Vector3 targetRayOrigin;
    
    // Unlock settings
    public GameObject[] interactionsToUnlock;
    public bool randomizeUnlockTarget;
	
	// Whether it applies to minigame state saving
	public bool savesState;
	
    // CAMERA SETTINGS
    // Going for own camera set
    public bool ownCamera;
    public bool camTranslationEnabled;
    public bool camRotationEnabled;
    // Camera property set
    public Vector3 camFixedPosition;
    public Vector3 camFixedRotationDegrees;
    public Vector3 camProjectionsFromPlayer;
    public Vector3 camRotationFromPlayerDegrees;
    
    // STATUS VARIABLES
    
    // SAVED STATE
    
    private int currentState;
    
    private bool allowed;
    private bool triggered;
    private bool finished;
    
    // INDIRECT ACCESS ONLY
    
    // Game controller
    private GameController gameController;
    
    // Use this for initialization
    void Awake() {
        // Events start disallowed
        allowed = false;
        triggered = false;
        finished = false;
        // currentState is set together with the three flags in every transition, so the two always
        // agree.
        currentState = EVENT_STATE_DISALLOWED;
        
        // No game controller yet!
        gameController = null;
    }
    
    public void SetGameController(GameController newGameController) {
        gameController = newGameController;
    }
	
	/// <summary>
	/// Returns true for a matching id with at least one value, even when that value is 0 and
	/// nothing changes. Only a 1 forces the finished state. A null state, another id, or null or
	/// empty values return false.
	/// </summary>
	public bool LoadState(MiniGameSavedState savedState) {
		int[] stateValues = null;
	
		// Assumes inactive event and applies the new state based on a received state value
		if (savedState != null && savedState.id == eventId) {
			stateValues = savedState.stateValues;
			if (stateValues != null && stateValues.Length > 0) {
				if (stateValues[0] == 1) {
					currentState = EVENT_STATE_FINISHED;
					allowed = false;
					triggered = false;
					finished = true;
				}
				return true;
			}
		}
		return false;
	}
	
	public MiniGameSavedState GetState() {
		MiniGameSavedState state = null;
		int[] stateValues = null;
	
		// Prepares the state variables
		state = new MiniGameSavedState();
		state.id = eventId;
		stateValues = new int[1];
		// The slot is always one value, 1 for finished and 0 otherwise. An allowed or triggered
		// event is therefore saved as 0.
		if (!finished) {
			stateValues[0] = 0;
		} else {
			stateValues[0] = 1;
		}
		state.stateValues = stateValues;
		
		return state;
	}
    
    public bool CurrentlyAllowed() {
        return allowed;
    }
    
    public bool CurrentlyTriggered() {
        return triggered;
    }
    
    public bool CurrentlyFinished() {
        return finished;
    }
    
    /// <summary>
    /// No state is checked here, so calling this on a finished event reopens it as waiting.
    /// </summary>
    public void Allow() {
        allowed = true;
        triggered = false;
        finished = false;
        currentState = EVENT_STATE_ALLOWED_WAITING;
    }
    
    public void Trigger() {
        // Only a waiting event can be triggered, and repeated calls are ignored.
        if (allowed && !triggered && !finished) {
            triggered = true;
            currentState = EVENT_STATE_ALLOWED_TRIGGERED;
        }
    }
    
    public void Finish() {
        // Only a triggered event can finish, and finishing also clears allowed.
        if (allowed && triggered && !finished) {
            allowed = false;
            triggered = false;
            finished = true;
            currentState = EVENT_STATE_FINISHED;
        }
    }
    
    public CameraPropertySet GetCameraPropertySet() {
        CameraPropertySet propSet = null;
        // A new set is built from the inspector fields on every call. ownCamera is not part of it.
        propSet = new CameraPropertySet(camTranslationEnabled, camRotationEnabled, camFixedPosition, camFixedRotationDegrees, camProjectionsFromPlayer, camRotationFromPlayerDegrees);
        return propSet;
    }
    
    public void UnlockInteractions() {
        // Sets something up so that a certain interaction becomes new
        GameObject interaction = null;
        InteractionController interactionController = null;
        
        if (interactionsToUnlock != null) {
            // Null entries and objects without an InteractionController are skipped. An object
            // listed twice is unlocked twice.
            for (int i = 0; i < interactionsToUnlock.Length; i++) {
                interaction = interactionsToUnlock[i];
                if (interaction != null) {
                    interactionController = interaction.GetComponent<InteractionController>();
                    if (interactionController != null) {
                        Debug.Log("Debug : EventController : gonna try to unlock ids...");
                        interactionController.UnlockNextIdSet();
                    }
                }
            }
        }
    }
}
