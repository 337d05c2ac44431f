/*
 * Tracks hover and selection for an object under the mouse and swaps its renderer material between
 * the original, a hover material and a selection material. Every flag starts false, so callers
 * must enable hovering, selection and each material before mouse events change anything. The
 * selection material wins: hover never replaces it, and deselecting falls back to the hover
 * material if the pointer is still over the object, otherwise to the original. Clicks toggle
 * selection, and with a mini-game controller set, selection changes and mouse releases are
 * reported with the stored index.
 */
using UnityEngine;

// Interface Scripting - Selection Controller
// =======
public class SelectionController : MonoBehaviour
{
	// declared as public to be able to set them at Unity
	public Material hoveringMaterial;
	public Material selectionMaterial;
		
	private bool hovered;
	private bool selected;
	private bool hoveringEnabled;
	private bool selectionEnabled;
	private bool hoveringMaterialEnabled;
	private bool selectionMaterialEnabled;
	/// <summary>
	/// Which material is on the renderer: at most one is true, and both false means the original.
	/// </summary>
	private bool hoveringMaterialApplied;
	private bool selectionMaterialApplied;

	private Material originalMaterial;

	private MiniGameController miniGameController;
	private int miniGameReceivedIndex;

	private Renderer rendererComponent;

	public bool HasTargetForNPC;
	public Vector3 TargetForNPC;
		
	// Use this for initialization
	void Awake ()
	{
		hovered = false;
		selected = false;
		hoveringEnabled = false;
		selectionEnabled = false;
		hoveringMaterialEnabled = false;
		selectionMaterialEnabled = false;
		hoveringMaterialApplied = false;
		selectionMaterialApplied = false;

		originalMaterial = null;

		rendererComponent = GetComponent<Renderer>();
		if (rendererComponent != null) {
			// Captured once here; every revert restores this material.
			originalMaterial = rendererComponent.material;
		}

		miniGameController = null;
		miniGameReceivedIndex = -1;
	}

	public void SetMiniGameController (MiniGameController newController, int newIndex)
	{
		miniGameController = newController;
		miniGameReceivedIndex = newIndex;
	}

	public void SetAsHovered (bool newHovered)
	{
		if (newHovered) {
			if (hoveringEnabled) {
				// Hover is not shown over an applied selection material, but hovered is still
				// recorded so deselecting can return to the hover look.
				if (rendererComponent != null && hoveringMaterialEnabled && !hoveringMaterialApplied && !selectionMaterialApplied) {					
					rendererComponent.material = hoveringMaterial;
					hoveringMaterialApplied = true;
				}
				hovered = true;
			}
		} else {
			if (rendererComponent != null && hoveringMaterialApplied) {
				hoveringMaterialApplied = false;
				rendererComponent.material = originalMaterial;
			}
			hovered = false;
		}
	}

	void OnMouseEnter ()
	{
		SetAsHovered (true);
	}
		
	void OnMouseExit ()
	{
		SetAsHovered (false);
	}

	public void SetAsSelected (bool newSelected)
	{
		if (newSelected) {
			if (selectionEnabled) {
				if (rendererComponent != null && selectionMaterialEnabled && !selectionMaterialApplied) {
					hoveringMaterialApplied = false;
					rendererComponent.material = selectionMaterial;
					selectionMaterialApplied = true;
				}
				selected = true;
			}
		} else {
			// Deselecting while still hovered, with the hover material enabled, shows the hover
			// material instead of the original.
			if (hovered && hoveringMaterialEnabled) {
				if (rendererComponent != null && !hoveringMaterialApplied) {
					selectionMaterialApplied = false;
					rendererComponent.material = hoveringMaterial;
					hoveringMaterialApplied = true;
				}
			} else {
				if (rendererComponent != null) {
					if (hoveringMaterialApplied || selectionMaterialApplied) {
						selectionMaterialApplied = false;
						hoveringMaterialApplied = false;
						rendererComponent.material = originalMaterial;
					}
				}
			}

			selected = false;
		}
	}
		
	void OnMouseDown ()
	{
		// we will use it as a toggle
		SetAsSelected (!selected);

		// Reported only when selection is enabled, since otherwise the toggle above left selected
		// false.
		if (selectionEnabled && miniGameController != null) {					
			miniGameController.SetAsSelected (selected, miniGameReceivedIndex);
		}
	}

	void OnMouseUp ()
	{		
		// Releases are reported whether or not selection is enabled.
		if (miniGameController != null) {
			miniGameController.ReactToMouseUp (miniGameReceivedIndex);
		}
	}

	public bool GetHovered ()
	{
		return hovered;
	}
		
	public bool GetSelected ()
	{
		return selected;
	}

	public void SetHoveringEnabled (bool enabled)
	{
		hoveringEnabled = enabled;
		// Turning hovering off also turns off the hover material. Turning hovering back on does
		// not restore it, so SetHoveringMaterialEnabled must be called again.
		if (!hoveringEnabled) {
			SetHoveringMaterialEnabled (false);
			hovered = false;
		}
	}

	public void SetHoveringMaterialEnabled (bool enabled)
	{
		hoveringMaterialEnabled = enabled;
		if (hoveringMaterialEnabled) {
			if (rendererComponent != null && hovered && !hoveringMaterialApplied && !selectionMaterialApplied) {
				rendererComponent.material = hoveringMaterial;
				hoveringMaterialApplied = true;
			} 
		} else {
			if (rendererComponent != null && hoveringMaterialApplied) {
				hoveringMaterialApplied = false;
				rendererComponent.material = originalMaterial;
			}
		}
	}

	public void SetSelectionEnabled (bool enabled)
	{
		selectionEnabled = enabled;
		// As with hovering, re-enabling selection leaves the selection material off until
		// SetSelectionMaterialEnabled is called.
		if (!selectionEnabled) {
			SetSelectionMaterialEnabled (false);
			selected = false;
		}
	}

	public void SetSelectionMaterialEnabled (bool enabled)
	{
		selectionMaterialEnabled = enabled;
		if (selectionMaterialEnabled) {
			// Applied at once if the object is already selected, replacing any hover material.
			if (rendererComponent != null && selected && !selectionMaterialApplied) {
				hoveringMaterialApplied = false;
				rendererComponent.material = selectionMaterial;
				selectionMaterialApplied = true;
			}
		} else {
			// Same fallback as deselecting: the hover material if still hovered and enabled, else
			// the original.
			if (hovered && hoveringMaterialEnabled) {
				if (rendererComponent != null && !hoveringMaterialApplied) {
					selectionMaterialApplied = false;
					rendererComponent.material = hoveringMaterial;
					hoveringMaterialApplied = true;
				}
			} else {
				if (rendererComponent != null) {
					if (hoveringMaterialApplied || selectionMaterialApplied) {
						hoveringMaterialApplied = false;
						selectionMaterialApplied = false;
						rendererComponent.material = originalMaterial;
					}
				}
			}
		}
	}
}
