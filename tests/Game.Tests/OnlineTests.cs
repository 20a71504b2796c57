using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The online race: this process plays one player through the game's own code; the other player is an
/// example process of its own (its own home, its requests sent to the lobby through http_proxy) driven by the
/// start's commands. Both meet in the lobby started for each test and race peer to peer on loopback.
/// </summary>
public class OnlineTests : OnlinePlay, IDisposable {
	Player other;

	public OnlineTests() {
		(GUISettingss.selectIsland, GUISettingss.selectTrack, GUISettingss.selectCar, GUISettingss.selectedColor) = (1, 0, 1, 8); // Tropical On-Road
		GUISettingss.countercourse = false;
		GUISettingss.newisland = true;
	}

	public new void Dispose() {
		other?.Dispose();
		base.Dispose();
		(GUISettingss.selectIsland, GUISettingss.selectTrack, GUISettingss.selectionGame) = (1, 2, 3); // as a fresh start has them
	}

	/// <summary>
	/// Runs both players a tenth of a game second at a time (this one alone a frame at a time), a millisecond apart so that
	/// answers come within game time, until done (within the given game seconds).
	/// </summary>
	void Until(Func<bool> done, float seconds = 30) {
		for (float t = 0; !done(); Thread.Sleep(1)) {
			if (t >= seconds) Assert.Fail("still waiting" + (other == null ? "" : "; the other player's screen:\n" + (other.Ended ? "" : string.Join("\n", other.Do("screen"))) + other.Errors));
			if (other?.Ended == false) other.Do("wait 0.1");
			float step = other == null ? Engine.DeltaTime : 0.1f;
			Engine.Run(step);
			t += step;
		}
	}

	bool OtherShows(string text) => other.Do("screen").Any(l => l.Contains(text));

	/// <summary>Both log in, one invites the other, who says Yes; until both race on the island with each other's car.</summary>
	void Race(bool hosting, params string[] otherSettings) {
		other = new Player(Path.Combine(Home, "other"), lobby.Urls.First());
		// The other: past the splash to Settings, its own choices, Online, check the network and log in.
		other.Do(new[] { "wait 6", "click 580 30", "wait 0.1" }.Concat(otherSettings).Concat(new[] { "click 930 370", "click 680 410" }).ToArray());
		Until(() => OtherShows("\"me\""));
		StartLogIn();
		Until(() => GUIQuabetix.loggedin && GUIQuabetix.friendslist.Length == 2 && OtherShows("SelectionGrid [705,278"));
		if (hosting) {
			Click(600, 250 + 40 * Array.IndexOf(GUIQuabetix.statuslist, "available")); // the other's row
			Click(600, 490); // Invite
			Until(() => OtherShows("\"" + Text(0, "Yes") + "\""));
			other.Do("click 600 440");
		} else {
			string row = other.Do("screen").First(l => l.Contains(",255,40] \"" + GUIQuabetix.username + "\""));
			other.Do("click 600 " + (int.Parse(row.Split(',')[1]) + 12), "click 600 490");
			Until(() => GUIQuabetix.invitedby != string.Empty);
			Click(600, 440); // Yes
		}
		string game = GUISettingss.Game[GUISettingss.selectionGame];
		Until(() => Engine.ActiveScene == game && GameObject.Find("CarRemote") && OtherShows("scene " + game) && Position("CarRemote") != null);
		Assert.Equal(hosting, Network.isServer);
	}

	/// <summary>An object's position in the other player's game, as its show command prints it.</summary>
	string Position(string name) {
		string line = other.Do("show " + name)[0];
		return line.StartsWith(name + " position ") ? line.Substring(name.Length + 10, line.IndexOf(" rotation") - name.Length - 10) : null;
	}

	static Vector3 Parse(string position) {
		float[] v = Regex.Matches(position, @"-?[0-9.]+").Select(m => float.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		return new Vector3(v[0], v[1], v[2]);
	}

	[Fact]
	public void TheInvitedPlayerJoinsTheHostAndBuildsTheHostsRandomizedIsland() {
		GUISettingss.selectIsland = 0; // Randomized On-Road, a new island
		Race(hosting: true);
		Until(() => ModifyTerrain.islandcreated && Position("WP100") != null);
		Assert.Equal(GameObject.Find("WP100").transform.position.ToString(), Position("WP100"));
		Assert.Equal(GameObject.Find("CP3").transform.position.ToString(), Position("CP3"));
	}

	[Fact]
	public void TheHostsIslandUploadOutlivesTheIslandsCompletion() {
		// The island exchange answers only once the island stands, as a slow connection would.
		using TcpListener exchange = new TcpListener(IPAddress.Loopback, 0);
		exchange.Start();
		proxy.Address = new Uri("http://" + exchange.LocalEndpoint);
		(GUISettingss.selectionGame, GUISettingss.selectionMode, GUIQuabetix.server) = (0, 2, true);
		Network.InitializeServer(1, 25002, false);
		Engine.LoadScene("Randomized On-Road");
		Until(() => ModifyTerrain.islandcreated);
		List<string> asked = new List<string>();
		Until(() => {
			while (exchange.Pending()) {
				using TcpClient c = exchange.AcceptTcpClient();
				asked.Add(new StreamReader(c.GetStream()).ReadLine());
				c.GetStream().Write(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 1\r\nConnection: close\r\n\r\n7"));
			}
			return asked.Any(l => l.Contains("/addisland.php"));
		});
		Assert.Contains("GET http://www.islandserver.example/IslandRacer/getid.php HTTP/1.1", asked);
	}

	[Fact]
	public void AnInvitationFromBehindANatIsJoinedByTheGuidTheHostAnnounces() {
		using TcpListener host = new TcpListener(IPAddress.Loopback, 25010); // not the game's port
		host.Start();
		Bob();
		StartLogIn();
		Until(() => GUIQuabetix.loggedin && GUIQuabetix.friendslist.Length == 2);
		Bob("004 2 False invitation to " + Me + " withpublicip 198.51.100.7 andlocalip 10.0.0.7 natstatus N");
		Until(() => GUIQuabetix.invitedby == "Bob");
		Click(600, 440); // Yes
		Bob("25010 Server ready from Bob to " + Me);
		Until(() => host.Pending());
	}

	[Fact]
	public void EachCarIsCopiedToTheOtherPeerInItsOwnersColourAndFollowsItsDriver() {
		Race(hosting: true, "click 100 490"); // the other's car in the first colour, red
		GameObject remote = GameObject.Find("CarRemote");
		Texture2D paint = null;
		Until(() => (paint = (Texture2D)remote.transform.Find("Carroceria").GetComponentInChildren<MeshRenderer>().material.mainTexture).GetPixel(0, 600) == Color.red);
		Assert.NotEqual(Color.red, paint.GetPixel(0, 100)); // the mask keeps the original there
		Assert.Same(remote.transform, GUIRadar.othercar);

		Until(() => GUICounter.accelcontrol == 1); // GO
		other.Do("key space", "axis Acceleration 1");
		Until(() => CheckPointsControl.opponentnumber == 1, 10); // through the start's gate
		Vector3 there = Parse(Position("Car")), here = remote.transform.position;
		Assert.True(new Vector2(there.x - here.x, there.z - here.z).magnitude < 3, there + " there, " + here + " here");
		Assert.Contains(Screen(), l => l.Contains("<radarpoint>"));
		Assert.StartsWith("2nd", Screen().First(l => l.StartsWith("Label [1140,620")).Split('"')[1]);
	}

	[Fact]
	public void TheClientCountsDownFirstOverTheLineWinsAndTheLoserChoosesANewRace() {
		Race(hosting: true);
		List<string> counts = new List<string>();
		Until(() => {
			string box = Screen().FirstOrDefault(l => l.StartsWith("Box [576,125,128,128]"));
			if (box != null && !counts.Contains(box)) counts.Add(box);
			return GUICounter.accelcontrol == 1;
		});
		Assert.Equal(new[] { "count3", "count2", "count1", "countGo" }, counts.Select(b => b.Split('<', '>')[1]));

		GameObject car = GameObject.Find("Car");
		for (int cp = 0; cp <= 5; cp++) {
			car.transform.position = GameObject.Find("CP" + cp).transform.position;
			Until(() => other.Do("show CP0").Contains("    opponentnumberdummy = " + (cp + 1)), 5);
		}
		Assert.Contains(Screen(), l => l.Contains("<win0>"));
		Until(() => OtherShows(Text(0, "LostRace") + Text(0, "NewRace")), 10);
		Until(() => Screen().Any(l => l.Contains(Text(0, "WaitForOther"))));
		other.Do("click 600 530"); // Yes
		Until(() => !car && GameObject.Find("Car") && GameObject.Find("CarRemote"));
		Assert.Equal(0, CheckPointsControl.currentnumber);
	}

	[Fact]
	public void LoggingOutEndsTheGameForBoth() {
		Race(hosting: true);
		string name = GUIQuabetix.opponent;
		other.Do("click 600 30"); // Logout
		Until(() => GUINavegation.chatLog.Contains("Game terminated by " + name));
		Assert.False(GameObject.Find("CarRemote"));
		Until(() => GUINavegation.gamestate == "FINISHED");
		Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
		Assert.Equal(0, GUISettingss.selectionMode);
		Assert.Contains("Button [400,0,120,60] \"" + Text(0, "New Game") + "\"", other.Do("screen"));
	}

	[Fact]
	public void TheHostsProcessEndingEndsTheClientsGame() {
		Race(hosting: false);
		string name = GUIQuabetix.opponent;
		other.Dispose();
		Until(() => GUINavegation.chatLog.Contains("Game terminated by " + name + "\nDisconnecting..."));
		Until(() => GUINavegation.gamestate == "FINISHED", 10);
		Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
		Assert.False(GUIQuabetix.loggedin);
	}
}

/// <summary>The other player: an example process with its own home, its requests sent to the lobby, driven by the start's commands.</summary>
sealed class Player : IDisposable {
	readonly Process process;
	readonly BlockingCollection<string> lines = new BlockingCollection<string>();
	readonly ConcurrentQueue<string> errors = new ConcurrentQueue<string>();

	public Player(string home, string lobby) {
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll")) {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = AppContext.BaseDirectory,
		};
		start.Environment["HOME"] = Directory.CreateDirectory(home).FullName;
		start.Environment["http_proxy"] = lobby;
		process = Process.Start(start);
		process.OutputDataReceived += (_, e) => { if (e.Data != null) lines.Add(e.Data); };
		process.ErrorDataReceived += (_, e) => { if (e.Data != null) errors.Enqueue(e.Data); };
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
	}

	public bool Ended { get; private set; }

	/// <summary>What the process wrote to its error output.</summary>
	public string Errors => "\n" + string.Join("\n", errors);

	/// <summary>Runs the commands and returns what they print.</summary>
	public List<string> Do(params string[] commands) {
		process.StandardInput.Write(string.Join("\n", commands) + "\nshow end-of-commands\n");
		process.StandardInput.Flush();
		List<string> output = new List<string>();
		for (string line; ; output.Add(line)) {
			if (!lines.TryTake(out line, 30000)) throw new TimeoutException("no answer to " + string.Join(", ", commands) + Errors);
			if (line == "no object end-of-commands") return output;
		}
	}

	/// <summary>Ends the process: end of input quits the game; one that does not end is killed.</summary>
	public void Dispose() {
		if (Ended) return;
		Ended = true;
		if (!process.HasExited) {
			process.StandardInput.Close();
			if (!process.WaitForExit(3000)) process.Kill();
		}
		process.Dispose();
	}
}
