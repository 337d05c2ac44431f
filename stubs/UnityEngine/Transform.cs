/******************************************************************************
 * Engine stand-in (not Unity): Transform with parent and children, world and
 * local position, rotation and scale.
 *****************************************************************************/
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		private Transform parentTransform;
		private List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal void CopyLocalFrom(Transform other)
		{
			localPosition = other.localPosition;
			localRotation = other.localRotation;
			localScale = other.localScale;
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while(t.parentTransform != null) t = t.parentTransform;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public void SetSiblingIndex(int index)
		{
			if(parentTransform == null) return;
			parentTransform.children.Remove(this);
			parentTransform.children.Insert(Mathf.Clamp(index, 0, parentTransform.children.Count), this);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if(parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if(p != null)
			{
				p.children.Add(this);
				if(p.gameObject.isAsset == true) gameObject.isAsset = true;
			}
			if(worldPositionStays == true)
			{
				rotation = worldRotation;
				position = worldPosition;
				Vector3 parentScale = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
		}

		internal void RemoveChildLink()
		{
			if(parentTransform != null) parentTransform.children.Remove(this);
		}

		private static float Divide(float a, float b) { return b != 0f ? a / b : a; }

		public bool IsChildOf(Transform p)
		{
			for(Transform t = this; t != null; t = t.parentTransform)
			{
				if(t == p) return true;
			}
			return false;
		}

		// --- World values ---

		public Vector3 position
		{
			get { return parentTransform != null ? parentTransform.TransformPoint(localPosition) : localPosition; }
			set { localPosition = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return parentTransform != null ? parentTransform.rotation * localRotation : localRotation; }
			set { localRotation = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
		}

		public Vector3 lossyScale
		{
			get { return parentTransform != null ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localRotation * Vector3.Scale(localScale, point) + localPosition;
			return parentTransform != null ? parentTransform.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = parentTransform != null ? parentTransform.InverseTransformPoint(point) : point;
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Divide(p.x, localScale.x), Divide(p.y, localScale.y), Divide(p.z, localScale.z));
		}

		// --- Movement ---

		public void Rotate(Vector3 eulers)
		{
			Quaternion change = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
			localRotation = localRotation * change;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion change = Quaternion.AngleAxis(angle, axis);
			position = point + change * (position - point);
			rotation = change * rotation;
		}

		// --- Components below and above ---

		public new T GetComponentInChildren<T>()
		{
			if(gameObject.activeInHierarchy == false) return default(T);
			T own = gameObject.GetComponent<T>();
			if(own != null) return own;
			foreach(Transform child in children)
			{
				T found = child.GetComponentInChildren<T>();
				if(found != null) return found;
			}
			return default(T);
		}

		public new T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			CollectInChildren(found);
			return found.ToArray();
		}

		private void CollectInChildren<T>(List<T> found)
		{
			if(gameObject.activeInHierarchy == false && gameObject.isAsset == false) return;
			found.AddRange(gameObject.GetComponents<T>());
			foreach(Transform child in children) child.CollectInChildren(found);
		}

		public new T GetComponentInParent<T>()
		{
			// The walk up looks at every object, active or not; Unity by default skips components
			// on inactive GameObjects.
			for(Transform t = this; t != null; t = t.parentTransform)
			{
				T found = t.gameObject.GetComponent<T>();
				if(found != null) return found;
			}
			return default(T);
		}
	}
}
