// Stands in for Unity's Input: the keys, named axes and buttons, mouse and joysticks that the host sets.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum KeyCode { None, Backspace, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow, LeftAlt,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

	public static partial class Input
	{
		// Held names, and the names pressed or released in this frame.
		partial class States
		{
			public readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
			public void Set(string name, bool on)
			{
				if (on ? held.Add(name) : held.Remove(name)) (on ? down : up).Add(name);
			}
		}

		static readonly States keys = new States(), buttons = new States();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; private set; }

		// Host API.
		public static void SetKey(string name, bool down) => keys.Set(name.ToLowerInvariant(), down);
		public static void SetButton(string name, bool down) => buttons.Set(name, down);
		public static void SetAxis(string name, float v) => axes[name] = v;
		public static void SetMousePosition(Vector3 p) => mousePosition = p;

		internal static void EndFrame()
		{
			keys.down.Clear(); keys.up.Clear(); buttons.down.Clear(); buttons.up.Clear();
		}

		// KeyCode.UpArrow is "up", LeftAlt "left alt", Return "return".
		static string Name(KeyCode key) => Regex.Replace(key.ToString().Replace("Arrow", ""), "(?<=[a-z])(?=[A-Z0-9])|(?<=[0-9])(?=[A-Z])", " ").ToLowerInvariant();

		public static bool GetKey(string name) => keys.held.Contains(name.ToLowerInvariant());
		public static bool GetKeyDown(string name) => keys.down.Contains(name.ToLowerInvariant());
		public static bool GetKeyUp(string name) => keys.up.Contains(name.ToLowerInvariant());
		public static bool GetKey(KeyCode key) => GetKey(Name(key));
		public static bool GetKeyDown(KeyCode key) => GetKeyDown(Name(key));
		public static bool GetKeyUp(KeyCode key) => GetKeyUp(Name(key));

		public static bool GetButton(string name) => buttons.held.Contains(name);
		public static bool GetButtonDown(string name) => buttons.down.Contains(name);
		public static bool GetButtonUp(string name) => buttons.up.Contains(name);

		// An axis the host has not set follows the button of that name, as a key-driven axis does.
		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : GetButton(name) ? 1f : 0f;

		// Mouse buttons are the keys "mouse 0", "mouse 1".
		public static bool GetMouseButton(int b) => GetKey("mouse " + b);

		public static bool anyKeyDown => keys.down.Count > 0 || buttons.down.Count > 0;

		// No pad is plugged in here; pad buttons still arrive as their "joystick N button M" keys.
		public static string[] GetJoystickNames() => new string[0];
	}
}
