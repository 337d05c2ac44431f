/*
 * Runs a recipe game in which the player is shown one ingredient description at a time and drags a
 * copy of an ingredient object onto a cauldron, with each drop filling the next recipe slot.
 * GetMessagesFromSource picks a recipe from speechLineSets and maps each of its ingredient names
 * to an index in selectableObjects. FeedInterfaceMessages then shows the description for the
 * current slot. SetAsSelected starts a drag, Update moves the copy by turning mouse pixels into
 * world units, and ReactToMouseUp raycasts for the cauldron and records the drop. When the last
 * slot is filled, Update compares the recorded indexes with the expected ones, plays a sound, sets
 * a branching id and closes the interface once the animation hooks report they are over.
 */
using UnityEngine;

// MiniGameControllerCauldron manages a mini-game with drag-and--ingredients-and-drop-them-on-a-cauldron interactions.

public class MiniGameControllerCauldron : MiniGameController
{
	/// <summary>
	/// Scales pixels into world units along the camera's right vector in SetAsSelected: at depth 10
	/// and Screen.width 1000, one pixel moves the copy 10 / 1000 * 2.05 = 0.0205 units.
	/// </summary>
	public const float HORIZONTAL_CORRECTION_FACTOR = 2.05f;
	/// <summary>
	/// Vertical counterpart of the factor above: at depth 10 and Screen.height 500, one pixel moves
	/// the copy 10 / 500 * 1.15 = 0.023 units along the camera's up vector.
	/// </summary>
	public const float VERTICAL_CORRECTION_FACTOR = 1.15f;
	// Public variables.
		public GameObject cauldronObject = null;
		/// <summary>
		/// Index into branchingIds that StartInteractions applies first, so leaving before the
		/// recipe ends takes the exit branch. Out-of-range values leave the branching id unset.
		/// </summary>
		public int branchingIndexExit = 0;
		/// <summary>
		/// Applied in Update in place of the exit branch when the finished recipe does not match.
		/// </summary>
		public int branchingIndexFailure = 0;
		public int branchingIndexSuccess = 0;
		public AudioClip itemPickUpSound = null;
		public AudioClip itemOnCauldronSound = null;
		public AudioClip recipeSuccessSound = null;
		public AudioClip recipeFailureSound = null;
	
	// Private variables.
		private GameObject draggingObjectSource = null;
		/// <summary>
		/// The instantiated copy that follows the mouse while the source object stays in place.
		/// ReactToMouseUp destroys it.
		/// </summary>
		private GameObject draggingObjectCopy = null;
		/// <summary>
		/// A value of -1 means no drag is in progress, and Update only moves the copy when it
		/// differs.
		/// </summary>
		private int draggingObjectIndex = -1;
		/// <summary>
		/// World displacement per screen pixel for the current drag, along the camera's right
		/// vector. It stays zero when no depth is known, which keeps the copy still.
		/// </summary>
		private Vector3 horizontalMouseToWorld = new Vector3(0.0f, 0.0f, 0.0f);
		private Vector3 verticalMouseToWorld = new Vector3(0.0f, 0.0f, 0.0f);
		/// <summary>
		/// Source position at pickup. The copy is placed at this origin plus an offset measured
		/// from the pickup mouse position, so movement is cumulative rather than per frame.
		/// </summary>
		private Vector3 movementOrigin = new Vector3(0.0f, 0.0f, 0.0f);
		private Vector3 movementOffset = new Vector3(0.0f, 0.0f, 0.0f);
		/// <summary>
		/// Mouse position at pickup, subtracted from the current mouse position every frame.
		/// </summary>
		private Vector3 pixelMovementOrigin = new Vector3(0.0f, 0.0f, 0.0f);
		private Vector3 pixelMovementOffset = new Vector3(0.0f, 0.0f, 0.0f);
		/// <summary>
		/// Depth of each selectable object along the camera's forward axis, parallel to
		/// selectableObjects and rebuilt on each StartInteractions.
		/// </summary>
		private float[] distanceFromCamera = null;
		/// <summary>
		/// Holds a snapshot of the camera pose. Its right and up vectors give the drag directions.
		/// </summary>
		private GameObject cameraReference = null;
		private Vector3 cameraReferenceRight = new Vector3(1.0f, 0.0f, 0.0f);
		private Vector3 cameraReferenceUp = new Vector3(0.0f, 1.0f, 0.0f);
		private GameObject actualCamera = null;
		private Camera actualCameraComponent = null;
		/// <summary>
		/// One entry per selectable object at the same index. The entry is null where the object is
		/// missing or has no IngredientInterface.
		/// </summary>
		private IngredientInterface[] ingredients = null;
		/// <summary>
		/// Ingredient names of the chosen recipe, in the order they must be dropped.
		/// </summary>
		private string[] enunciateOriginalNames = null;
		/// <summary>
		/// Ingredient index expected in each slot, or -1 when a name matched no ingredient.
		/// </summary>
		private int[] enunciateIndexes = null;
		/// <summary>
		/// Ingredient index actually dropped in each slot, or -1 until that slot is filled.
		/// </summary>
		private int[] draggedIndexes = null;
		private int currentEnunciateIndex = -1;
		/// <summary>
		/// Cleared to make FeedInterfaceMessages send the description for a new slot. Set once that
		/// description is sent, so it is not resent every call.
		/// </summary>
		private bool descriptionExtracted = false;
		/// <summary>
		/// Blocks new pickups while a reception animation plays and after the recipe has finished.
		/// </summary>
		private bool lockingIngredients = false;
		/// <summary>
		/// Set by a drop on the cauldron. Update consumes it by moving to the next slot once
		/// nothing is locking.
		/// </summary>
		private bool advanceEnunciateIndex = false;
		/// <summary>
		/// Animation flags, set or cleared by the Trigger and Over hooks below.
		/// </summary>
		private bool cauldronReceiving = false;
		private bool cauldronFailing = false;
		private bool cauldronSucceeding = false;
		/// <summary>
		/// A value of -1 means no recipe is chosen. The choice survives repeated
		/// GetMessagesFromSource calls until a success resets it.
		/// </summary>
		private int recipeIndex = -1;
		/// <summary>
		/// Forces recipe 0 until a recipe has succeeded once. It is persisted through GetState and
		/// LoadState.
		/// </summary>
		private bool firstRecipe = true;
	
	// Initialization and destruction.
		protected override void Awake()
		{
            GameObject selectableObject = null;

            base.Awake ();
            draggingObjectSource = null;
			draggingObjectCopy = null;
			draggingObjectIndex = -1;
			horizontalMouseToWorld = new Vector3(0.0f, 0.0f, 0.0f);
			verticalMouseToWorld = new Vector3(0.0f, 0.0f, 0.0f);
			movementOrigin = new Vector3(0.0f, 0.0f, 0.0f);
			movementOffset = new Vector3(0.0f, 0.0f, 0.0f);
			pixelMovementOrigin = new Vector3(0.0f, 0.0f, 0.0f);
			pixelMovementOffset = new Vector3(0.0f, 0.0f, 0.0f);
			distanceFromCamera = null;
			cameraReference = null;
			cameraReferenceRight = new Vector3(1.0f, 0.0f, 0.0f);
			cameraReferenceUp = new Vector3(0.0f, 1.0f, 0.0f);
			actualCamera = null;
			actualCameraComponent = null;
			ingredients = null;
            // With no selectable objects, ingredients stays null, and every loop over it is
            // skipped.
            if ((selectableObjects != null) && (selectableObjects.Length > 0))
            {
				ingredients = new IngredientInterface[selectableObjects.Length];
				for (int index = 0; index < selectableObjects.Length; index ++)
				{
					selectableObject = selectableObjects[index];
					if (selectableObject != null)
					{
                        // The entry is null if the object has no IngredientInterface, and later
                        // lookups skip it.
                        ingredients[index] = selectableObject.GetComponent<IngredientInterface>();
					}
					else
					{
						ingredients[index] = null;
					}
				}
			}
			enunciateOriginalNames = null;
			enunciateIndexes = null;
			draggedIndexes = null;
			currentEnunciateIndex = -1;
			descriptionExtracted = false;
			lockingIngredients = false;
			advanceEnunciateIndex = false;
			cauldronReceiving = false;
			cauldronFailing = false;
			cauldronSucceeding = false;
			recipeIndex = -1;
			firstRecipe = true;
		}

	// Extraneous attributes accessors.
		public override void SetGameController(GameController newGameController)
		{
			base.SetGameController(newGameController);
			if (gameController != null)
			{
				// Caches the game camera, which CreateCameraReference copies its pose from and
				// ReactToMouseUp raycasts through.
				actualCamera = gameController.GetMainCamera();
				if (actualCamera != null)
				{
					actualCameraComponent = actualCamera.GetComponent<Camera>();
				}
			}
		}

    // Saving and loading.
    public override bool LoadState(MiniGameSavedState savedState)
    {
        int[] stateValues = null;
        int newFirstRecipeValue = -1;

        // The saved state applies only when its id matches. Only a first value of 1 changes
        // anything, yet any non-empty value array returns true.
        if ((savedState != null) && (savedState.id == id))
        {
            stateValues = savedState.stateValues;
            if ((stateValues != null) && (stateValues.Length > 0))
            {
                newFirstRecipeValue = stateValues[0];
                if (newFirstRecipeValue == 1)
                {
                    firstRecipe = false;
                }
                return (true);
            }
        }
        return (false);
    }
    public override MiniGameSavedState GetState()
    {
        MiniGameSavedState savedState = null;
        int[] stateValues = null;
        int newFirstRecipeValue = -1;

        savedState = new MiniGameSavedState();
        savedState.id = id;
        // A single value is stored: 0 while the first recipe is still pending and 1 after a
        // success.
        stateValues = new int[1];
        if (firstRecipe)
        {
            newFirstRecipeValue = 0;
        }
        else
        {
            newFirstRecipeValue = 1;
        }
        stateValues[0] = newFirstRecipeValue;
        savedState.stateValues = stateValues;
        return (savedState);
    }

    // Messages to transmitter.
        protected override void StartInteractions(bool lockHoveringMaterial = false, bool lockSelectionMaterial = false)
        {
			// Both material locks are always requested, whatever arguments are passed in.
			base.StartInteractions(true, true);
			if (initialized && !stopped)
			{
				// The reference must exist before the distances are computed, because depths are
				// measured from it.
				CreateCameraReference();
				CalculateObjectDistances();
				lockingIngredients = false;
				// Presets the exit branch; Update overwrites it on success or failure.
				if ((branchingIds != null) && (branchingIndexExit > -1) && (branchingIndexExit < branchingIds.Length))
				{
					chosenBranchingId = branchingIds[branchingIndexExit];
					branchingIdSet = true;
				}
			}
		}
        protected virtual void CreateCameraReference()
        {
			// Without its own camera, the game camera's current pose is copied on every call, and
			// the reference object is reused. With its own camera, a reference is built once from
			// the fixed pose, and only when that camera neither translates nor rotates.
			if (!ownCamera)
			{
				if (actualCamera != null)
				{
					if (cameraReference == null)
					{
						cameraReference = new GameObject("cauldronCameraReference");
					}
					cameraReference.transform.position = actualCamera.transform.position;
					cameraReference.transform.rotation = actualCamera.transform.rotation;
					cameraReferenceRight = cameraReference.transform.right;
					cameraReferenceUp = cameraReference.transform.up;
				}
			}
			else if (!camTranslationEnabled && !camRotationEnabled && (cameraReference == null))
			{
				cameraReference = new GameObject("cauldronCameraReference");
                switch (screenProportionMode)
                {
                    // Any mode other than 1 or 2 uses the SN position.
                    case 0: default:
                        cameraReference.transform.position = camFixedPositionSN;
                        break;
                    case 1:
                        cameraReference.transform.position = camFixedPositionTT;
                        break;
                    case 2:
                        cameraReference.transform.position = camFixedPositionPM;
                        break;
                }
				cameraReference.transform.rotation = Quaternion.Euler(camFixedRotationDegrees);
				cameraReferenceRight = cameraReference.transform.right;
				cameraReferenceUp = cameraReference.transform.up;
			}
		}
        private void CalculateObjectDistances()
        {
			GameObject ingredient = null;
			Vector3 cameraReferencePosition = new Vector3();
			Vector3 cameraReferenceForward = new Vector3();
			Vector3 objectToCameraOffset = new Vector3();
			Vector3 objectToCameraProjection = new Vector3();
			if ((cameraReference != null) && (selectableObjects != null))
			{
				cameraReferencePosition = cameraReference.transform.position;
				cameraReferenceForward = cameraReference.transform.forward;
				// Reset first so the array stays null when selectableObjects is empty.
				distanceFromCamera = null;
				for (int index = 0; index < selectableObjects.Length; index ++)
				{
					if (distanceFromCamera == null)
					{
						distanceFromCamera = new float[selectableObjects.Length];
					}
					ingredient = selectableObjects[index];
					if (ingredient != null)
					{
						objectToCameraOffset = cameraReferencePosition - ingredient.transform.position;
						// Projecting onto the forward axis gives depth, not straight-line
						// distance. With the camera at the origin facing +Z and an object at
						// (3,0,4), the projection is (0,0,-4), so the depth is 4, not 5.
						objectToCameraProjection = Vector3.Project(objectToCameraOffset, cameraReferenceForward);
						distanceFromCamera[index] = Vector3.Magnitude(objectToCameraProjection);
					}
					else
					{
						// Null objects get depth 0, which gives a zero drag mapping.
						distanceFromCamera[index] = 0.0f;
					}
				}
			}
		}
		public override void CeaseInteractions()
		{
			base.CeaseInteractions();
			// Destroying the reference lets the next StartInteractions rebuild it, which the
			// fixed-camera branch does only when it is null.
			if (cameraReference != null)
			{
				GameObject.Destroy(cameraReference);
				cameraReference = null;
			}
		}
		protected override void GetMessagesFromSource()
		{
			IngredientInterface ingredient = null;
            if (ingredients != null)
            {
				for (int index = 0; index < ingredients.Length; index++)
				{
					ingredient = ingredients[index];
					if (ingredient != null)
					{
						// Each ingredient refreshes its own texts before
						// base.GetMessagesFromSource loads speechLineSets.
						ingredient.GetMessagesFromSource();
					}
				}
            }
			base.GetMessagesFromSource();
            if ((speechLineSets != null) && (speechLineSets.Length > 0))
            {
                // Choose randomly a recipe within all active lines, or the first one if the game was not yet played.
                if (recipeIndex == -1)
                {
					if (firstRecipe)
					{
						recipeIndex = 0;
					}
					else
					{
						// The integer Random.Range excludes the upper bound, so any of the line
						// sets from 0 to Length - 1 can be picked.
						recipeIndex = Random.Range(0, speechLineSets.Length);
					}
				}

				// Setup main chronological structures.
				enunciateOriginalNames = speechLineSets[recipeIndex];
				// An empty or null recipe keeps the previous slot arrays and position unchanged.
				if ((enunciateOriginalNames != null) && (enunciateOriginalNames.Length > 0))
				{
					enunciateIndexes = new int[enunciateOriginalNames.Length];
					draggedIndexes = new int[enunciateOriginalNames.Length];
					for (int index = 0; index < enunciateIndexes.Length; index++)
					{
						// An unmatched name becomes -1, which EvaluateCompletion skips. For
						// example, the recipe {"a","b"} with "b" unknown gives [indexOf(a), -1],
						// and any drop in slot 1 is accepted.
						enunciateIndexes[index] = GetIndexFromName(enunciateOriginalNames[index]);
						draggedIndexes[index] = -1;
					}
					// Restarts at the first slot and clears the flag so its description is shown.
					currentEnunciateIndex = 0;
					descriptionExtracted = false;
				}
			}
		}
		protected virtual int GetIndexFromName(string elementName)
		{
			IngredientInterface ingredient = null;
			if ((elementName != null) && (ingredients != null))
			{
				// The first ingredient whose name is equal wins, so later ingredients with the
				// same name are never returned.
				for (int index = 0; index < ingredients.Length; index++)
				{
					ingredient = ingredients[index];
					if ((ingredient != null) && (elementName == ingredient.ingredientName))
					{
						return (index);
					}
				}
			}
			return (-1);
		}
		protected override void FeedInterfaceMessages()
		{
			int currentEnunciateValue = -1;
			IngredientInterface currentIngredient = null;
			string[] currentDescription = null;
			AudioClip correspondingAudio = null;
			// Sends only once per slot, until Update clears descriptionExtracted to move on.
			if ((miniGameInterface != null) && !descriptionExtracted)
			{
				if ((enunciateIndexes != null) && (ingredients != null) && (currentEnunciateIndex > -1) && (currentEnunciateIndex < enunciateIndexes.Length))
				{
					currentEnunciateValue = enunciateIndexes[currentEnunciateIndex];
					if ((currentEnunciateValue > -1) && (currentEnunciateValue < ingredients.Length))
					{
						currentIngredient = ingredients[currentEnunciateValue];
						if (currentIngredient != null)
						{
							currentDescription = currentIngredient.GetRandomDescriptionCopy();
							correspondingAudio = currentIngredient.GetCorrespondingAudio();
						}
					}
				}
				// The literal text "null" is shown when the slot or its ingredient cannot be
				// resolved.
				if (currentDescription == null)
				{
					currentDescription = new string[1];
					currentDescription[0] = "null";
				}
				miniGameInterface.SetSpeechMessage(currentDescription, correspondingAudio);
				descriptionExtracted = true;
				// The ingredient description takes the place of a speech line set, so the index is
				// cleared before the base method runs.
				speechLineSetIndex = -1;
			}
			base.FeedInterfaceMessages();
		}
		protected override void ChooseCurrentMessageIndexes()
		{
			// Only the first exit and status sets are used; the speech comes from ingredient
			// descriptions.
			exitLineSetIndex = 0;
			statusLineSetIndex = 0;
		}

		public override void SetAsSelected(bool selected, int controllerIndex)
		{
			GameObject newObject = null;
			IngredientInterface newIngredient = null;
			// Each call with an in-range index starts a drag while ingredients are unlocked.
			if (!lockingIngredients && (selectableObjects != null) && (controllerIndex > -1) && (controllerIndex < selectableObjects.Length))
			{
				newObject = selectableObjects[controllerIndex];
				if (newObject != null)
				{
					if ((ingredients != null) && (controllerIndex < ingredients.Length))
					{
						newIngredient = ingredients[controllerIndex];
						if (newIngredient != null)
						{
							// Play a sound to inform the player of the pick-up.
							PlayAudioClip(itemPickUpSound);
							newIngredient.ReactToSelection();
						}
					}
					draggingObjectIndex = controllerIndex;
                    draggingObjectSource = newObject;
					// The copy is what moves; the original keeps its place in the scene.
					draggingObjectCopy = Instantiate(draggingObjectSource, draggingObjectSource.transform.position, draggingObjectSource.transform.rotation) as GameObject;
					movementOrigin = newObject.transform.position;
					movementOffset = new Vector3(0.0f, 0.0f, 0.0f);
					pixelMovementOrigin = Input.mousePosition;
					pixelMovementOffset = new Vector3(0.0f, 0.0f, 0.0f);
					horizontalMouseToWorld = new Vector3(0.0f, 0.0f, 0.0f);
					verticalMouseToWorld = new Vector3(0.0f, 0.0f, 0.0f);
					// Without a depth for this object the mapping stays zero, and the copy does
					// not follow the mouse.
					if ((distanceFromCamera != null) && (distanceFromCamera.Length > controllerIndex))
					{
						horizontalMouseToWorld = cameraReferenceRight * distanceFromCamera[controllerIndex] / Screen.width * HORIZONTAL_CORRECTION_FACTOR;
						verticalMouseToWorld = cameraReferenceUp * distanceFromCamera[controllerIndex] / Screen.height * VERTICAL_CORRECTION_FACTOR;
					}
				}
			}
		}
		public override void ReactToMouseUp(int controllerIndex)
		{
			Ray mouseRay = new Ray();
			RaycastHit hitInfo = new RaycastHit();
			IngredientInterface newIngredient = null;

			// The copy is removed before the raycast, so it cannot be the object hit.
			if (draggingObjectCopy != null)
			{
				draggingObjectCopy.layer = 2; // No collisions with raycasts for other objects.
		        Destroy(draggingObjectCopy);
		        draggingObjectCopy = null;
			}
			if ((cauldronObject != null) && (actualCameraComponent != null))
			{
				// The ray goes through the game camera. The first collider hit must belong to the
				// cauldron object itself for the drop to count.
				mouseRay = actualCameraComponent.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast (mouseRay, out hitInfo))
				{
					if (hitInfo.collider.gameObject == cauldronObject)
					{
						if ((currentEnunciateIndex > -1) && (currentEnunciateIndex < draggedIndexes.Length))
						{
							// The drop fills the current slot whether or not it is the expected
							// ingredient; correctness is judged only at the end.
							draggedIndexes[currentEnunciateIndex] = draggingObjectIndex;
							// Play a sound to inform the player of the drop in the cauldron.
							PlayAudioClip(itemOnCauldronSound);
							// Trigger cauldron animation.
							TriggerReceptionAnimation();
							// The default reception hook clears cauldronReceiving, so pickups stay
							// unlocked unless an override keeps the animation running.
							if (cauldronReceiving)
							{
								lockingIngredients = true;
							}
							else
							{
								lockingIngredients = false;
							}
							advanceEnunciateIndex = true;
						}
					}
				}
			}
			// The source is deselected after every release, whether or not it landed on the
			// cauldron.
			if (draggingObjectSource != null)
			{
				if ((ingredients != null) && (draggingObjectIndex > -1) && (draggingObjectIndex < ingredients.Length))
				{
					newIngredient = ingredients[draggingObjectIndex];
					if (newIngredient != null)
					{
						newIngredient.ReactToDeselection();
					}
				}
				draggingObjectSource = null;
				draggingObjectIndex = -1;
			}
		}
		protected override void Update()
		{
			float xPixelMovement = 0.0f;
			float yPixelMovement = 0.0f;
			
			base.Update();
			if (initialized && !stopped)
			{
				// Let the dragged object move.
				if ((draggingObjectIndex != -1) && (draggingObjectCopy != null))
				{
					// The offset is measured from the pickup point. Moving 100 px right and 50 px
					// up with mappings of 0.0205 and 0.023 per pixel moves the copy 2.05 units
					// right and 1.15 up.
					pixelMovementOffset = Input.mousePosition - pixelMovementOrigin;
					xPixelMovement = pixelMovementOffset.x;
					yPixelMovement = pixelMovementOffset.y;
					movementOffset = xPixelMovement * horizontalMouseToWorld + yPixelMovement * verticalMouseToWorld;
					draggingObjectCopy.transform.position = movementOrigin + movementOffset;
				}
		
				// Advance to the next element in the list.
				if (advanceEnunciateIndex && (enunciateIndexes != null))
				{
					// Waits for the reception animation to report it is over before advancing the
					// slot.
					if (lockingIngredients && ReceptionAnimationOver())
					{
						lockingIngredients = false;
					}
					if (!lockingIngredients)
					{
			    	    currentEnunciateIndex ++;
						advanceEnunciateIndex = false;
						// Past the last slot, the recipe is judged and pickups stay locked.
						if (currentEnunciateIndex >= enunciateIndexes.Length)
						{
							lockingIngredients = true;
							completed = EvaluateCompletion();
							if (completed)
							{
								PlayAudioClip(recipeSuccessSound);
								TriggerSuccessAnimation();
								if ((branchingIds != null) && (branchingIndexSuccess > -1) && (branchingIndexSuccess < branchingIds.Length))
								{
									chosenBranchingId = branchingIds[branchingIndexSuccess];
									branchingIdSet = true;
								}
								// Success clears the recipe so the next session picks a random
								// one. After a failure, the same recipe is kept for a retry.
								recipeIndex = -1;
								firstRecipe = false;
							}
							else
							{
								PlayAudioClip(recipeFailureSound);
								TriggerFailureAnimation();
								if ((branchingIds != null) && (branchingIndexFailure > -1) && (branchingIndexFailure < branchingIds.Length))
								{
									chosenBranchingId = branchingIds[branchingIndexFailure];
									branchingIdSet = true;
								}
							}
							// Closing is deferred while a success or failure animation is still
							// running.
							if (cauldronSucceeding || cauldronFailing)
							{
								lockingIngredients = true;
							}
							else
							{
								CeaseInteractions();
								CloseInterface();
							}
						}
						else
						{
							// Shows the description for the next slot straight away.
							descriptionExtracted = false;
							FeedInterfaceMessages();
						}
					}
				}

				// Do the rest if the game is finished.
				if (cauldronSucceeding && SuccessAnimationOver())
				{
					// Reached only when a Trigger hook left its flag set. The matching Over hook
					// then reports the end and clears the flag.
					CeaseInteractions();
					CloseInterface();
				}
				if (cauldronFailing && FailureAnimationOver())
				{
					CeaseInteractions();
					CloseInterface();
				}
			}
		}
		public override bool EvaluateCompletion()
		{
			int currentEnunciateValue = -1;
			int currentDraggedValue = -1;
			if ((enunciateIndexes != null) && (draggedIndexes != null))
			{
				// Slots whose expected value is -1 are skipped. Any other mismatch fails,
				// including an unfilled slot at -1: expected [2,5] against dropped [2,4] returns
				// false. Null arrays or an empty recipe return true.
				for (int index = 0; index < enunciateIndexes.Length; index++)
				{
					currentEnunciateValue = enunciateIndexes[index];
					if ((currentEnunciateValue != -1) && (index < draggedIndexes.Length))
					{
						currentDraggedValue = draggedIndexes[index];
						if (currentEnunciateValue != currentDraggedValue)
						{
							return false; // If one is the wrong or absence, then it is incorrect.
						}
					}
				}
			}
			return true; // If all values are correct, then it is correct.
		}

	// Animation functions.
		protected virtual void TriggerReceptionAnimation()
		{
			// The default hooks clear their flag at once, so there is no lock and no wait.
			// Overrides that leave the flag true make Update wait until the matching Over method
			// returns true.
			Debug.Log("Debug : MiniGameControllerCauldron : receiving ingredient, no animation.");
			cauldronReceiving = false;
		}
		protected virtual void TriggerFailureAnimation()
		{
			Debug.Log("Debug : MiniGameControllerCauldron : potion gone wrong, no animation.");
			cauldronFailing = false;
		}
		protected virtual void TriggerSuccessAnimation()
		{
			Debug.Log("Debug : MiniGameControllerCauldron : potion well done, no animation.");
			cauldronSucceeding = false;
		}
		protected virtual bool ReceptionAnimationOver()
		{
			// The default reports the animation as finished and clears its flag.
			cauldronReceiving = false;
			return (true);
		}
		protected virtual bool FailureAnimationOver()
		{
			cauldronFailing = false;
			return (true);
		}
		protected virtual bool SuccessAnimationOver()
		{
			cauldronSucceeding = false;
			return (true);
		}
}
