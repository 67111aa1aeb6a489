// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Input whose state the host or a test sets (Set* methods); Down/Up are true for exactly the
	// one frame after the state changed. Every button/axis name counts as set up. Touches follow
	// the fingers the host holds on the screen: Began on the first frame, then Moved or
	// Stationary, Ended on the frame after the finger is lifted, then gone.
	public static class Input
	{
		// Held states of one kind of control, with the frame's down/up sets.
		sealed class States<T>
		{
			readonly HashSet<T> m_Held = new HashSet<T>();
			HashSet<T> m_Last = new HashSet<T>(), m_Down = new HashSet<T>(), m_Up = new HashSet<T>();

			public void Set(T key, bool held) { if (held) m_Held.Add(key); else m_Held.Remove(key); }
			public bool Held(T key) { return m_Held.Contains(key); }
			public bool Down(T key) { return m_Down.Contains(key); }
			public bool Up(T key) { return m_Up.Contains(key); }
			public bool AnyHeld { get { return m_Held.Count > 0; } }
			public bool AnyDown { get { return m_Down.Count > 0; } }

			public void Advance()
			{
				m_Down = new HashSet<T>(m_Held);
				m_Down.ExceptWith(m_Last);
				m_Up = new HashSet<T>(m_Last);
				m_Up.ExceptWith(m_Held);
				m_Last = new HashSet<T>(m_Held);
			}
		}

		static States<KeyCode> s_Keys = new States<KeyCode>();
		static States<string> s_Buttons = new States<string>();
		static States<int> s_Mouse = new States<int>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Touch[] s_Touches = new Touch[0];
		// The fingers on the screen (by finger id) and where they are, as the host set them.
		static readonly Dictionary<int, Vector2> s_Fingers = new Dictionary<int, Vector2>();
		static readonly HashSet<int> s_Lifted = new HashSet<int>();
		static string[] s_Joysticks = new string[0];

		public static Vector3 mousePosition { get; private set; }
		public static bool mousePresent = true;
		public static bool touchSupported;
		public static bool multiTouchEnabled = true;
		public static bool simulateMouseWithTouches = true;

		public static bool GetKey(KeyCode key) { return s_Keys.Held(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Keys.Down(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Keys.Up(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
		public static bool anyKey { get { return s_Keys.AnyHeld || s_Mouse.AnyHeld; } }
		public static bool anyKeyDown { get { return s_Keys.AnyDown || s_Mouse.AnyDown; } }

		// "left shift" -> LeftShift, "a" -> A, "1" -> Alpha1.
		static KeyCode KeyFromName(string name)
		{
			string n = name.Replace(" ", "");
			KeyCode k;
			if (n.Length == 1 && char.IsDigit(n[0]))
				n = "Alpha" + n;
			if (!Enum.TryParse(n, true, out k))
				throw new ArgumentException("Input Key named: " + name + " is unknown");
			return k;
		}

		public static bool GetButton(string name) { return s_Buttons.Held(name); }
		public static bool GetButtonDown(string name) { return s_Buttons.Down(name); }
		public static bool GetButtonUp(string name) { return s_Buttons.Up(name); }

		public static float GetAxis(string name) { float v; return s_Axes.TryGetValue(name, out v) ? v : 0f; }
		public static float GetAxisRaw(string name) { return GetAxis(name); }

		public static bool GetMouseButton(int button) { return s_Mouse.Held(button); }
		public static bool GetMouseButtonDown(int button) { return s_Mouse.Down(button); }
		public static bool GetMouseButtonUp(int button) { return s_Mouse.Up(button); }

		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }

		public static string[] GetJoystickNames() { return (string[])s_Joysticks.Clone(); }

		// ---- host / test side (not engine API) ----
		public static void SetKey(KeyCode key, bool held) { s_Keys.Set(key, held); }
		public static void SetButton(string name, bool held) { s_Buttons.Set(name, held); }
		public static void SetAxis(string name, float value) { s_Axes[name] = value; }
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void SetMouseButton(int button, bool held) { s_Mouse.Set(button, held); }
		// A finger put on the screen or moved there (held), or lifted there (not held).
		public static void SetTouch(int fingerId, Vector2 position, bool held)
		{
			if (!held && !s_Fingers.ContainsKey(fingerId))
				return;
			s_Fingers[fingerId] = position;
			if (!held)
				s_Lifted.Add(fingerId);
			else
				s_Lifted.Remove(fingerId);
		}
		public static void SetJoystickNames(params string[] names) { s_Joysticks = names == null ? new string[0] : (string[])names.Clone(); }

		internal static void Advance()
		{
			s_Keys.Advance();
			s_Buttons.Advance();
			s_Mouse.Advance();
			AdvanceTouches();
		}

		// This frame's touches: the last frame's fingers go on (Ended once lifted), new ones begin.
		static void AdvanceTouches()
		{
			List<Touch> touches = new List<Touch>();
			foreach (Touch last in s_Touches)
			{
				if (last.phase == TouchPhase.Ended || last.phase == TouchPhase.Canceled)
					continue;
				Vector2 position;
				if (!s_Fingers.TryGetValue(last.fingerId, out position))
					continue;
				Touch touch = last;
				touch.deltaPosition = position - last.position;
				touch.position = position;
				touch.deltaTime = Time.unscaledDeltaTime;
				touch.phase = s_Lifted.Contains(last.fingerId) ? TouchPhase.Ended : touch.deltaPosition != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
				touches.Add(touch);
			}
			foreach (KeyValuePair<int, Vector2> finger in s_Fingers)
			{
				if (touches.Exists(t => t.fingerId == finger.Key))
					continue;
				Touch touch = new Touch();
				touch.fingerId = finger.Key;
				touch.position = touch.rawPosition = finger.Value;
				touch.tapCount = 1;
				touch.phase = TouchPhase.Began;
				touches.Add(touch);
			}
			foreach (Touch touch in touches)
			{
				if (touch.phase != TouchPhase.Ended)
					continue;
				s_Fingers.Remove(touch.fingerId);
				s_Lifted.Remove(touch.fingerId);
			}
			s_Touches = touches.ToArray();
		}

		internal static void ResetState()
		{
			s_Keys = new States<KeyCode>();
			s_Buttons = new States<string>();
			s_Mouse = new States<int>();
			s_Axes.Clear();
			s_Touches = new Touch[0];
			s_Fingers.Clear();
			s_Lifted.Clear();
			s_Joysticks = new string[0];
			mousePosition = Vector3.zero;
			mousePresent = true;
			touchSupported = false;
			multiTouchEnabled = true;
			simulateMouseWithTouches = true;
		}
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}
}
