/******************************************************************************
 * Engine stand-in (not Unity): the input device. The host queues mouse
 * moves, button presses and releases, keys, virtual buttons ("Up", "Down",
 * "Left", "Right") and axes ("Horizontal", "Vertical") for the next frame;
 * Input answers from them during that frame. OnMouseDown/Up/Enter/Exit go to
 * the object under the mouse (a raycast of the main camera).
 *****************************************************************************/
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Tab = 9,
		RightShift = 303,
		LeftShift = 304
	}

	public static class Input
	{
		private static List<List<Action>> queued = new List<List<Action>>();
		private static Vector3 mouse;
		private static HashSet<int> mouseDown = new HashSet<int>();
		private static HashSet<int> mouseUp = new HashSet<int>();
		private static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		private static HashSet<string> buttonsDown = new HashSet<string>();
		private static Dictionary<string, float> axes = new Dictionary<string, float>();
		private static GameObject hovered;
		private static GameObject pressed;

		public static Vector3 mousePosition { get { return mouse; } }

		public static bool GetMouseButtonDown(int button) { return mouseDown.Contains(button); }
		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }

		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) == true ? value : 0f;
		}

		// --- Host hooks: each takes effect at the next frame (or later, by frameDelay). ---

		public static void MoveMouse(float x, float y) { Queue(0, () => mouse = new Vector3(x, y, 0f)); }

		public static void PressMouse(int button) { Queue(0, () => mouseDown.Add(button)); }

		public static void ReleaseMouse(int button) { Queue(0, () => mouseUp.Add(button)); }

		// A left click at the point: pressed next frame, released the frame after.
		public static void Click(float x, float y)
		{
			MoveMouse(x, y);
			PressMouse(0);
			Queue(1, () => mouseUp.Add(0));
		}

		public static void PressKey(KeyCode key)
		{
			Queue(0, () => { keysHeld.Add(key); keysDown.Add(key); });
			Queue(1, () => keysHeld.Remove(key));
		}

		public static void PressButton(string buttonName) { Queue(0, () => buttonsDown.Add(buttonName)); }

		public static void SetAxis(string axisName, float value) { Queue(0, () => axes[axisName] = value); }

		private static void Queue(int frameDelay, Action action)
		{
			while(queued.Count <= frameDelay) queued.Add(new List<Action>());
			queued[frameDelay].Add(action);
		}

		// --- Engine side ---

		internal static void Reset()
		{
			queued.Clear();
			mouse = Vector3.zero;
			mouseDown.Clear();
			mouseUp.Clear();
			keysHeld.Clear();
			keysDown.Clear();
			buttonsDown.Clear();
			axes.Clear();
			hovered = null;
			pressed = null;
		}

		internal static void BeginFrame()
		{
			if(queued.Count == 0) return;
			List<Action> actions = queued[0];
			queued.RemoveAt(0);
			foreach(Action action in actions) action();
		}

		internal static void EndFrame()
		{
			mouseDown.Clear();
			mouseUp.Clear();
			keysDown.Clear();
			buttonsDown.Clear();
		}

		internal static void SendMouseEvents()
		{
			GameObject under = null;
			Camera camera = Camera.main;
			if(camera != null)
			{
				RaycastHit hit;
				if(Physics.Raycast(camera.ScreenPointToRay(mouse), out hit) == true) under = hit.collider.gameObject;
			}
			if(under != hovered)
			{
				if(hovered != null) hovered.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
				hovered = under;
				if(hovered != null) hovered.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
			}
			if(mouseDown.Contains(0) == true && hovered != null)
			{
				pressed = hovered;
				pressed.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			}
			if(mouseUp.Contains(0) == true && pressed != null)
			{
				GameObject target = pressed;
				pressed = null;
				target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
