/******************************************************************************
 * Engine stand-in (not Unity): the host hooks. The host (the example or a
 * test) registers scene builders, feeds the input device and calls Step()
 * once a frame. A frame: Start for new behaviours, the fixed step
 * (FixedUpdate, Rigidbody velocities, triggers and collisions), OnMouse*,
 * Update, coroutines, animators' clip events, LateUpdate, end-of-frame
 * destroys, then a requested scene load. Unity's messages are sent by name
 * through reflection on the most-derived type, as Unity does.
 *****************************************************************************/
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private static List<GameObject> live = new List<GameObject>();
		private static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		private static Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
		private static Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		private static int pendingScene = -1;
		internal static bool buildingAsset;
		internal static int activeScene;

		// Fixed time of a frame, so runs are repeatable.
		public const float FrameTime = 1f / 60f;

		// Clears every object, scene and input; for a new run of the host.
		public static void Reset()
		{
			live.Clear();
			pendingDestroys.Clear();
			sceneBuilders.Clear();
			methodCache.Clear();
			pendingScene = -1;
			activeScene = 0;
			buildingAsset = false;
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			Screen.width = 1280;
			Screen.height = 720;
		}

		// --- Prefabs ---

		// Makes a GameObject that is an asset: it is in no scene and gets no messages.
		public static GameObject NewPrefab(string name)
		{
			return NewPrefab(name, null);
		}

		// Makes an asset GameObject under the given asset parent (or a root asset).
		public static GameObject NewPrefab(string name, GameObject parent)
		{
			bool wasBuilding = buildingAsset;
			buildingAsset = true;
			GameObject prefab = new GameObject(name, true);
			buildingAsset = wasBuilding;
			if(parent != null) prefab.transform.SetParent(parent.transform, false);
			return prefab;
		}

		// --- Scenes ---

		public static void RegisterScene(int buildIndex, Action builder)
		{
			sceneBuilders[buildIndex] = builder;
		}

		internal static int SceneCount { get { return sceneBuilders.Count; } }

		// Builds the scene at once (the host's first scene, as Unity loads scene 0).
		public static void LoadFirstScene(int buildIndex)
		{
			LoadSceneNow(buildIndex);
		}

		internal static void RequestScene(int buildIndex)
		{
			pendingScene = buildIndex;
		}

		private static void LoadSceneNow(int buildIndex)
		{
			foreach(GameObject gameObject in live.ToArray())
			{
				if(gameObject.transform.root.gameObject.keptOnLoad == false) DestroyNow(gameObject);
			}
			live.RemoveAll(g => g.destroyed == true);
			activeScene = buildIndex;
			Action builder;
			if(sceneBuilders.TryGetValue(buildIndex, out builder) == true) builder();
			foreach(MonoBehaviour behaviour in ActiveComponents<MonoBehaviour>())
			{
				if(behaviour.destroyed == false) Send(behaviour, "OnLevelWasLoaded", buildIndex);
			}
		}

		// --- The frame ---

		// Runs frames one after another.
		public static void Step(int frames)
		{
			for(int i = 0; i < frames; i++) Step();
		}

		// Runs frames for the given seconds of game time.
		public static void Run(float seconds)
		{
			Step(Mathf.CeilToInt(seconds / FrameTime));
		}

		public static void Step()
		{
			Input.BeginFrame();
			Time.deltaTime = FrameTime;

			foreach(MonoBehaviour behaviour in ActiveComponents<MonoBehaviour>())
			{
				if(behaviour.started == false && behaviour.awakened == true && behaviour.enabled == true)
				{
					behaviour.started = true;
					Send(behaviour, "Start");
				}
			}

			SendToStarted("FixedUpdate");
			Physics.Simulate(FrameTime);

			Input.SendMouseEvents();

			SendToStarted("Update");

			Time.time += FrameTime;
			RunCoroutines();

			foreach(Animator animator in ActiveComponents<Animator>())
			{
				if(animator.enabled == true) animator.Advance(FrameTime);
			}

			SendToStarted("LateUpdate");

			RunDestroys();
			Input.EndFrame();

			if(pendingScene >= 0)
			{
				int scene = pendingScene;
				pendingScene = -1;
				LoadSceneNow(scene);
			}
		}

		// Sends a frame message to every started, enabled behaviour.
		private static void SendToStarted(string message)
		{
			foreach(MonoBehaviour behaviour in ActiveComponents<MonoBehaviour>())
			{
				if(behaviour.started == true && behaviour.enabled == true) Send(behaviour, message);
			}
		}

		// The components of type T on the active live objects, in creation order.
		internal static List<T> ActiveComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach(GameObject gameObject in LiveObjects())
			{
				if(gameObject.activeInHierarchy == false) continue;
				foreach(Component component in gameObject.Components)
				{
					T typed = component as T;
					if(typed != null && component.destroyed == false) found.Add(typed);
				}
			}
			return found;
		}

		// The live objects of the scene (and those kept on load), in creation order.
		public static List<GameObject> LiveObjects()
		{
			List<GameObject> objects = new List<GameObject>();
			foreach(GameObject gameObject in live)
			{
				if(gameObject.destroyed == false && gameObject.isAsset == false) objects.Add(gameObject);
			}
			return objects;
		}

		// --- Life of objects ---

		internal static void Register(GameObject gameObject)
		{
			if(gameObject.isAsset == false && live.Contains(gameObject) == false) live.Add(gameObject);
		}

		internal static void RegisterHierarchy(GameObject gameObject)
		{
			gameObject.isAsset = false;
			Register(gameObject);
			for(int i = 0; i < gameObject.transform.childCount; i++) RegisterHierarchy(gameObject.transform.GetChild(i).gameObject);
		}

		internal static void AwakeHierarchy(GameObject gameObject)
		{
			if(gameObject.activeInHierarchy == false) return;
			foreach(Component component in gameObject.Components.ToArray()) Awaken(component);
			for(int i = 0; i < gameObject.transform.childCount; i++) AwakeHierarchy(gameObject.transform.GetChild(i).gameObject);
		}

		internal static void Awaken(Component component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if(behaviour == null || behaviour.awakened == true || behaviour.destroyed == true) return;
			behaviour.awakened = true;
			Send(behaviour, "Awake");
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		private static void RunDestroys()
		{
			List<KeyValuePair<Object, float>> due = pendingDestroys.FindAll(p => p.Value <= Time.time + FrameTime * 0.5f);
			pendingDestroys.RemoveAll(p => p.Value <= Time.time + FrameTime * 0.5f);
			foreach(KeyValuePair<Object, float> pair in due) DestroyNow(pair.Key);
			live.RemoveAll(g => g.destroyed == true);
		}

		internal static void DestroyNow(Object obj)
		{
			if(obj == null) return;
			GameObject gameObject = obj as GameObject;
			Component component = obj as Component;
			if(gameObject != null)
			{
				for(int i = gameObject.transform.childCount - 1; i >= 0; i--) DestroyNow(gameObject.transform.GetChild(i).gameObject);
				foreach(Component part in gameObject.Components.ToArray())
				{
					if(part is MonoBehaviour && gameObject.isAsset == false) Send(part, "OnDestroy");
					part.destroyed = true;
					if(part is MonoBehaviour) ((MonoBehaviour)part).StopAllCoroutines();
				}
				gameObject.transform.RemoveChildLink();
				gameObject.destroyed = true;
				Physics.Forget(gameObject);
			}
			else if(component != null)
			{
				if(component is Transform) return;
				if(component is MonoBehaviour && component.gameObject.isAsset == false) Send(component, "OnDestroy");
				component.destroyed = true;
				if(component is MonoBehaviour) ((MonoBehaviour)component).StopAllCoroutines();
				component.gameObject.RemoveComponent(component);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		// --- Messages ---

		// Calls the named message on the component's most-derived type, if it has one.
		public static bool Send(Component component, string methodName, params object[] args)
		{
			MethodInfo method = FindMethod(component.GetType(), methodName, args.Length);
			if(method == null) return false;
			if(method.GetParameters().Length == 0) args = null;
			try
			{
				object result = method.Invoke(component, args);
				IEnumerator routine = result as IEnumerator;
				MonoBehaviour behaviour = component as MonoBehaviour;
				if(routine != null && behaviour != null) behaviour.StartCoroutine(routine);
			}
			catch(TargetInvocationException exception)
			{
				Debug.LogException(exception.InnerException);
			}
			return true;
		}

		private static MethodInfo FindMethod(Type type, string methodName, int argumentCount)
		{
			Dictionary<string, MethodInfo> methods;
			if(methodCache.TryGetValue(type, out methods) == false)
			{
				methods = new Dictionary<string, MethodInfo>();
				methodCache[type] = methods;
			}
			string key = methodName + "/" + argumentCount;
			MethodInfo method;
			if(methods.TryGetValue(key, out method) == true) return method;
			for(Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach(MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(candidate.Name != methodName) continue;
					int count = candidate.GetParameters().Length;
					if(count == argumentCount || (count == 0 && argumentCount > 0 && method == null)) method = candidate;
					if(count == argumentCount) break;
				}
				if(method != null) break;
			}
			methods[key] = method;
			return method;
		}

		// --- Coroutines ---

		private static void RunCoroutines()
		{
			foreach(MonoBehaviour behaviour in ActiveComponents<MonoBehaviour>())
			{
				foreach(Coroutine coroutine in behaviour.coroutines.ToArray())
				{
					if(coroutine.finished == true) continue;
					if(coroutine.waitingFor != null && coroutine.waitingFor.isDone == false) continue;
					AdvanceCoroutine(coroutine);
				}
			}
		}

		internal static void AdvanceCoroutine(Coroutine coroutine)
		{
			coroutine.waitingFor = null;
			while(coroutine.routines.Count > 0)
			{
				IEnumerator routine = coroutine.routines.Peek();
				bool more;
				try
				{
					more = routine.MoveNext();
				}
				catch(Exception exception)
				{
					Debug.LogException(exception);
					more = false;
				}
				if(more == false)
				{
					coroutine.routines.Pop();
					continue;
				}
				object current = routine.Current;
				if(current is IEnumerator)
				{
					coroutine.routines.Push((IEnumerator)current);
					continue;
				}
				if(current is WWW) coroutine.waitingFor = (WWW)current;
				return;
			}
			coroutine.finished = true;
			if(coroutine.owner != null) coroutine.owner.coroutines.Remove(coroutine);
		}
	}
}
