using System.Collections;
using UnityEngine;

/// <summary>
/// Run and session counts, and the events posted with them to the game site's analytics service.
/// </summary>
public class Analytiks
{
	[System.NonSerialized]
	public static int runs;
	[System.NonSerialized]
	public static int session;
	[System.NonSerialized]
	public static int totalsessions;

	/// <summary>
	/// Posts the event and the counts; the answer, or a failure, changes nothing.
	/// </summary>
	public static IEnumerator LogEvent(string name)
	{
		WWWForm form = new WWWForm();
		form.AddField("Event", name);
		form.AddField("Runs", runs);
		form.AddField("Session", session);
		form.AddField("TotalSessions", totalsessions);
		form.AddField("Version", PlayIntroSound.gameversion);
		WWW www = new WWW("http://www.game-site.example/" + PlayIntroSound.gameNameURL + "/analytics/event.php", form);
		yield return www;
	}
}
