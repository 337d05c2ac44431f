/******************************************************************************
 * Engine stand-in (not Unity): the object model. Object with Unity's fake
 * null, Instantiate (clones the whole hierarchy, copies the components'
 * serialized fields and runs the clones' Awake before it returns), Destroy at
 * the end of the frame and DontDestroyOnLoad.
 *****************************************************************************/
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private static int nextInstanceId = 1;

		private string objectName = "";
		private int instanceId;
		internal bool destroyed;

		public Object()
		{
			instanceId = nextInstanceId++;
		}

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		// A copy of an asset that is not a GameObject (a texture, a material).
		internal virtual Object Duplicate()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = nextInstanceId++;
			return copy;
		}

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if(xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override bool Equals(object other)
		{
			Object otherObject = other as Object;
			if(otherObject == null && other != null) return false;
			return this == otherObject;
		}

		public override int GetHashCode() { return instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		// --- Instantiate ---

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)InstantiateInternal(original, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)InstantiateInternal(original, true, position, rotation);
		}

		private static Object InstantiateInternal(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if(original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceObject = original as GameObject;
			Component sourceComponent = original as Component;
			if(sourceObject == null && sourceComponent != null) sourceObject = sourceComponent.gameObject;
			if(sourceObject == null)
			{
				Object copy = original.Duplicate();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneHierarchy(sourceObject, map);
			clone.name = sourceObject.name + "(Clone)";
			foreach(KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				// The transforms' local values came with the hierarchy.
				Component componentClone = pair.Value as Component;
				if(componentClone != null && componentClone is Transform == false) CopyFields(pair.Key, componentClone, map);
			}
			if(placed == true)
			{
				clone.transform.position = position;
				clone.transform.rotation = rotation;
			}
			clone.Revive();
			if(sourceComponent != null) return (Object)map[sourceComponent];
			return clone;
		}

		private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
		{
			GameObject clone = new GameObject(source.name, true);
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.activeSelfInternal = source.activeSelf;
			clone.transform.CopyLocalFrom(source.transform);
			foreach(Component component in source.Components)
			{
				if(component is Transform) continue;
				Component copy = clone.AddComponentSilently(component.GetType());
				map[component] = copy;
			}
			for(int i = 0; i < source.transform.childCount; i++)
			{
				GameObject childClone = CloneHierarchy(source.transform.GetChild(i).gameObject, map);
				childClone.transform.SetParent(clone.transform, false);
			}
			return clone;
		}

		// Copies the serialized (public) fields, as Unity does.
		private static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			Type type = source.GetType();
			while(type != null && type != typeof(Component) && type != typeof(Object))
			{
				foreach(FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(field.IsInitOnly || field.IsNotSerialized) continue;
					// Private fields are always skipped here, even ones marked [SerializeField],
					// which Unity does copy into the clone.
					if(field.IsPublic == false) continue;
					field.SetValue(target, CloneValue(field.GetValue(source), map));
				}
				type = type.BaseType;
			}
		}

		private static object CloneValue(object value, Dictionary<object, object> map)
		{
			if(value == null) return null;
			object mapped;
			if(map.TryGetValue(value, out mapped)) return mapped;
			if(value is Object || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Delegate) return value;
			Type type = value.GetType();
			// A UnityEvent's runtime listeners (AddListener) are not serialized: a clone starts with none.
			if(value is Events.UnityEvent) return Activator.CreateInstance(type);
			if(type.IsArray)
			{
				Array source = (Array)value;
				Array copy = (Array)source.Clone();
				for(int i = 0; i < source.Length; i++) copy.SetValue(CloneValue(source.GetValue(i), map), i);
				return copy;
			}
			if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList source = (IList)value;
				IList copy = (IList)Activator.CreateInstance(type);
				foreach(object element in source) copy.Add(CloneValue(element, map));
				return copy;
			}
			if(type.IsValueType) return value;
			if(type.IsSerializable == true && type.Assembly != typeof(object).Assembly)
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				// The copy is recorded before its fields are filled, so a reference shared within
				// one Instantiate stays shared in the clone and cycles end. Unity's default
				// serialization copies each reference separately instead.
				map[value] = copy;
				for(Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach(FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						field.SetValue(copy, CloneValue(field.GetValue(value), map));
					}
				}
				return copy;
			}
			// Any other reference type, such as a Dictionary, is handed over as it is, and so is a
			// delegate, so the clone shares it with the original. Unity does not serialize such
			// fields, so its clone keeps what its own initializers give.
			return value;
		}

		// --- Destroy ---

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if(obj == null) return;
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject gameObject = target as GameObject;
			if(gameObject == null && target is Component) gameObject = ((Component)target).gameObject;
			// The flag goes on the root of whatever object is passed. Unity acts only on root
			// objects or their components and logs a warning for a child instead.
			if(gameObject != null) gameObject.transform.root.gameObject.keptOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Component
		{
			List<T> found = Engine.ActiveComponents<T>();
			return found.Count > 0 ? found[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return Engine.ActiveComponents<T>().ToArray();
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}
}
