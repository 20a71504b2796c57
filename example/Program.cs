// The start: does the engine host's part. It registers a builder for each scene, loads "Splash",
// runs frames and feeds the commands read on standard input (see README).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program {
	public static void Main() {
		Scenes.RegisterAll();
		Engine.LoadScene("Splash");
		string line;
		while (!Engine.Quitted && (line = Console.ReadLine()) != null) Host.Execute(line, Console.Out);
		// Input ran out before any quit, so one is sent through the same command path and the game
		// closes as it does on a typed quit.
		if (!Engine.Quitted) Host.Execute("quit", Console.Out);
	}
}

/// <summary>The commands of the start, one a line.</summary>
public static class Host {
	public static void Execute(string line, TextWriter output) {
		// Splits off the command word at most once, so the argument keeps its inner spaces; a
		// blank line yields no parts and is ignored.
		string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		string arg = w.Length > 1 ? w[1] : string.Empty;
		switch (w[0]) {
			// Numbers parse with the invariant culture, so "0.5" means half a second whatever the
			// machine's locale.
			case "wait": Engine.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
			case "click": {
				string[] p = arg.Split(' ');
				GUI.Click(float.Parse(p[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture));
				Engine.Frame();
				break;
			}
			case "mouse": {
				GameObject go = GameObject.Find(arg);
				if (go == null) { output.WriteLine("no object " + arg); break; }
				// A full pointer pass over the object with one frame after each message; an object
				// without a handler for some message is passed over without error.
				foreach (string m in new[] { "OnMouseEnter", "OnMouseOver", "OnMouseDown", "OnMouseUp", "OnMouseExit" }) {
					go.SendMessage(m, SendMessageOptions.DontRequireReceiver);
					Engine.Frame();
				}
				break;
			}
			// The key is held for exactly one frame and released the next, so scripts see both the
			// press and the release.
			case "key": Input.SetKey(arg, true); Engine.Frame(); Input.SetKey(arg, false); Engine.Frame(); break;
			case "button": Input.SetButton(arg, true); Engine.Frame(); Input.SetButton(arg, false); Engine.Frame(); break;
			case "axis": {
				// The axis name may itself hold spaces, so the value is read after the last one:
				// "Mouse X 0.5" sets "Mouse X" to 0.5.
				int space = arg.LastIndexOf(' ');
				Input.SetAxis(arg.Substring(0, space), float.Parse(arg.Substring(space + 1), System.Globalization.CultureInfo.InvariantCulture));
				Engine.Frame();
				break;
			}
			case "type": GUI.Type(arg); Engine.Frame(); break;
			case "screen":
				output.WriteLine("scene " + Engine.ActiveScene);
				foreach (string s in GUI.ScreenLines()) output.WriteLine(s);
				break;
			case "show": Show(arg, output); break;
			case "quit": Application.Quit(); Engine.Run(0.1f); break; // a quit the game asks for again comes with the frame
			default: output.WriteLine("unknown command " + w[0]); break;
		}
	}

	/// <summary>
	/// Prints the object's placement, its velocity when it has a rigidbody, then every public
	/// instance field of each component except the Transform.
	/// </summary>
	static void Show(string name, TextWriter output) {
		GameObject go = GameObject.Find(name);
		if (go == null) { output.WriteLine("no object " + name); return; }
		Transform t = go.transform;
		Rigidbody body = go.GetComponent<Rigidbody>();
		output.WriteLine(name + " position " + t.position + " rotation " + t.eulerAngles + (body != null ? " velocity " + body.velocity : string.Empty));
		foreach (Component c in go.GetComponents<Component>()) {
			if (c is Transform) continue;
			output.WriteLine("  " + c.GetType().Name);
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				output.WriteLine("    " + f.Name + " = " + Format(f.GetValue(c)));
		}
	}

	/// <summary>
	/// Arrays print element by element in brackets, recursing into nested arrays, so {1, 2} shows
	/// as "[1, 2]"; null prints as "null".
	/// </summary>
	static string Format(object v) => v is Array a ? "[" + string.Join(", ", a.Cast<object>().Select(Format)) + "]" : v?.ToString() ?? "null";
}
