using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The online lobby: the game in Settings, through its own WWW requests, against a lobby started
/// for each test; the other player, Bob, is played by plain requests to the lobby.
/// </summary>
public class LobbyTests : OnlinePlay {
	/// <summary>Runs frames, about a millisecond apart so that the lobby's answers come within game time, until done (10 s at most).</summary>
	static void Until(Func<bool> done) {
		for (Stopwatch clock = Stopwatch.StartNew(); !done() && clock.ElapsedMilliseconds < 10000; Thread.Sleep(1)) Engine.Frame();
		Assert.True(done());
	}

	/// <summary>Who is in the room, as Bob sees it.</summary>
	string Room() => Bob().Split('^')[2];

	static void Shows(string control) => Assert.Contains(Screen(), l => l.StartsWith(control));

	/// <summary>Settings, Online, then the check-and-login button, until the room lists the player.</summary>
	void LogIn() {
		Bob();
		StartLogIn();
		Engine.Frame();
		Shows("Label [240,560,800,200] \"" + Text(0, "GUIQuabetixCheckingNetwork"));
		Until(() => GUIQuabetix.loggedin && GUIQuabetix.friendslist.Length == 2);
	}

	[Fact]
	public void CheckingTheNetworkLogsInATrialPlayerListedWithBob() {
		// The room's controller is in the room too, but no player sees it.
		Ask("aroom.php", new Dictionary<string, string> { ["ajx_user"] = "99", ["ajx_name"] = "control#quabeTix controller" });
		LogIn();
		Engine.Run(0.1f);
		Assert.Matches("^Trial[0-9]{3}$", Me);
		Shows("SelectionGrid [550,238,255,40] \"Bob\"");
		Shows("SelectionGrid [705,238,100,40] \"available\"");
		Shows("SelectionGrid [550,278,255,40] \"" + Me + "\"");
		Shows("SelectionGrid [705,278,100,40] \"me\"");
		Assert.Contains("available#" + Me + "*", Room());
	}

	[Fact]
	public void BobsInvitationShowsTheGameAndNoRefusesIt() {
		LogIn();
		Bob("004 1 True invitation to " + Me + " withpublicip 127.0.0.1 andlocalip 127.0.0.1 natstatus D");
		Until(() => GUIQuabetix.invitedby == "Bob");
		Engine.Run(0.1f);
		Shows("Label [570,240,240,200] \"" + Text(0, "YouHaveBeenInvited") + " " + GUISettingss.Game[1] + " " + Text(0, "by") + " Bob.");
		Assert.Equal(Text(0, "Yes"), At(590, 420));
		Click(740, 450); // No
		Until(() => Bob().Contains("*004 Invitation denied from " + Me + " to Bob"));
		Assert.Equal(string.Empty, GUIQuabetix.invitedby);
	}

	[Fact]
	public void AnInvitationBobLeavesUnansweredIsWithdrawnAfterThirtySecondsAndRefusalsAreTold() {
		LogIn();
		Click(600, 250); // Bob's row
		Click(600, 490); // Invite
		float invited = Time.time;
		Until(() => Bob().Contains("004 " + GUISettingss.selectionGame + " False invitation to Bob withpublicip 127.0.0.1 andlocalip 127.0.0.1 natstatus D"));
		Until(() => Bob().Contains("004 Invitation cancelled from " + Me + " to Bob"));
		Assert.True(Time.time - invited > 30);
		Assert.Equal(Text(0, "InvitationTimeOut"), GUIQuabetix.errorstring);

		Engine.Run(3);
		Click(600, 490);
		Bob("004 Invitation denied from Bob to " + Me);
		Until(() => GUIQuabetix.errorstring == "Bob did not accept your invitation.");
		Assert.Equal(string.Empty, GUIQuabetix.invited);

		Engine.Run(3); // invitations crossing, Bob's for another game: the player refuses it as Bob reads refusals
		Click(600, 490);
		Bob("004 " + (GUISettingss.selectionGame + 1) % 6 + " False invitation to " + Me + " withpublicip 127.0.0.1 andlocalip 127.0.0.1 natstatus D");
		Until(() => Bob().Contains("*004 Invitation denied from " + Me + " to Bob"));
		Assert.Equal("Bob " + Text(0, "InvitationDifferentGame"), GUIQuabetix.errorstring);
	}

	/// <summary>Logged in, the invitation accepted, in a game scene with the chat room's parts (as the race's scenes have them).</summary>
	void InGame(string opponent) {
		LogIn();
		GUIQuabetix.opponent = opponent;
		GUINavegation.gamestate = "STARTEDONLINE"; // as the car's spawn sets it
		Engine.Scenes["Online"] = () => { Scenes.Navigation(); Scenes.Add<GUIQuabetixGame>(Scenes.Make("GameRoom")); };
		Engine.LoadScene("Online");
		Engine.Run(0.1f);
	}

	[Fact]
	public void TheChatSendsTypedLinesShowsBobsAndLogoutStopsTheGame() {
		InGame("Bob");
		Click(600, 480); // the chat window's text field
		GUI.Type("hi Bob");
		Engine.Frame();
		Input.SetKey("return", true);
		Engine.Frame();
		Input.SetKey("return", false);
		Until(() => Bob().Contains("Send Message from " + Me + " to Bob :hi Bob"));
		Bob("Send Message from Bob to " + Me + " :hello");
		Until(() => GUINavegation.chatLog.Contains("Bob     : hello"));
		Engine.Run(0.1f);
		Assert.Contains(Screen(), l => l.StartsWith("Label [550,230,180,220]") && l.Contains((Me + "        ").Substring(0, 8) + ": hi Bob"));

		Click(640, 30); // Logout
		Until(() => !Room().Contains("#" + Me + "*"));
		Assert.Contains("Stop Game from " + Me + " to Bob", Bob());
	}

	[Fact]
	public void AnOpponentMissingFromFourPollsInARowEndsTheOnlineGame() {
		InGame("Ghost");
		float start = Time.time;
		Until(() => GUINavegation.chatLog.Contains("Ghost is not online. Disconnecting..."));
		Assert.InRange(Time.time - start, 5f, 8f);
		Until(() => !GUIQuabetix.loggedin);
		Assert.Equal(0, GUISettingss.selectionMode);
	}

	[Fact]
	public void LogoutLeavesTheList() {
		LogIn();
		Click(700, 490); // Logout
		Until(() => !GUIQuabetix.loggedin);
		Assert.DoesNotContain("#" + Me + "*", Room());
		Assert.Contains("Button [580,380,200,60] \"" + Text(0, "SettingsLogin") + "\"", Screen());
	}
}
