// Stands in for the game's web services, on 127.0.0.1: the lobby chat room (RacingRoom/aroom.php, blab.php,
// logout.php, login.php, MyIP.php), the servers list, the analytics address and the island exchange.
// Each request is answered by its path, whatever host it names, so the game reaches it unchanged through
// http_proxy. Start: `dotnet run --project stubs/Lobby [PORT | --urls URL]`; it prints its address.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class Lobby
{
	public static void Main(string[] args)
	{
		WebApplication app = Start(args);
		Console.WriteLine("lobby on " + app.Urls.First());
		app.WaitForShutdown();
	}

	/// <summary>Starts a lobby with an empty room on the port a bare argument names, on --urls, or on a free port.</summary>
	public static WebApplication Start(params string[] args)
	{
		string port = args.FirstOrDefault(a => int.TryParse(a, out _)) ?? "0";
		WebApplicationBuilder builder = WebApplication.CreateBuilder(args.Where(a => a != port).ToArray());
		builder.Logging.ClearProviders();
		if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://127.0.0.1:" + port);
		WebApplication app = builder.Build();
		Room room = new Room();
		Dictionary<string, string> islands = new Dictionary<string, string>();
		int islandIds = 0;

		// Forms are read asynchronously: a blocking read would hold a pool thread until the body is in.
		app.MapPost("/RacingRoom/aroom.php", async (HttpRequest r) => await r.ReadFormAsync() is var f ? room.Poll(f["ajx_user"], f["ajx_name"], f["ajx_last"], f["ajx_line"]) : null);
		app.MapGet("/RacingRoom/blab.php", (string blab_name) => room.Register(blab_name));
		app.MapGet("/RacingRoom/logout.php", (string name) => room.Leave((id, _) => int.TryParse(name, out int n) && id == n));
		app.MapGet("/RacingRoom/login.php", (string blab_name) => room.Leave((_, n) => Room.Name(n) == Room.Name(blab_name)));
		app.MapGet("/RacingRoom/MyIP.php", (HttpContext c) => c.Connection.RemoteIpAddress.ToString());
		// Master server, NAT facilitator, proxy and connection tester: addresses on this machine.
		app.MapGet("/{game}/servers.txt", () => "127.0.0.1\n23466\n127.0.0.1\n50005\n127.0.0.1\n10746\n127.0.0.1\n10737");
		app.MapPost("/{game}/analytics/event.php", () => "OK");
		// The island the host uploads, kept until the other player has downloaded it.
		app.MapGet("/{game}/getid.php", () => { lock (islands) return (++islandIds).ToString(); });
		app.MapPost("/{game}/addisland.php", async (HttpRequest r) => { IFormCollection f = await r.ReadFormAsync(); lock (islands) islands[f["gameID"]] = f["data"]; return "OK"; });
		app.MapGet("/{game}/getisland.php", (string gameID) => { lock (islands) return islands.TryGetValue(gameID, out string d) ? Results.Text(d) : Results.NotFound(); });
		app.MapGet("/{game}/deleteisland.php", (string gameID) => { lock (islands) islands.Remove(gameID); return "OK"; });
		app.Start();
		return app;
	}
}

/// <summary>
/// The chat room: who is in it (by id, with the name they post as, "status#name") and the lines posted.
/// A member who has not polled for a while has left; one who logged out does not come back under that id.
/// </summary>
class Room
{
	static readonly TimeSpan Silence = TimeSpan.FromSeconds(15);
	readonly SortedDictionary<int, (string name, DateTime seen)> members = new SortedDictionary<int, (string, DateTime)>();
	readonly List<(int id, string name, string text)> lines = new List<(int, string, string)>();
	readonly HashSet<int> gone = new HashSet<int>();
	int lastLine, lastUser = 1; // id 1 is the game's own check of the room before it registers a name

	/// <summary>The part after the status, "Trial123" of "available#Trial123".</summary>
	internal static string Name(string name) => name.Substring(name.IndexOf('#') + 1);

	// '^' parts the reply, '|' ends an entry and '*' its fields: none may appear inside one.
	static string Clean(string s) => new string(s.Where(c => c != '^' && c != '|' && c != '*').ToArray());

	/// <summary>
	/// The member polls (and joins), posting a line if it has one. The reply: the last line's id ^ the lines
	/// after ajx_last as "id*name*text|…" ^ the room as "name*id|…".
	/// </summary>
	internal string Poll(string user, string name, string last, string line)
	{
		name = Clean(name ?? "");
		lock (this)
		{
			Expire();
			if (int.TryParse(user, out int id) && !gone.Contains(id)) members[id] = (name, DateTime.UtcNow);
			if (!string.IsNullOrEmpty(line))
			{
				lines.Add((++lastLine, name, Clean(line)));
				if (lines.Count > 100) lines.RemoveAt(0);
			}
			int after = int.TryParse(last, out int l) ? l : 0;
			return lastLine + "^" + string.Join("|", lines.Where(x => x.id > after).Select(x => x.id + "*" + x.name + "*" + x.text))
				+ "^" + string.Join("|", members.Select(m => m.Value.name + "*" + m.Key));
		}
	}

	/// <summary>
	/// Registers the name ("status#name") and answers the chat's start script, its eighth line giving the new id; a
	/// name already in the room is refused with one line.
	/// </summary>
	internal string Register(string name)
	{
		name = Clean(name ?? "");
		lock (this)
		{
			Expire();
			if (Name(name) == "" || members.Values.Any(m => Name(m.name) == Name(name))) return "taken";
			members[++lastUser] = (name, DateTime.UtcNow);
			return "<script type=\"text/javascript\">\najx_name='" + name + "';\najx_zone=0;\najx_last=" + lastLine
				+ ";\najx_lbiu='000';\najx_lclr=0;\najx_room='RacingRoom';\najx_user=parseInt('" + lastUser + "');\n</script>\n";
		}
	}

	/// <summary>Those the test picks (by id and name) leave, for good under their ids.</summary>
	internal string Leave(Func<int, string, bool> who)
	{
		lock (this)
			foreach (var m in members.Where(m => who(m.Key, m.Value.name)).ToList())
			{
				members.Remove(m.Key);
				gone.Add(m.Key);
			}
		return "OK";
	}

	void Expire()
	{
		foreach (var m in members.Where(m => DateTime.UtcNow - m.Value.seen > Silence).ToList()) members.Remove(m.Key);
	}
}
