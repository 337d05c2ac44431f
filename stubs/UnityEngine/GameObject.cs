/******************************************************************************
 * Engine stand-in (not Unity): GameObject. A new GameObject lives in the
 * current scene; one made with Engine.NewPrefab is an asset that gets no
 * messages until Instantiate gives a live copy.
 *****************************************************************************/
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		private List<Component> components = new List<Component>();
		private Transform ownTransform;
		internal bool activeSelfInternal = true;
		internal bool isAsset;
		internal bool keptOnLoad;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, false)
		{
			Engine.Register(this);
		}

		// Made without registering: the caller decides (clones, prefab assets).
		internal GameObject(string name, bool unregistered)
		{
			this.name = name;
			ownTransform = new Transform();
			ownTransform.Attach(this);
			components.Add(ownTransform);
			if(Engine.buildingAsset == true) isAsset = true;
		}

		internal List<Component> Components { get { return components; } }

		public Transform transform { get { return ownTransform; } }

		public bool activeSelf { get { return activeSelfInternal; } }

		public bool activeInHierarchy
		{
			get
			{
				if(activeSelfInternal == false || destroyed == true) return false;
				Transform parent = ownTransform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		internal bool IsLive { get { return isAsset == false && destroyed == false; } }

		public void SetActive(bool value)
		{
			if(activeSelfInternal == value) return;
			// Activation does only one more thing here: it sends Awake to behaviours not yet
			// awakened. Unity would also send OnEnable on activation and OnDisable on
			// deactivation, and this stub never sends either.
			activeSelfInternal = value;
			if(value == true && IsLive == true) Engine.AwakeHierarchy(this);
		}

		// --- Components ---

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			Component component = AddComponentSilently(componentType);
			if(IsLive == true && activeInHierarchy == true) Engine.Awaken(component);
			return component;
		}

		internal Component AddComponentSilently(Type componentType)
		{
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.Attach(this);
			components.Add(component);
			return component;
		}

		internal void RemoveComponent(Component component)
		{
			components.Remove(component);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach(Component component in components)
			{
				if(component.destroyed == false && type.IsInstanceOfType(component)) return component;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach(Component component in components)
			{
				if(component.destroyed == false && component is T) found.Add((T)(object)component);
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() { return ownTransform.GetComponentInChildren<T>(); }
		public T GetComponentInParent<T>() { return ownTransform.GetComponentInParent<T>(); }

		// Called on a clone once its hierarchy is complete.
		internal void Revive()
		{
			Engine.RegisterHierarchy(this);
			if(activeInHierarchy == true) Engine.AwakeHierarchy(this);
		}

		// --- Messages ---

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach(Component component in components.ToArray())
			{
				if(component is MonoBehaviour && component.destroyed == false)
				{
					if(value == null) received |= Engine.Send(component, methodName);
					else received |= Engine.Send(component, methodName, value);
				}
			}
			if(received == false && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		// --- Finding ---

		public static GameObject Find(string name)
		{
			foreach(GameObject gameObject in Engine.LiveObjects())
			{
				// This matches the whole name only. Unity also takes a path, such as a parent
				// name, a slash and a child name, which finds nothing here.
				if(gameObject.name == name && gameObject.activeInHierarchy == true) return gameObject;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array here, and null from
			// FindGameObjectWithTag, unlike Unity, which throws.
			List<GameObject> found = new List<GameObject>();
			foreach(GameObject gameObject in Engine.LiveObjects())
			{
				if(gameObject.tag == tag && gameObject.activeInHierarchy == true) found.Add(gameObject);
			}
			return found.ToArray();
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
