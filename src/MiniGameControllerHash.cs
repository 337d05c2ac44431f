using UnityEngine;
using UnityEngine.UI;

// This class is designed to handle the hash key adjustment exercise.

public class MiniGameControllerHash : MiniGameController
{
	// Public fields.

	// Special objects.
	public GameObject hashKeyObject;

	// Indexes.
	public int hashValueObjectIndex;

	/// <summary>
	/// Indexes into branchingIds for each outcome; an out-of-range value leaves the chosen branch
	/// unchanged.
	/// </summary>
	public int branchingIndexBrokenHash;
	public int branchingIndexWrongHash;
	public int branchingIndexCorrectHash;


	// Protected fields.
	protected int currentValueIndex;

	// Special objects.
	protected MovementController hashKeyMovement;
	protected Animator hashKeyAnimator;

	// Streamlined data access.
	protected HashIDs hashKeyAnimationHash;


	// Miscellaneous status data.
	protected bool hashProcessStarted;
	protected bool hashProcessOver;
	

	// Public methods.

	// Constructors.

	public MiniGameControllerHash()
	{

	}


	// Other methods.
	
	// Awake(): initialization.
	protected override void Awake()
	{
		// Initialize some fields.
		base.Awake ();

		this.currentValueIndex = -1;

		if (this.selectableObjects == null) {
			// -1 marks an unusable correct answer; it only matches when no valid value has been
			// selected.
			this.hashValueObjectIndex = -1;
		} else {
			if ((this.hashValueObjectIndex < 0) || (this.hashValueObjectIndex >= this.selectableObjects.Length)) {
				this.hashValueObjectIndex = -1;
			}
		}
		this.hashKeyMovement = null;
		this.hashKeyAnimator = null;
		this.hashKeyAnimationHash = null;
		if (this.hashKeyObject != null) {
			this.hashKeyMovement = this.hashKeyObject.GetComponent<MovementController>();
			this.hashKeyAnimator = this.hashKeyObject.GetComponent<Animator>();
		}

		this.hashProcessStarted = false;
		this.hashProcessOver = false;
	}


	// Methods which set and get data.
	
	// SetGameController(newGameController): associates this mini-game controller with a given game controller.
	public override void SetGameController(GameController newGameController) {
		// Take the data from the given game controller and save it in this mini-game controller.
		base.SetGameController(newGameController);

		// Get the required animation indexes.
		if ((this.gameController != null) && (this.hashKeyAnimator != null)) {
			this.hashKeyAnimationHash = this.gameController.GetHashIDs ();
		}
	}


	// StartInteractions(): makes this mini-game ready to handle user interactions.
	protected override void StartInteractions(bool lockHoveringMaterial = false, bool lockSelectionMaterial = false)
	{
		// Call base method.
		base.StartInteractions (true, false);

		// Start the local processes.
		this.currentValueIndex = -1;
		// Both flags stay false until a value is chosen, so CeaseInteractions won't stop a key
		// that never moved.
		this.hashProcessStarted = false;
		this.hashProcessOver = false;
	}


	// CeaseInteractions(): makes this mini-game stop handling specific interactions.
	public override void CeaseInteractions()
	{
		// Call base method.
		base.CeaseInteractions();

		// Stop moving the hash key, if necessary.
		if ((this.hashKeyMovement != null) && this.hashProcessStarted && !this.hashProcessOver) {
			this.hashKeyMovement.Stop();
		}
	}


	// SetAsSelected(selected, controllerIndex): makes a given selectable object become selected or deselected.
	public override void SetAsSelected(bool selected, int controllerIndex) {
		// Declarations.
		SelectionController selectionController;

		GameObject targetObject;

		Collider colliderComponent;

		Vector3 boundsCenter;
		Vector3 boundsExtents;

		Vector3 targetPosition;

		bool consideredTargetCenter;

		// Declare and initialize some auxiliary variables.
		boundsCenter = new Vector3(0f, 0f, 0f);
		boundsExtents = new Vector3(0f, 0f, 0f);
		colliderComponent = null;
		consideredTargetCenter = false;
		targetPosition = new Vector3(0f, 0f, 0f);

		// If the index is the same of the already selected object, repeat last statement from Hint Interface.
		if ((this.currentValueIndex == controllerIndex) && (this.miniGameInterface != null)) {
			// Choosing the current value again only repeats the status audio and does not restart
			// the movement.
			this.miniGameInterface.PlayStatusAudio (0f);
			return;
		}

		// Deactivate the previous selection controller, if any.
		if (this.selectionControllers != null) {
			if ((this.currentValueIndex > -1) && (this.currentValueIndex < this.selectionControllers.Length)) {
				selectionController = this.selectionControllers [this.currentValueIndex];
				if (selectionController != null) {
					selectionController.SetAsSelected (false);
				}
			}
		}

		// Deal with the given index.
		if (this.selectableObjects != null) {
			if ((controllerIndex > -1) && (controllerIndex < this.selectableObjects.Length)) {
				this.currentValueIndex = controllerIndex;
			} else {
				this.currentValueIndex = -1;
			}

			if (this.currentValueIndex != -1) {
				// Interact with the hash key.
				targetObject = this.selectableObjects [this.currentValueIndex];
				if (targetObject != null) {
					this.hashProcessStarted = true;
					this.hashProcessOver = false;

					// Set the movement target.
					if (this.hashKeyMovement != null) {
						// The broken outcome is set before the key moves, so it remains the chosen
						// branch if the journey never ends.
						if ((this.branchingIds != null) && (this.branchingIndexBrokenHash > -1) && (this.branchingIndexBrokenHash < this.branchingIds.Length)) {
							this.chosenBranchingId = this.branchingIds [this.branchingIndexBrokenHash];
							this.branchingIdSet = true;
						}

						if ((this.hashKeyAnimator != null) && (this.hashKeyAnimationHash != null)) {
							this.hashKeyAnimator.SetBool (this.hashKeyAnimationHash.happyBool, false);
						}

						// Determine the proper target position.
						if (this.selectionControllers != null) {
							if ((this.currentValueIndex > -1) && (this.currentValueIndex < this.selectionControllers.Length)) {
								selectionController = this.selectionControllers [this.currentValueIndex];
								if ((selectionController != null) && selectionController.HasTargetForNPC) {
									targetPosition = selectionController.TargetForNPC;
									consideredTargetCenter = true;
								}
							}
						}

						if (!consideredTargetCenter) {
							// Use the coordinates pointing to the center of the target.
							colliderComponent = targetObject.GetComponent<Collider> ();
							if (colliderComponent != null) {
								boundsCenter = colliderComponent.bounds.center;
								boundsExtents = colliderComponent.bounds.extents;
								targetPosition = boundsCenter;
								// Aims just above the top of the collider (its world bounds already
								// hold the object's scale), with a small 0.01 margin.
								targetPosition.y += boundsExtents.y + 0.01f;

								consideredTargetCenter = true;
							}
						}

						if (!consideredTargetCenter) {
							// Since no center could be considered, positional coordinates are used.
							targetPosition = targetObject.transform.position;
						}

						// The arrival index equals the selectable count, one past every real
						// object, so SetAsArrived can tell the key's arrival apart.
						this.hashKeyMovement.SetTarget (targetPosition, this, this.selectableObjects.Length);

						// Provide the Hint Interface with proper messages.
						if (!this.stopped) {
							this.FeedInterfaceMessages ();
						}
					} else {
						// Without a movement component the process ends right away, and no outcome
						// branch is set.
						this.hashProcessOver = true;
						this.CeaseInteractions ();
						this.CloseInterface (false);
					}
				}
			}
		}
	}


	// FeedInterfaceMessages(): provides the user interface with interaction instructions.
	protected override void FeedInterfaceMessages()
	{
		// Call base method.
		base.FeedInterfaceMessages ();

		// Play the status audio.
		if (this.miniGameInterface != null) {
			this.miniGameInterface.PlayStatusAudio (0f);
		}

	}


	// SetAsArrived(controllerIndex): makes a given selectable object be registered as arrived.
	public override void SetAsArrived(int controllerIndex)
	{
		Debug.Log ("Debug : MiniGameControllerHash : SetAsArrived.");
		if ((this.selectableObjects != null) && !this.stopped) {
			// Check that an object at the end of the hash key's journey has arrived.
			if (controllerIndex == this.selectableObjects.Length) {
				this.hashProcessOver = true;
			} else {
				return;
			}

			// Deal with the process's end.
			if (this.hashProcessOver) {
				// Arriving at the correct value picks the correct branch and makes the key happy;
				// any other value picks the wrong branch.
				if (this.currentValueIndex == this.hashValueObjectIndex) {
					if ((this.branchingIds != null) && (this.branchingIndexCorrectHash > -1) && (this.branchingIndexCorrectHash < this.branchingIds.Length)) {
						this.chosenBranchingId = this.branchingIds [this.branchingIndexCorrectHash];
						this.branchingIdSet = true;
					}

					if ((this.hashKeyAnimator != null) && (this.hashKeyAnimationHash != null)) {
						this.hashKeyAnimator.SetBool (this.hashKeyAnimationHash.happyBool, true);
					}
				} else {
					if ((this.branchingIds != null) && (this.branchingIndexWrongHash > -1) && (this.branchingIndexWrongHash < this.branchingIds.Length)) {
					this.chosenBranchingId = this.branchingIds [this.branchingIndexWrongHash];
					this.branchingIdSet = true;
					}
				}

				this.CeaseInteractions();
				this.CloseInterface(false);
			}
		}
	}


	// EvaluateCompletion(): evaluates whether the required conditions have been met.
	public override bool EvaluateCompletion()
	{
		// Success needs both a finished journey and the correct value; a matching index alone is
		// not enough.
		if (this.hashProcessOver && (this.currentValueIndex == this.hashValueObjectIndex)) {
			return true;
		}

		return false;
	}


	// ChooseCurrentMessageIndexes(): calculates the indexes corresponding
	// to the current messages to feed the user interface with.
	protected override void ChooseCurrentMessageIndexes()
	{
		this.speechLineSetIndex = 0;
		this.exitLineSetIndex = 0;
		if (this.currentValueIndex == -1) {
			this.statusLineSetIndex = 0;
		} else {
			// Status line set 1 is shown once a value has been chosen, set 0 before that.
			this.statusLineSetIndex = 1;
		}
	}
}
