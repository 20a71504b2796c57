using System;
using UnityEngine;

/// <summary>
/// Gamepad names onto Unity's input. Pad buttons are joystick keys "joystick &lt;pad&gt; button &lt;n&gt;",
/// n being the name's place in `buttons` (A 0, B 1, X 2, Y 3, SLB 4, SRB 5, SLT 6, SRT 7, X2 8,
/// DPU 9, DPD 10, DPL 11, DPR 12); pad axes are the named axes "Joy&lt;pad&gt;&lt;name&gt;" ("Joy1LX",
/// "Joy1RY", right and up positive).
/// </summary>
public class InputManager
{
	private static readonly string[] buttons = { "A", "B", "X", "Y", "SLB", "SRB", "SLT", "SRT", "X2", "DPU", "DPD", "DPL", "DPR" };

	private static string Key(string name, int pad)
	{
		int n = Array.IndexOf(buttons, name);
		return n < 0 ? null : "joystick " + pad + " button " + n;
	}

	public static bool GetButton(string name, int pad)
	{
		string key = Key(name, pad);
		return key != null && Input.GetKey(key);
	}

	public static bool GetButtonDown(string name, int pad)
	{
		string key = Key(name, pad);
		return key != null && Input.GetKeyDown(key);
	}

	public static bool GetButtonUp(string name, int pad)
	{
		string key = Key(name, pad);
		return key != null && Input.GetKeyUp(key);
	}

	public static float GetAxis(string name, int pad)
	{
		return Input.GetAxis("Joy" + pad + name);
	}

	/// <summary>
	/// True when a pad is connected: a joystick with a non-empty name.
	/// </summary>
	public static bool SetPad()
	{
		foreach (string joystick in Input.GetJoystickNames())
			if (!string.IsNullOrEmpty(joystick)) return true;
		return false;
	}
}
