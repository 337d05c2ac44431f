/******************************************************************************
 * Engine stand-in (not Unity): Component, Behaviour and MonoBehaviour with
 * coroutines (yield return null, a WWW, or another coroutine).
 *****************************************************************************/
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		private GameObject owner;

		internal void Attach(GameObject gameObject) { owner = gameObject; }

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }

		public string tag { get { return owner.tag; } }

		public override string name
		{
			get { return owner != null ? owner.name : base.name; }
			set { if(owner != null) owner.name = value; else base.name = value; }
		}

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			// This only stores the flag. Unity would also send OnEnable or OnDisable to a
			// behaviour on an active object, and this stub sends neither.
			set { isEnabled = value; }
		}
	}

	public sealed class Coroutine
	{
		internal Stack<IEnumerator> routines = new Stack<IEnumerator>();
		internal WWW waitingFor;
		internal bool finished;
		internal MonoBehaviour owner;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awakened;
		internal bool started;
		internal List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine();
			coroutine.owner = this;
			coroutine.routines.Push(routine);
			coroutines.Add(coroutine);
			Engine.AdvanceCoroutine(coroutine);
			return coroutine;
		}

		public void StopAllCoroutines()
		{
			foreach(Coroutine coroutine in coroutines) coroutine.finished = true;
			coroutines.Clear();
		}
	}
}
