// Stands in for the small runtimes the game's scripts import: the Boo and UnityScript language
// runtimes, the Steam client API (no Steam client here) and the iTween path helper.
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;

namespace Boo.Lang
{
	public static partial class Builtins
	{
		// Runs the program with the arguments and returns what it wrote to standard output.
		public static string shell(string filename, string arguments)
		{
			var info = new ProcessStartInfo(filename, arguments) { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true };
			using (Process p = Process.Start(info))
			{
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output;
			}
		}
	}
}

namespace Boo.Lang.Runtime
{
	public static partial class RuntimeServices
	{
		// The dynamic `+` of a value and a string: the value's text followed by the string.
		public static string op_Addition(object lhs, string rhs) => System.Convert.ToString(lhs, CultureInfo.InvariantCulture) + rhs;
	}
}

namespace UnityScript.Lang
{
	// The script language's growable untyped array.
	public partial class Array : List<object>
	{
		public int length => Count;
		// Removes and returns the last element.
		public object pop()
		{
			object last = this[Count - 1];
			RemoveAt(Count - 1);
			return last;
		}
		public static implicit operator Array(string[] items)
		{
			var a = new Array();
			a.AddRange(items);
			return a;
		}
	}

	public static partial class UnityBuiltins
	{
		public static int parseInt(string value) => int.Parse(value, CultureInfo.InvariantCulture);
	}
}

namespace Steamworks
{
	public partial struct AppId_t
	{
		public uint m_AppId;
		public AppId_t(uint value) { m_AppId = value; }
	}

	public static partial class SteamAPI
	{
		// There is no Steam client on this machine: the API never starts.
		public static bool Init() => false;
	}

	public static partial class SteamApps
	{
		public static bool BIsSubscribedApp(AppId_t appID) => false;
	}
}

public static partial class iTween
{
	// A point on the Catmull-Rom spline through all the points: percent 0 is the first point,
	// 1 the last, each section between two neighbours taking an equal share. The ends are
	// extended by mirroring the second and the next-to-last point.
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		int n = path.Length;
		if (n == 1) return path[0];
		int sections = n - 1;
		float t = percent * sections;
		int i = System.Math.Clamp((int)System.Math.Floor(t), 0, sections - 1);
		float u = t - i;
		Vector3 a = i == 0 ? 2 * path[0] - path[1] : path[i - 1];
		Vector3 b = path[i], c = path[i + 1];
		Vector3 d = i + 2 < n ? path[i + 2] : 2 * path[n - 1] - path[n - 2];
		return 0.5f * ((-a + 3 * b - 3 * c + d) * (u * u * u) + (2 * a - 5 * b + 4 * c - d) * (u * u) + (c - a) * u + 2 * b);
	}
}
