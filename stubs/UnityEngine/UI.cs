/******************************************************************************
 * Engine stand-in (not Unity): the UI the start-up screens use. Button with
 * its onClick UnityEvent, InputField, Text, Image, Canvas, Selectable with
 * plain up/down navigation by position, and EventSystem.current.
 *****************************************************************************/
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public int ListenerCount { get { return listeners.Count; } }

		public void Invoke()
		{
			foreach(UnityAction listener in listeners.ToArray()) listener();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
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
			set { currentSystem = value; }
		}

		public GameObject currentSelectedGameObject { get { return selected; } }

		public void SetSelectedGameObject(GameObject selection) { selected = selection; }
	}
}

namespace UnityEngine
{
	public class Canvas : Behaviour { }

	public class RectTransform : Transform { }
}

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;

		// Active selectables, in the order they came alive.
		public static List<Selectable> allSelectables
		{
			get
			{
				List<Selectable> all = new List<Selectable>();
				foreach(GameObject gameObject in Engine.LiveObjects())
				{
					if(gameObject.activeInHierarchy == false) continue;
					foreach(Selectable selectable in gameObject.GetComponents<Selectable>())
					{
						if(selectable.enabled == true) all.Add(selectable);
					}
				}
				return all;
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

		public void Select()
		{
			if(EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable
	{
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}

	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public float lineSpacing = 1f;
		public TextAnchor alignment;
	}

	public class Image : Graphic
	{
		public Texture texture;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class InputField : Selectable
	{
		public string text = "";
		public Text textComponent;
		public Graphic placeholder;
	}
}
