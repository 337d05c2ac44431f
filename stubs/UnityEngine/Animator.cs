/******************************************************************************
 * Engine stand-in (not Unity): Animator keeps its parameters by hash and
 * answers GetCurrentAnimatorStateInfo from a stored state; there are no
 * controller assets. A looping clip's events (a method at a time within a
 * cycle) play while a bool parameter is on, the cycle restarting when it
 * turns on, and are sent to the object's behaviours each frame.
 *****************************************************************************/
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int hash;
		internal float normalizedTimeValue;

		public int nameHash { get { return hash; } }
	}

	[Serializable]
	public class ClipEvent
	{
		public int boolId;
		public float cycleLength;
		public float time;
		public string methodName;
	}

	public class Animator : Behaviour
	{
		// Public, so a clone plays the same clips, as it would share the controller.
		public List<ClipEvent> clipEvents = new List<ClipEvent>();
		private Dictionary<int, float> floats = new Dictionary<int, float>();
		private Dictionary<int, bool> bools = new Dictionary<int, bool>();
		private Dictionary<int, float> cycleTimes = new Dictionary<int, float>();
		private AnimatorStateInfo state;

		public static int StringToHash(string name)
		{
			// A stable string hash (FNV-1a), the same in every run.
			unchecked
			{
				int hash = (int)2166136261;
				foreach(char c in name) hash = (hash ^ c) * 16777619;
				return hash;
			}
		}

		public void SetFloat(int id, float value) { floats[id] = value; }

		public void SetBool(int id, bool value)
		{
			if(value == true && GetBool(id) == false) cycleTimes[id] = 0f;
			bools[id] = value;
		}
		public bool GetBool(int id) { bool value; return bools.TryGetValue(id, out value) && value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }

		// Host hook: the state the animator is in, as a controller would have set it.
		public void SetState(int stateHash, float normalizedTime)
		{
			state.hash = stateHash;
			state.normalizedTimeValue = normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return state; }

		// Host hook: an event of the looping clip played while the bool parameter is on.
		public void AddClipEvent(int boolId, float cycleLength, float time, string methodName)
		{
			clipEvents.Add(new ClipEvent { boolId = boolId, cycleLength = cycleLength, time = time, methodName = methodName });
		}

		// Sends the events whose time within their cycle falls in this frame.
		internal void Advance(float deltaTime)
		{
			foreach(int id in new List<int>(cycleTimes.Keys))
			{
				if(GetBool(id) == false) continue;
				float before = cycleTimes[id];
				float after = before + deltaTime;
				cycleTimes[id] = after;
				foreach(ClipEvent clipEvent in clipEvents)
				{
					if(clipEvent.boolId != id) continue;
					if(Mathf.Floor((after - clipEvent.time) / clipEvent.cycleLength) == Mathf.Floor((before - clipEvent.time) / clipEvent.cycleLength)) continue;
					foreach(MonoBehaviour behaviour in GetComponents<MonoBehaviour>()) Engine.Send(behaviour, clipEvent.methodName);
				}
			}
		}
	}
}
