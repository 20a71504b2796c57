using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The game's texts in twelve languages. Each language is a text resource
/// Languages/&lt;Name&gt; made of Key=Text lines, where \n in a text stands for a line break.
/// Sits in the Splash scene, loads the saved language there and then sets allDone.
/// </summary>
public class LanguageManager : MonoBehaviour {
	// Index order is the flag order in GUISettingss; names as SystemLanguage spells them.
	[System.NonSerialized]
	public static string[] langNames = new string[]{"English","Spanish","German","French","Italian","Chinese","Japanese","Korean","Portuguese","Hindi","Arabic","Russian"};
	[System.NonSerialized]
	public static bool allDone;
	private static Dictionary<string,string> texts;

	/// <summary>
	/// Waits one frame first: PlayIntroSound.Start puts the saved (or system) language into
	/// GUISettingss.defaultLanguage, and its Start may run after this one.
	/// </summary>
	public virtual IEnumerator Start () {
		yield return null;
		yield return StartCoroutine(LoadLanguage(GUISettingss.defaultLanguage));
		allDone = true;
	}

	/// <summary>
	/// The text for key in the loaded language, or the key itself when the language lacks it.
	/// Static initialisers ask before any load, so English is read on first use.
	/// </summary>
	public static string GetText (string key) {
		if (texts == null) Read(0);
		string text;
		if (texts.TryGetValue(key, out text)) return text;
		return key;
	}

	/// <summary>
	/// Waits a frame, as a load would, then makes language index the one GetText answers from.
	/// </summary>
	public static IEnumerator LoadLanguage (int index) {
		yield return null;
		Read(index);
	}

	private static void Read (int index) {
		TextAsset asset = Resources.Load("Languages/" + langNames[index]) as TextAsset;
		Dictionary<string,string> table = new Dictionary<string,string>();
		if (asset != null) foreach (string line in asset.text.Split('\n')) {
			int eq = line.IndexOf('=');
			if (eq > 0) table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
		}
		texts = table;
	}
}
