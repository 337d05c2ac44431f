/******************************************************************************
 * Engine stand-in (not Unity): the UI the start-up screens use. Button with
 * its onClick UnityEvent, InputField, Text, Image, Canvas, Selectable with
 * plain up/down navigation by position, and EventSystem.current.
 *****************************************************************************/
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }

		public void Invoke()
		{
			foreach(UnityAction listener in listeners.ToArray()) listener();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		private static EventSystem currentSystem;
		private GameObject selected;

		public static EventSystem current
		{
			get
			{
				if(currentSystem == null) currentSystem = Object.FindObjectOfType<EventSystem>();
				return currentSystem;
			}
		}

		public GameObject currentSelectedGameObject { get { return selected; } }

		public void SetSelectedGameObject(GameObject selection) { selected = selection; }
	}
}

namespace UnityEngine
{
	public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;

		// Active selectables, in the order they came alive.
		public static List<Selectable> allSelectables
		{
			get
			{
				return Engine.ActiveComponents<Selectable>().FindAll(selectable => selectable.enabled == true);
			}
		}

		public Selectable FindSelectableOnDown() { return FindNearest(-1f); }
		public Selectable FindSelectableOnUp() { return FindNearest(1f); }

		// The nearest active selectable above (1) or below (-1) this one.
		private Selectable FindNearest(float direction)
		{
			Selectable best = null;
			float bestDistance = float.PositiveInfinity;
			Vector3 own = transform.position;
			foreach(Selectable candidate in allSelectables)
			{
				if(candidate == this || candidate.interactable == false) continue;
				Vector3 offset = candidate.transform.position - own;
				if(offset.y * direction <= 0f) continue;
				if(offset.magnitude < bestDistance)
				{
					bestDistance = offset.magnitude;
					best = candidate;
				}
			}
			return best;
		}
	}

	public class Button : Selectable
	{
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}

	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Texture texture;
	}

	public class InputField : Selectable
	{
		public string text = "";
	}
}
