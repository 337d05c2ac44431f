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
	}

	public class Animator : Behaviour
	{
		private Dictionary<int, float> floats = new Dictionary<int, float>();
		private Dictionary<int, bool> bools = new Dictionary<int, bool>();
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

		public void SetBool(int id, bool value) { bools[id] = value; }
		public bool GetBool(int id) { bool value; return bools.TryGetValue(id, out value) && value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }

		// Host hook: the state the animator is in, as a controller would have set it.
		public void SetState(int stateHash, float normalizedTime)
		{
			state.hash = stateHash;
			state.normalizedTimeValue = normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return state; }
	}
}
