/*
 * Lets the player paint a set of objects: a menu lists the materials in selectableMaterials,
 * SetChosenIndex remembers the picked material, and SetAsSelected applies it to the clicked object
 * and records its index in materialIndexPerObject. That per-object array is what GetState saves
 * and LoadState reapplies, with -1 marking an unpainted object. The objects' mesh colliders stay
 * off except between StartInteractions and CeaseInteractions, and a piece can only be painted
 * after a material has been chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniGameControllerDrawing : MiniGameController {

	// components references to supply in Unity interface
	public Material[] selectableMaterials;

	// state variables


	public AudioClip pieceChoiceSound;
	public AudioClip colorChoiceSound;
	private GameObject selectedObject;
	private int selectedObjectIndex;
	private Material chosenMaterial;
	private int chosenMaterialIndex;
	/// <summary>
	/// Parallel to selectableObjects: entry i is the index into selectableMaterials applied to
	/// object i, or -1 while that object has none.
	/// </summary>
	private int[] materialIndexPerObject;
	/// <summary>
	/// Filled once from the text database by GetMessagesFromSource and used as menu labels, matched
	/// to materials by position.
	/// </summary>
	private string[] selectableNames = null;
	private AudioClip[] optionSounds = null;


	// non-state variables


	protected override void Awake () {
		GameObject selectableObject = null;
		Vector3 offPosition = new Vector3 (), onPosition;
		float offset = 0.0f, halfDepth = 0.0f, minZ = 0;
		MeshCollider meshCollider = null;

		base.Awake ();
	
		selectedObject = null;
		selectedObjectIndex = -1;
		chosenMaterial = null;
		chosenMaterialIndex = -1;
		// Colliders are switched off here so the objects cannot be hit until StartInteractions
		// turns them on, and every object starts with no recorded material.
		if (selectableObjects != null) {
			materialIndexPerObject = new int[selectableObjects.Length];
			for (int i = 0; i < selectableObjects.Length; i++) {
				selectableObject = selectableObjects [i];
				if (selectableObject != null) {
					meshCollider = selectableObject.GetComponent<MeshCollider> ();
					if (meshCollider != null) {
						meshCollider.enabled = false;
					}
				}
				materialIndexPerObject [i] = -1;
			}
		}

		selectableNames = null;
		optionSounds = null;
	}

	/// <summary>
	/// Applies a saved int[] to the objects' renderers and to materialIndexPerObject. It returns
	/// true on an id match with usable data, and also when the id matches but there are no objects,
	/// materials or index array. A different id, a null state, or an empty or non-int[] payload
	/// gives false.
	/// </summary>
	public override bool LoadState (MiniGameSavedState savedState) {
		int[] materialIndexesPerObject = null;
		int materialIndex = -1;
		Material chosenMaterial = null;
		GameObject selectableObject = null;
		Renderer renderer = null;

		if ((savedState != null) && (savedState.id == id)) {
			if ((selectableObjects == null) || (selectableMaterials == null) || (materialIndexPerObject == null)) {
				return true;
			}
			if ((selectableObjects.Length < 1) || (selectableMaterials.Length < 1) || (materialIndexPerObject.Length) < 1) {
				return true;
			}
			materialIndexesPerObject = savedState.stateValues as int[];
			if ((materialIndexesPerObject != null) && (materialIndexesPerObject.Length > 0)) {
				for (int i = 0; i < materialIndexesPerObject.Length; i++) {
					// Saved entries beyond the object count are ignored. An entry outside
					// 0..selectableMaterials.Length-1, such as -1, leaves that object's current
					// material and index untouched; for example, with 3 materials a saved 5 is
					// skipped.
					if (selectableObjects.Length > i) {
						materialIndex = materialIndexesPerObject [i];
						if ((materialIndex > -1) && (materialIndex < selectableMaterials.Length)) {
							chosenMaterial = selectableMaterials [materialIndex];
							selectableObject = selectableObjects [i];
							if (selectableObject != null) {
								renderer = selectableObject.GetComponent<Renderer> ();
								if (renderer != null) {
									renderer.material = chosenMaterial;
								}
							}
							if (materialIndexPerObject.Length > i) {
								materialIndexPerObject [i] = materialIndex;
							}
						}
					}
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Stores a copy of materialIndexPerObject, so later painting does not alter a saved state;
	/// stateValues is null when the array was never built.
	/// </summary>
	public override MiniGameSavedState GetState () {
		MiniGameSavedState savedState = null;
		int[] materialIndexesPerObject = null;

		savedState = new MiniGameSavedState ();
		savedState.id = id;
		if (materialIndexPerObject != null) {
			materialIndexesPerObject = new int[materialIndexPerObject.Length];
			for (int i = 0; i < materialIndexesPerObject.Length; i++) {
				materialIndexesPerObject [i] = materialIndexPerObject [i];
			}
		}
		savedState.stateValues = materialIndexesPerObject;
		return savedState;
	}

	/// <summary>
	/// Enables the colliders, then always asks the base to lock both hovering and selection
	/// materials, whatever arguments were passed.
	/// </summary>
	protected override void StartInteractions (bool lockHoveringMaterial = false, bool lockSelectionMaterial = false) {
		GameObject selectableObject = null;
		MeshCollider meshCollider = null;

		if (selectableObjects != null) {
			for (int i = 0; i < selectableObjects.Length; i++) {
				selectableObject = selectableObjects [i];
				if (selectableObject != null) {
					meshCollider = selectableObject.GetComponent<MeshCollider> ();
					if (meshCollider != null) {
						meshCollider.enabled = true;
					}
				}
			}
		}
		base.StartInteractions (true, true);
	}

	/// <summary>
	/// The base is stopped first, then the chosen material and selected object are forgotten, so
	/// after a restart a colour must be picked again before any piece can be painted.
	/// </summary>
	public override void CeaseInteractions () {
		GameObject selectableObject = null;
		MeshCollider meshCollider = null;
		base.CeaseInteractions ();

		selectedObject = null;
		selectedObjectIndex = -1;
		chosenMaterial = null;
		chosenMaterialIndex = -1;
		if (selectableObjects != null) {
			for (int i = 0; i < selectableObjects.Length; i++) {
				selectableObject = selectableObjects [i];
				if (selectableObject != null) {
					meshCollider = selectableObject.GetComponent<MeshCollider> ();
					if (meshCollider != null) {
						meshCollider.enabled = false;
					}
				}
			}
		}
	}

	protected override MiniGameInterface GetInterfaceComponent () {
		if (miniGameInterfaceObject != null) {
			return miniGameInterfaceObject.GetComponent<MiniGameInterfaceMenu> ();
		}
		return null;
	}
	
	/// <summary>
	/// Builds selectableNames only the first time it is null. It takes the first line of each
	/// message entry, storing null where an entry is empty, and loads the option sounds from the
	/// same database entry.
	/// </summary>
	protected override void GetMessagesFromSource () {
		TextDatabase databaseComponent = null;
		string[][] messages = null;
		int numMessages = 0;
		string[] messageLines = null;
		string messageLine = null;

		base.GetMessagesFromSource ();

		if (selectableNames == null) {
			databaseComponent = TextDatabase.GetInstance ();
			if (databaseComponent != null) {
				messages = databaseComponent.GetMessageCopy (3);
				if (messages != null) {
					numMessages = messages.Length;
					if (numMessages > 0) {
						selectableNames = new string[numMessages];
						for (int i = 0; i < numMessages; i++) {
							messageLine = null;
							messageLines = messages [i];
							if ((messageLines != null) && (messageLines.Length > 0)) {
								messageLine = messageLines [0];
							}
							selectableNames [i] = messageLine;
						}
					}
					optionSounds = databaseComponent.GetSounds (3);
				}
			}
		}
	}

	protected override void CreateInterface () {
		Material material = null;
		string[] messageLines = null;
		AudioClip sound = null;
		Color color = Color.black;

		base.CreateInterface ();

		// Without any material there is nothing to list, so the menu is marked as not interfaced
		// and no items are added.
		if (selectableMaterials == null) {
			interfaced = false;
		} else if (selectableMaterials.Length < 1) {
			interfaced = false;
		}
		if ((interfaced) && (miniGameInterface != null)) {
			for (int i = 0; i < selectableMaterials.Length; i++) {
				messageLines = null;
				sound = null;

				if ((selectableNames != null) && (selectableNames.Length > i) && (selectableNames [i] != null)) {
					messageLines = new string[1];
					messageLines [0] = selectableNames [i];
				}
				material = selectableMaterials [i];
				if (material != null) {
					// Known material names get a tint for their menu item. color is not reset per
					// item, so an unrecognised name reuses the previous item's tint, or black for
					// the first item.
					switch (material.name) {
					case "plainColorRedMat":
						color = new Color (1.0f, 0.2f, 0.2f);
						break;
					case "plainColorGreenMat":
						color = new Color (0.3f, 1.0f, 0.25f);
						break;
					case "plainColorBlueMat":
						color = new Color (0.0f, 0.6f, 1.0f);
						break;
					case "plainColorYellowMat":
						color = Color.yellow;
						break;
					case "plainColorOrangeMat":
						color = new Color (1.0f, 0.5f, 0.0f);
						break;
					case "plainColorBrownMat":
						color = new Color (0.33f, 0.17f, 0.0f);
						break;
					case "plainColorPinkMat":
						color = new Color (1.0f, 0.5f, 0.6f);
						break;
					case "plainColorPurpleMat":
						color = new Color (0.5f, 0.2f, 1.0f);
						break;
					case "plainColorWhiteMat":
						color = new Color (1.0f, 1.0f, 1.0f);
						break;
					case "plainColorBlackMat":
						color = new Color (0.0f, 0.0f, 0.0f);
						break;
					}
				}
				if (messageLines == null) {
					// provide some fallback for missing messages
					messageLines = new string[1];
					if (material != null) {
						messageLines [0] = material.name;
					} else {
						messageLines [0] = "null material and name";
					}
				}
				// Sounds are matched to materials by position; when none exists at that position,
				// null is passed to the menu item.
				if ((optionSounds != null) && (optionSounds.Length > i)) {
					sound = optionSounds [i];
				}
				miniGameInterface.AddMenuItem (messageLines, sound, null, color, true);
			}
		}
	}

	/// <summary>
	/// Accepts only a valid material index. The marker moves from the previous choice to the new
	/// one: choosing 2 and then 4 removes marker 2 and adds marker 4. On the first choice, the
	/// previous index passed is -1.
	/// </summary>
	public override void SetChosenIndex (int menuItemIndex) {
		int previousMenuItemIndex = -1;

		if ((selectableMaterials != null) && (menuItemIndex > -1) && (menuItemIndex < selectableMaterials.Length)) {
			previousMenuItemIndex = chosenMaterialIndex;
			chosenMaterialIndex = menuItemIndex;
			chosenMaterial = selectableMaterials [chosenMaterialIndex];
			PlayAudioClip (colorChoiceSound);
			if (miniGameInterface != null) {
				miniGameInterface.RemoveSelectionMarker (previousMenuItemIndex);
				miniGameInterface.AddSelectionMarker (menuItemIndex);
			}
		}
	}

	public override void SetAsSelected (bool selected, int controllerIndex) {
		Vector3 position = new Vector3 ();
		Renderer renderer = null;

		// Painting needs a chosen material and an index within selectableObjects; otherwise
		// nothing changes except the interface refresh below.
		if ((selectableObjects != null) && (chosenMaterial != null) && (controllerIndex > -1) && (controllerIndex < selectableObjects.Length)) {
			selectedObjectIndex = controllerIndex;
			selectedObject = selectableObjects [controllerIndex];
			PlayAudioClip (pieceChoiceSound);
			if (selectedObject != null) {
				renderer = selectedObject.GetComponent<Renderer> ();
				if (renderer != null) {
					renderer.material = chosenMaterial;
				}
				// The recorded index is what GetState later saves, so it is written only for an
				// object that exists.
				if ((materialIndexPerObject != null) && (selectedObjectIndex < materialIndexPerObject.Length)) {
					materialIndexPerObject [selectedObjectIndex] = chosenMaterialIndex;
				}
			}
		}
		// Runs even when nothing was painted.
		FeedInterfaceMessages ();
	}
}
