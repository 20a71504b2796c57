/*
 * Keeps an online game session going by polling a room script on the server every two seconds
 * while the user is logged in. Each reply is checked for the opponent's presence, stop requests
 * and chat lines. Start begins polling only for an online game state, mode 2 and a logged-in user.
 * Beacon runs Beam one call at a time, and Beam advances the shared lastID, writes to the shared
 * chat log and may start Logout. Logout clears loggedin, which ends Beacon's loop. SendMsg posts a
 * chat line to the same script with the same identity fields.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;


[Serializable]
public class GUIQuabetixGame : MonoBehaviour
{
    /// <summary>
    /// Counts successive polls that did not find the opponent's name; any poll that finds it sets
    /// the count back to 0.
    /// </summary>
    int disconncounter;

    public virtual void Start()
    {//-------GAME CONNECTED STATE
        if ((GUINavegation.gamestate == "RESTARTONLINE" || GUINavegation.gamestate == "STARTEDONLINE") && GUISettingss.selectionMode == 2 && GUIQuabetix.loggedin)
        {
            StartCoroutine(Beacon());
        }
    }

    public virtual IEnumerator Beacon()
    {
        // Checked only between polls, so polling stops at the first check after Logout, started
        // from Beam, has cleared loggedin.
        while (GUIQuabetix.loggedin)
        {
            // Each poll ends before the next starts, so lastID only moves on.
            yield return StartCoroutine(Beam());
            yield return new WaitForSeconds(2);
        }
    }

    public virtual IEnumerator Beam()
    {
        WWWForm form = new WWWForm();
        form.AddField("ajx_user", GUIQuabetix.userid);
        // The name field carries the status directly in front of the user name.
        form.AddField("ajx_name", GUIQuabetix.status + GUIQuabetix.username);
        // Tells the server which lines were already received; each reply returns the new value.
        form.AddField("ajx_last", GUIQuabetix.lastID);
        form.AddField("ajx_zone", 0);
        form.AddField("rnd", "36843314");
        WWW hs_get = new WWW(GUIQuabetix.servername + "aroom.php", form);
        yield return hs_get;
        if (!string.IsNullOrEmpty(hs_get.error))
        {
            GUINavegation.chatLog = GUINavegation.chatLog + "\n" + "Game Room Error: " + hs_get.error;
            GUINavegation.showchat = true;
            yield return new WaitForSeconds(2);
            StartCoroutine(Logout());
            GUINavegation.showchat = false;
            GUISettingss.selectionMode = 0;
        }
        else
        {
            string datastring = hs_get.text;
            // The reply is lastID, '^', this user's message lines, '^', then the room entries. For
            // example "57^12*s#bob*hi^A#bob*x|" gives lastID "57", myinfo "12*s#bob*hi|" and
            // datastring "A#bob*x||".
            GUIQuabetix.lastID = datastring.Substring(0, datastring.IndexOf("^"));
            datastring = datastring.Substring(datastring.IndexOf("^") + 1);
            string myinfo = (datastring.Substring(0, datastring.IndexOf("^")) + "|");
            datastring = (datastring.Substring(datastring.IndexOf("^") + 1) + "|");
            List<string> entries = new List<string>();
            // Each room entry is "name#id*...|" and must contain '*'. Entries whose part before
            // '*' contains "quabetix" in any case are skipped. The loop stops when only the
            // appended '|' is left.
            while (datastring.Length > 1)
            {
                if (datastring.Substring(0, datastring.IndexOf("*")).ToLower().IndexOf("quabetix") < 0)
                {
                    entries.Add(datastring.Substring(0, datastring.IndexOf("*")));
                }
                datastring = datastring.Substring(datastring.IndexOf("|") + 1);
            }
            bool opponentfound = false;

            if (entries.Count > 0)
            {
                var names = new string[entries.Count];
                var statuses = new string[entries.Count];
                for (int i = 0; i < entries.Count; i++)
                {
                    // The opponent is matched on the name after '#', not on the status before it.
                    statuses[i] = entries[i].Substring(0, entries[i].IndexOf("#"));
                    // With entry "A#bob", the status is "A" and the name is "bob".
                    names[i] = entries[i].Substring(entries[i].IndexOf("#") + 1);
                    if (GUIQuabetix.opponent == names[i]) opponentfound = true;
                }
            }

            if (!opponentfound) //if opponent not connected
            {
                disconncounter++;
                // Equality makes the message and logout fire once, when the count reaches 4; later
                // misses push it past 4 without repeating them.
                if (disconncounter == 4) // three succssive checks AROOM shows no opponent
                {
                    GUINavegation.chatLog = GUINavegation.chatLog + "\n" + GUIQuabetix.opponent + " is not online. Disconnecting...";
                    GUINavegation.showchat = true;
                    yield return new WaitForSeconds(2);
                    StartCoroutine(Logout());
                    GUINavegation.showchat = false;
                    GUISettingss.selectionMode = 0;
                }
            }
            else
            {
                disconncounter = 0;
            }

            //Look for message trails BOTH from me and from opponent in myinfo : chatLine , to findout what Login host is saying to me
            while (myinfo.Length > 1)
            {
                // Each line is "id*prefix#sender*text|". For "12*s#bob*hi|", lineid is "12",
                // sender is "bob" and chatLine is "hi", which leaves "|" and ends the loop.
                var lineid = myinfo.Substring(0, myinfo.IndexOf("*"));
                myinfo = myinfo.Substring(myinfo.IndexOf("*") + 1);

                // Takes the text between the first '#' and the next '*' of what remains after the
                // id.
                var sender = myinfo.Substring(myinfo.IndexOf("#") + 1, myinfo.IndexOf("*") - myinfo.IndexOf("#") - 1);
                myinfo = myinfo.Substring(myinfo.IndexOf("*") + 1);
                var chatLine = myinfo.Substring(0, myinfo.IndexOf("|"));
                myinfo = myinfo.Substring(myinfo.IndexOf("|") + 1);

                //Break it down to words
                string[] words = chatLine.Split(' ');

                //Check for messages from opponent first
                if (sender == GUIQuabetix.opponent && chatLine.IndexOf("Stop Game from " + GUIQuabetix.opponent + " to " + GUIQuabetix.username) > -1)
                {
                    GUINavegation.chatLog = GUINavegation.chatLog + "\nGame terminated by " + GUIQuabetix.opponent + "\nDisconnecting...";
                    GUINavegation.showchat = true;
                    yield return new WaitForSeconds(2);
                    StartCoroutine(Logout());
                    GUINavegation.showchat = false;
                    GUISettingss.selectionMode = 0;
                }

                //report new messages from opponent
                if (sender == GUIQuabetix.opponent && chatLine.IndexOf("Send Message from " + GUIQuabetix.opponent + " to " + GUIQuabetix.username) > -1)
                {
                    // Pads the opponent name with spaces and cuts it to 8 characters to form a
                    // fixed-width label, then appends the text after the line's first ':'.
                    GUINavegation.chatLog = GUINavegation.chatLog + "\n" + (GUIQuabetix.opponent + "        ").Substring(0, 8) + ": " + chatLine.Substring(chatLine.IndexOf(":") + 1);
                    GUINavegation.showchat = true;
                }
            }

        }
    }

    /// <summary>
    /// Adds the chat text and two fixed fields to the same form Beam sends. The reply text is not
    /// read, so the new line comes back through a later Beam.
    /// </summary>
    public virtual IEnumerator SendMsg(string msg)//ajax function called when we send a message
    {
        WWWForm form = new WWWForm();
        form.AddField("ajx_user", GUIQuabetix.userid);
        form.AddField("ajx_name", GUIQuabetix.status + GUIQuabetix.username);//insert user status in the message line
        form.AddField("ajx_last", GUIQuabetix.lastID);
        form.AddField("ajx_zone", 0);
        form.AddField("rnd", "36843314");
        form.AddField("ajx_line", msg);
        form.AddField("ajx_lbiu", "000");
        form.AddField("ajx_lclr", 0);

        WWW hs_send = new WWW(GUIQuabetix.servername + "aroom.php", form);
        yield return hs_send;
        if (!string.IsNullOrEmpty(hs_send.error))
        {
            GUINavegation.chatLog = GUINavegation.chatLog + "\n" + "Message Error: " + hs_send.error;
            GUINavegation.showchat = true;
        }
    }

    public virtual IEnumerator Logout()
    {
        // The user name is escaped because it goes into the query string.
        WWW hs_out = new WWW(GUIQuabetix.servername + "login.php?blab_name=" + Uri.EscapeDataString(GUIQuabetix.username));
        yield return hs_out;
        if (!string.IsNullOrEmpty(hs_out.error)) print("Error: " + hs_out.error);
        // Runs whether or not the request failed, so settings are re-enabled and polling ends even
        // after a network error.
        GUISettingss.disabled = false;
        GUIQuabetix.loggedin = false;
    }

}
