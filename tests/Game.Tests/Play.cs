using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the engine afresh with the example's scenes and its own $HOME.</summary>
public abstract class Play : IDisposable {
	protected readonly string Home = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected Play() {
		Directory.CreateDirectory(Home);
		Environment.SetEnvironmentVariable("HOME", Home);
		Engine.Reset();
		Scenes.RegisterAll();
	}

	public void Dispose() => Directory.Delete(Home, true);

	protected static string[] Screen() => GUI.ScreenLines();

	/// <summary>The text of the control drawn at the given screen rect's corner.</summary>
	protected static string At(int x, int y) {
		string line = Screen().FirstOrDefault(l => l.Contains(" [" + x + "," + y + ","));
		Assert.NotNull(line);
		return line.Substring(line.IndexOf('"') + 1, line.LastIndexOf('"') - line.IndexOf('"') - 1);
	}

	protected static void Click(float x, float y) { GUI.Click(x, y); Engine.Frame(); }

	protected static string Text(int language, string key) =>
		File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Languages", LanguageManager.langNames[language] + ".txt"))
			.First(l => l.StartsWith(key + "=")).Substring(key.Length + 1);
}
