/******************************************************************************
 * Engine stand-in (not Unity): Animator keeps its parameters by hash and
 * answers GetCurrentAnimatorStateInfo from a stored state; there are no
 * controller assets.
 *****************************************************************************/
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int hash;
		internal float normalizedTimeValue;

		public int nameHash { get { return hash; } }
		public int fullPathHash { get { return hash; } }
		public int shortNameHash { get { return hash; } }
		public float normalizedTime { get { return normalizedTimeValue; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == hash; }
	}

	public class Animator : Behaviour
	{
		private Dictionary<int, float> floats = new Dictionary<int, float>();
		private Dictionary<int, bool> bools = new Dictionary<int, bool>();
		private Dictionary<int, int> ints = new Dictionary<int, int>();
		private HashSet<int> triggers = new HashSet<int>();
		private AnimatorStateInfo state;

		public float speed = 1f;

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
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value, float dampTime, float deltaTime) { floats[id] = value; }
		public float GetFloat(int id) { float value; return floats.TryGetValue(id, out value) ? value : 0f; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }

		public void SetBool(int id, bool value) { bools[id] = value; }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public bool GetBool(int id) { bool value; return bools.TryGetValue(id, out value) && value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }

		public void SetInteger(int id, int value) { ints[id] = value; }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public int GetInteger(int id) { int value; return ints.TryGetValue(id, out value) ? value : 0; }

		public void SetTrigger(int id) { triggers.Add(id); }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public bool IsTriggerSet(int id) { return triggers.Contains(id); }

		public void Play(string stateName) { SetState(StringToHash(stateName), 0f); }
		public void Play(int stateNameHash) { SetState(stateNameHash, 0f); }

		// Host hook: the state the animator is in, as a controller would have set it.
		public void SetState(int stateHash, float normalizedTime)
		{
			state.hash = stateHash;
			state.normalizedTimeValue = normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return state; }
	}
}
