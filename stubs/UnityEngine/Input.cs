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
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303,
		LeftShift = 304,
		Mouse0 = 323
	}

	public static class Input
	{
		private static List<List<Action>> queued = new List<List<Action>>();
		private static Vector3 mouse;
		private static bool[] mouseHeld = new bool[3];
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
		public static bool GetMouseButtonUp(int button) { return mouseUp.Contains(button); }
		public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && mouseHeld[button]; }
		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }

		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) == true ? value : 0f;
		}

		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		// --- Host hooks: each takes effect at the next frame (or later, by frameDelay). ---

		public static void MoveMouse(float x, float y) { Queue(0, () => mouse = new Vector3(x, y, 0f)); }

		public static void PressMouse(int button) { Queue(0, () => { mouseHeld[button] = true; mouseDown.Add(button); }); }

		public static void ReleaseMouse(int button) { Queue(0, () => { mouseHeld[button] = false; mouseUp.Add(button); }); }

		// A left click at the point: pressed next frame, released the frame after.
		public static void Click(float x, float y)
		{
			MoveMouse(x, y);
			PressMouse(0);
			Queue(1, () => { mouseHeld[0] = false; mouseUp.Add(0); });
		}

		public static void PressKey(KeyCode key)
		{
			Queue(0, () => { keysHeld.Add(key); keysDown.Add(key); });
			Queue(1, () => keysHeld.Remove(key));
		}

		public static void HoldKey(KeyCode key, bool held)
		{
			Queue(0, () => { if(held == true) { keysHeld.Add(key); keysDown.Add(key); } else keysHeld.Remove(key); });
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
			mouseHeld = new bool[3];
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
