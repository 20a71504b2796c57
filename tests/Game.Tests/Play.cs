using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.AspNetCore.Builder;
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

/// <summary>Each test also starts a lobby, and the game's requests reach it as http_proxy sends them in the example.</summary>
public abstract class OnlinePlay : Play, IDisposable {
	// The game's requests go through this proxy; no address, no proxy.
	protected static readonly WebProxy proxy = new WebProxy();
	// The frames run on the test's thread while the game's requests and the lobby's answers take pool threads: with
	// the few the pool starts with on a small machine, an answer could wait for it to grow, game seconds late.
	[ModuleInitializer] internal static void RouteTheGame() {
		HttpClient.DefaultProxy = proxy;
		ThreadPool.SetMinThreads(16, 16);
	}

	protected readonly WebApplication lobby = Lobby.Start();
	readonly HttpClient bob = new HttpClient();
	readonly string room;
	string bobId;

	protected OnlinePlay() {
		proxy.Address = new Uri(lobby.Urls.First());
		room = lobby.Urls.First() + "/RacingRoom/";
		Offline();
	}

	public new void Dispose() {
		Network.Disconnect();
		Offline();
		proxy.Address = null;
		lobby.DisposeAsync().AsTask().Wait();
		base.Dispose();
	}

	/// <summary>The online state as a fresh start has it: each test starts, and leaves, it so.</summary>
	static void Offline() {
		GUIQuabetix.loggedin = GUIQuabetix.allTests = GUIQuabetix.hidesome = false;
		GUIQuabetix.server = true;
		GUIQuabetix.lastID = "0";
		GUIQuabetix.opponent = GUIQuabetix.invited = GUIQuabetix.invitedby = string.Empty;
		GUINavegation.gamestate = "RESTART";
		GUINavegation.showchat = GUINavegation.finished = GUINavegation.sameisland = false;
		GUISettingss.selectionMode = 0;
		GUISettingss.disabled = GUISettingss.hideoptions = false;
		Network.isMessageQueueRunning = true; // as a game left in the middle of a level load may not have
		Network.SetSendingEnabled(0, true);
	}

	protected static string Me => GUIQuabetix.username;

	protected string Ask(string path, Dictionary<string, string> form = null) {
		using HttpResponseMessage r = bob.Send(new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, room + path) { Content = form == null ? null : new FormUrlEncodedContent(form) });
		return new StreamReader(r.Content.ReadAsStream()).ReadToEnd();
	}

	/// <summary>Bob, another player played by plain requests, polls the room (all its lines) and posts a line if given one.</summary>
	protected string Bob(string line = "") {
		bobId ??= Ask("blab.php?blab_name=available%23Bob").Split('\n')[7].Split('\'')[1];
		return Ask("aroom.php", new Dictionary<string, string> { ["ajx_user"] = bobId, ["ajx_name"] = "available#Bob", ["ajx_last"] = "0", ["ajx_line"] = line });
	}

	/// <summary>Settings, Online, then the check-and-login button.</summary>
	protected static void StartLogIn() {
		Engine.LoadScene("Settings");
		Engine.Run(0.1f);
		Click(930, 370); // Online
		Click(680, 410); // check the network and log in
	}
}
