/******************************************************************************
 * Engine stand-in (not Unity): Component, Behaviour and MonoBehaviour with
 * coroutines (yield return null, WaitForSeconds, a WWW, or another
 * coroutine) and Invoke.
 *****************************************************************************/
using System;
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

		public string tag { get { return owner.tag; } set { owner.tag = value; } }

		public override string name
		{
			get { return owner != null ? owner.name : base.name; }
			set { if(owner != null) owner.name = value; else base.name = value; }
		}

		public bool CompareTag(string tagName) { return owner.tag == tagName; }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		public bool isActiveAndEnabled { get { return isEnabled == true && gameObject.activeInHierarchy == true; } }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal Stack<IEnumerator> routines = new Stack<IEnumerator>();
		internal float resumeTime;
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

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)GetType().GetMethod(methodName,
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(this, null));
		}

		public void StopCoroutine(Coroutine routine)
		{
			if(routine != null) { routine.finished = true; coroutines.Remove(routine); }
		}

		public void StopAllCoroutines()
		{
			foreach(Coroutine coroutine in coroutines) coroutine.finished = true;
			coroutines.Clear();
		}

		public void Invoke(string methodName, float time)
		{
			Engine.ScheduleInvoke(this, methodName, time);
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
