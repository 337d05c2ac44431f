using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/******************************************************************************
 * 
 *
 * GameStarterButtons.cs
 * 
 * The other part of GameStarter: creation and destruction of its buttons,
 * in the pattern of its images, texts and input fields.
 * 
 *****************************************************************************/
public partial class GameStarter : MonoBehaviour
{
	private bool CreateButton(GameObject buttonPrefab, ref GameObject buttonObject, ref Button buttonComponent)
	{
		// No object is created when the canvas or the prefab is missing, or when the slot is
		// already filled.
		if(interfaceCanvas != null && buttonPrefab != null && buttonObject == null)
		{
			buttonObject = Instantiate(buttonPrefab);
			buttonComponent = buttonObject.GetComponent<Button>();

			if(buttonComponent != null)
			{
				buttonObject.transform.SetParent(interfaceCanvas.transform, false);

				return true;
			}
			Destroy(buttonObject);
			buttonObject = null;
		}
		return false;
	}

	private void DestroyButton(ref GameObject buttonObject, ref Button buttonComponent, ref UnityAction buttonAction)
	{
		// The listener is taken off before the object goes, and the action is cleared.
		if(buttonComponent != null && buttonAction != null)
		{
			buttonComponent.onClick.RemoveListener(buttonAction);
		}
		buttonAction = null;
		buttonComponent = null;

		if(buttonObject != null)
		{
			Destroy(buttonObject);
			buttonObject = null;
		}
	}
}
