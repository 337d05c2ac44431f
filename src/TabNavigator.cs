/*
 * Adds Tab and Shift+Tab focus movement to Unity UI: on a Tab press it takes the event system's
 * selected object and selects its Selectable neighbour below, or above while either Shift key is
 * held.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TabNavigator : MonoBehaviour {
	private EventSystem system;
	
	// Use this for initialization
	void Start () {
		// Cached once; if no EventSystem exists at Start, Tab does nothing.
		system = EventSystem.current;
	}
	
	// Update is called once per frame
	void Update () {
		GameObject currentSelectedObject = null;
		Selectable selectedCandidate = null;
		Selectable selectedAfterCandidate = null;
		
		if(Input.GetKeyDown(KeyCode.Tab)) {
			if(system != null) {
				currentSelectedObject = system.currentSelectedGameObject;
				if(currentSelectedObject != null) {
					selectedCandidate = currentSelectedObject.GetComponent<Selectable>();
					if(selectedCandidate != null) {
						if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
							selectedAfterCandidate = selectedCandidate.FindSelectableOnUp();
						}
						else {
							selectedAfterCandidate = selectedCandidate.FindSelectableOnDown();
						}
						if(selectedAfterCandidate != null) {
							system.SetSelectedGameObject(selectedAfterCandidate.gameObject);
						}
						else {
							// With no neighbour in that direction, selection falls back to the
							// first entry of Selectable.allSelectables.
							selectedAfterCandidate = Selectable.allSelectables[0];
							system.SetSelectedGameObject(selectedAfterCandidate.gameObject);
						}
					}
				}
			}
		}
	}
}
