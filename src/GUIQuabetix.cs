/*
 * Runs the online lobby for a two-player game, talking to a web chat-room backend over HTTP and to
 * Unity's legacy networking. On start it loads master server, NAT facilitator, proxy and
 * connection tester addresses. TestAndLogin then runs MyNetworkTest (and PublicIPTest when needed)
 * to decide between NAT, proxy or direct connection, and then runs Login. After login, Beacon
 * polls Beam every two seconds to refresh the user list and read messages addressed to this user.
 * Invitations, replies and "Server ready" notices travel as plain text lines through SendMsg; an
 * accepted invitation leads to Gotoplay, which hosts or joins the session. Static fields such as
 * errorstring, msgstring, invited, invitedby and opponent are the state shared with the GUI and
 * between coroutines.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;


[Serializable]
public class GUIQuabetix : MonoBehaviour
{
	

	/// <summary>
	/// Set true only when blab.php answers with more than eight lines; Beacon keeps polling only
	/// while this holds.
	/// </summary>
	public static bool loggedin;
	public static string username="Username";
	public static string password="";

	public static Vector2 scrollViewVector=Vector2.zero;
	/// <summary>
	/// friendslist and statuslist are parallel arrays that Beam rebuilds: the name after '#' and
	/// the status before '#' of each online entry.
	/// </summary>
	public static string[] friendslist;
	public static string[] statuslist;
	/// <summary>
	/// Index into friendslist and statuslist used by Invite.
	/// </summary>
	public static int selectfriend;
	public static int prevSelectfriend;

	public GUIStyle listStyle;
	public GUIStyle listStyleCopy;

	/// <summary>
	/// Cleared by FadeMessage three seconds after most error paths set it.
	/// </summary>
	public static string errorstring="";
	public static string msgstring="";
	public static string userid="";
	/// <summary>
	/// First '^'-separated field of each aroom.php reply, sent back as ajx_last on the next poll
	/// and on every SendMsg.
	/// </summary>
	public static string lastID="0";
	private bool connected=false;
	public static string servername="http://lobby.example/RacingRoom/";
	/// <summary>
	/// Three-character prefix of every invitation; incoming invitations are compared on their first
	/// three characters.
	/// </summary>
	public static string protocol="004";
	/// <summary>
	/// invitedby names the user who invited us; invited names the user we invited. A new invitation
	/// is only taken when both are empty.
	/// </summary>
	public static string invitedby="";
	public static string invited="";
	/// <summary>
	/// Prefix such as "available#" or "playing#" joined to username in ajx_name; peers split on '#'
	/// to read it back.
	/// </summary>
	public static string status="";
	public static string tempgame="";
	public static string tempcountcourse="";
	public static string opponent="";
	public static string gameID="";
	public float leaveTime=0;
	/// <summary>
	/// Counts Beam polls in which the invited user or the opponent is missing from the list; reset
	/// to 0 as soon as the invited user is seen.
	/// </summary>
	private int disconncounter=0;
	public static int prevmode=0;
	/// <summary>
	/// The three sender fields are parsed from an incoming invitation and chosen between in
	/// Gotoplay's join branch.
	/// </summary>
	private string senderpubip="";
	private string senderlocip="";
	private bool sendernat=false;
	private string myPubIP="";
	private string myLocIP="";
	/// <summary>
	/// Same port for hosting with InitializeServer and for direct Connect calls.
	/// </summary>
	private int serverPort=25002;
	private string connectionError="";
	/// <summary>
	/// Set by MyNetworkTest or PublicIPTest when done; TestAndLogin waits on it with no timeout.
	/// </summary>
	public static bool doneTesting=false;
	public static bool allTests=false;
	public static bool hidesome=false;
	/// <summary>
	/// Set by Beam when the inviter announces "Server ready"; the joining side of Gotoplay waits on
	/// it.
	/// </summary>
	private bool serverready=false;
	public static bool connectedtoserver=false;
	/// <summary>
	/// Set by OnServerInitialized; the hosting side of Gotoplay waits on it.
	/// </summary>
	private bool serverinitialized=false;
	public GUIStyle titleStyleRed;
	public GUIStyle titleStyleBlue;
	public static bool restartGame=false;

	public GUISkin quabetixSkin;
	public GUISkin skinrest;

	public static bool server=true;

	private bool useNAT;
	private bool usePRX;
	/// <summary>
	/// First word of the inviter's "Server ready" line: either a GUID or, with proxy, "ip:port".
	/// </summary>
	private string serverGUID="";
	private string servermsg="";


	/// <summary>
	/// Set in Awake, so it refers to the last instance that woke.
	/// </summary>
	public static GUIQuabetix instance;

	public void Awake(){
		instance = this;
	}

	public void Start ()
	{
		serverPort = 25002;
		useNAT=true;
		usePRX=false;

		// The address fetch runs alongside the resets below; nothing here waits for it.
		StartCoroutine (UpdateServers ());


			
		connectedtoserver=false;
		serverready=false;
		serverinitialized=false;
		leaveTime=0;
		GUISettingss.disabled=false;
		restartGame=false;
		invited="";
		invitedby="";
		serverGUID="";
		friendslist=new string[0];
		statuslist=new string[0];
		hidesome=false;
	}

	/// <summary>
	/// Expects at least eight newline-separated lines in order: master IP, master port, facilitator
	/// IP, facilitator port, proxy IP, proxy port, tester IP, tester port. A failed request falls
	/// back to fixed values, but a short list or a port that int.Parse rejects throws instead.
	/// </summary>
	public IEnumerator UpdateServers(){
		WWW getserver=new WWW("http://lobby.example/IslandRacer/servers.txt");
		yield return getserver;
		if (string.IsNullOrEmpty(getserver.error))
		{
			string[] lines=getserver.text.Split("\n"[0]);
			MasterServer.ipAddress=lines[0];
			MasterServer.port=int.Parse(lines[1]);
			Network.natFacilitatorIP=lines[2];
			Network.natFacilitatorPort=int.Parse(lines[3]);
			Network.proxyIP=lines[4];
			Network.proxyPort=int.Parse(lines[5]);
			Network.connectionTesterIP=lines[6];
			Network.connectionTesterPort=int.Parse(lines[7]);
		}else{
			Debug.Log("Direcciones fijas");
			MasterServer.ipAddress = "203.0.113.26";
			MasterServer.port = 7778;
			Network.natFacilitatorIP = "203.0.113.26";
			Network.natFacilitatorPort = 7779;
			Network.proxyIP = "203.0.113.26";
			Network.proxyPort = 7780;
			Network.connectionTesterIP = "203.0.113.26";
			Network.connectionTesterPort = 7781;
		}
	}

	public void Update ()
	{
		// Leaving for the About or Instructions scene logs the user out of the room and drops any
		// network session.
		if (SceneManager.GetActiveScene().name=="About" || SceneManager.GetActiveScene().name=="Instructions")
		{
			if (loggedin)
			{
				StartCoroutine(Logout());
				Network.Disconnect();
			}
		}

		// One-shot flag: cleared before the buffered LoadLevel RPC, so the level is requested once
		// per set.
		if (restartGame)
		{
			restartGame=false;
			GetComponent<NetworkView>().RPC("LoadLevel", RPCMode.AllBuffered, GUISettingss.Game[GUISettingss.selectionGame], 1);
		}
	}

	/// <summary>
	/// Locks the settings GUI, fetches the public IP, runs the connection test and starts Login
	/// only when no connectionError was reported; on failure the message stays three seconds and
	/// the GUI is unlocked.
	/// </summary>
	public IEnumerator TestAndLogin ()
	{
		GUISettingss.disabled=true;
		errorstring=LanguageManager.GetText("GUIQuabetixCheckingNetwork");
		doneTesting=false;
		allTests=false;

		WWW myPubIPWWW=new WWW("http://lobby.example/RacingRoom/MyIP.php");
		yield return myPubIPWWW;
		if(!string.IsNullOrEmpty(myPubIPWWW.error))
		{
			doneTesting=false;
			errorstring="Error: "+myPubIPWWW.error+" Please check your network and try again.";
			yield return new WaitForSeconds(3);
			errorstring="";
			GUISettingss.disabled=false;
			yield break;
		}
		// Spaces are stripped so this can be compared exactly with the inviter's public IP in
		// Gotoplay, where equality selects a LAN connection.
		myPubIP=myPubIPWWW.text;
		myPubIP=myPubIP.Replace(" ","");
		myLocIP=Network.player.ipAddress;
		connectionError="";

		StartCoroutine(MyNetworkTest());

		
		while(!doneTesting)
		{
			yield return null;
		}
		if (connectionError!="")
		{
			doneTesting=false;
			errorstring="Error: "+connectionError;
			yield return new WaitForSeconds(3);
			errorstring="";
			GUISettingss.disabled=false;
			allTests=false;
			yield break;
		}
		// Waiting three seconds keeps any warning from the test on screen before Login overwrites
		// errorstring.
		yield return new WaitForSeconds(3);
		GUISettingss.disabled=false;
		StartCoroutine(Login());
		// Set as soon as Login has started, not when it finishes.
		allTests=true;
	}

	/// <summary>
	/// Called when a Gotoplay wait times out: returns the lobby state to available and shows a
	/// timeout message for three seconds; it does not close a started server or connection.
	/// </summary>
	public IEnumerator BackToList()
	{
		connectedtoserver=false;
		serverready=false;
		status="available#";
		opponent="";
		msgstring="";

		hidesome=false;
		invited="";
		invitedby="";
		errorstring="Connection timed out. Please try again.";
		yield return new WaitForSeconds(3);
		errorstring="";
	}

	/// <summary>
	/// Unity callback after InitializeServer; with proxy, the relay address is kept in servermsg so
	/// the "Server ready" message can carry it.
	/// </summary>
	public void OnServerInitialized(NetworkPlayer player)
	{
		serverinitialized=true;
		if (Network.useProxy)
		{
			Debug.Log("Successfully started server with PROXY support. We are connectable through "+player.ipAddress+":"+player.port);
			servermsg=player.ipAddress+":"+player.port;
		}
	}

	/// <summary>
	/// turn 1 hosts; any other value joins. The host allows 20 seconds for its server to start,
	/// then restarts the clock and allows 25 seconds for a client. The joiner never restarts its
	/// clock, so 25 seconds counts from entry: if serverready arrives after 18 seconds, only about
	/// 7 remain to connect.
	/// </summary>
	public IEnumerator Gotoplay (int turn)
	{
		
		float initTime=Time.time;
		GUINavegation.gamestate="RESTARTONLINE";
		
		status="playing#";

		if (turn==1)
		{
			server=true;
			GUISettingss.player1=username;
			GUISettingss.player2=opponent;
			// Proxy is used only when the connection test asked for it and the user's proxyUse
			// setting is on.
			Network.useProxy=(usePRX && GUISettingss.proxyUse);
			
			if (Network.useProxy)
				Network.InitializeServer(4, serverPort, false);
			else
				Network.InitializeServer(4, serverPort, useNAT);

			while (!serverinitialized){
				yield return null;
				if (Time.time-initTime>20){
					StartCoroutine(BackToList());
					yield break;
				}
			}
			// The first word of this line becomes the joiner's serverGUID: the proxy ip:port or
			// this player's GUID.
			if (Network.useProxy)
			{
				Debug.Log(servermsg);
				StartCoroutine(SendMsg(servermsg+" Server ready from "+username+" to "+invited));
			}else
			StartCoroutine(SendMsg(Network.player.guid +" Server ready from "+username+" to "+invited));
			initTime=Time.time;

			while (!connectedtoserver)
			{
				yield return null;
				if (Time.time-initTime>25){
					StartCoroutine(BackToList());
					yield break;
				}
			}
		}else{
			server=false;
			GUISettingss.player2=username;
			GUISettingss.player1=opponent;
			while (!serverready)
			{
				yield return null;
				if (Time.time-initTime>20){
					StartCoroutine(BackToList());
					yield break;
				}
			}
			
			string[] hostip=null;
			// Same public IP means both sit behind one router: connect to the local address first,
			// then the public one.
			if (senderpubip==myPubIP)
			{
				useNAT=false;
				hostip=new string[]{senderlocip,senderpubip};
				Debug.Log("Local network direct conection");
				Network.Connect(hostip,serverPort);
			}else if (sendernat)
			{
				// A ':' after the first character marks a proxy "ip:port"; otherwise the value is
				// a GUID, connected through the NAT facilitator.
				if (serverGUID.IndexOf(":")>0)
				{
					string[] lines=serverGUID.Split(":"[0]);
					string ipadd=lines[0];
					int ipport=int.Parse(lines[1]);
					Debug.Log("Proxy connection");
					Network.Connect (ipadd, ipport);
				}else{
					Network.Connect(serverGUID);
				}
			}else{
				hostip=new string[]{senderpubip};
				Debug.Log("Remote direct conection");
				Network.Connect(hostip,serverPort);
			}
			while (!connectedtoserver)
			{
				yield return null;
				if (Time.time-initTime>25){
					StartCoroutine(BackToList());
					yield break;
				}
			}
			// Only the joining side sends LoadLevel, after its connection succeeded; buffering
			// also delivers it to later connections.
			GetComponent<NetworkView>().RPC("LoadLevel", RPCMode.AllBuffered, GUISettingss.Game[GUISettingss.selectionGame], 1);
		}
	}

	/// <summary>
	/// Resets the session flags and locks the GUI. A registered login is checked first by
	/// GameLogin.php; a trial login picks a random free name. Either path probes the room's user
	/// list so a name already online is refused, then registers through blab.php and starts Beacon.
	/// </summary>
	public IEnumerator Login ()
	{
		servermsg="";
		serverGUID="";
		connectedtoserver=false;
		serverready=false;
		serverinitialized=false;
		status="available#";
		GUISettingss.disabled=true;
		

		if (GUIAbout.unlocked)
		{
			WWWForm formLogin=new WWWForm();
			formLogin.AddField("req_username", username);
			formLogin.AddField("req_password", password);
			
			WWW loginW=new WWW("https://lobby.example/forum/GameLogin.php",formLogin);
			errorstring=LanguageManager.GetText("ConnectingPleaseWait");
			yield return loginW;
			if (!string.IsNullOrEmpty(loginW.error))
			{
				errorstring="Error: "+loginW.error;
				GUISettingss.disabled=false;
				loggedin=false;
				StartCoroutine(FadeMessage());
				yield break;
			}else if (loginW.text.IndexOf("NOT AUTHORIZED")>-1){
				errorstring=LanguageManager.GetText("CorrectUserPass");
				GUISettingss.disabled=false;
				loggedin=false;
				StartCoroutine(FadeMessage());
				yield break;
			}else{
				
				// Probes aroom.php under a placeholder identity to read who is online before
				// joining.
				WWWForm form=new WWWForm();
				form.AddField("ajx_user",1);
				form.AddField("ajx_name","checking#quabeTix");
				form.AddField("ajx_last",0);
				form.AddField("ajx_zone",0);
				form.AddField("rnd",36843315);
				WWW hs_post_html = new WWW(servername+"aroom.php",form);
				yield return hs_post_html;
				connected=false;
				if (!string.IsNullOrEmpty(hs_post_html.error))
				{
					errorstring="Error: "+hs_post_html.error;
					GUISettingss.disabled=false;
					loggedin=false;
					StartCoroutine(FadeMessage());
					yield break;
				}else{
					// The reply is '^'-separated: lastID, own messages, then entries
					// "status#name*...|". Example: list "available#Bob*1|playing#Ann*2" plus "|"
					// yields "available#Bob", then "playing#Ann", leaving "" and ending the loop.
					// An empty list becomes "|", so the loop does not run.
					string usersonline=hs_post_html.text;
					usersonline=usersonline.Substring(usersonline.IndexOf("^")+1);
					usersonline=usersonline.Substring(usersonline.IndexOf("^")+1)+"|";
					List<string> names=new List<string>();
					while(usersonline.Length>1)
					{
						names.Add(usersonline.Substring(0,usersonline.IndexOf("*")));
						usersonline=usersonline.Substring(usersonline.IndexOf("|")+1);
					}
					if (names.Count>0)
					{
						for (int i=0; i<names.Count;i++)
						{
							string entry=names[i];
							// Here connected means "this username is already online", which blocks
							// the registration below.
							if (entry.Substring(entry.IndexOf("#")+1)==username)
							connected=true;
						}
					}
					// Calls logout.php with a fixed name after the probe; its reply is not
					// checked.
					WWW hs_post_out = new WWW(servername+"logout.php?name=00001");
					yield return hs_post_out;
				}
			}
		}
		else
		{
			// connected is primed true to enter the loop; Range(100,1000) gives Trial100 to
			// Trial999, and a new name is drawn while the drawn one is online.
			connected=true;	
			while (connected)
			{
				username="Trial"+UnityEngine.Random.Range(100,1000);
				WWWForm form=new WWWForm();
				form.AddField("ajx_user",1);
				form.AddField("ajx_name","checking#quabeTix");
				form.AddField("ajx_last",0);
				form.AddField("ajx_zone",0);
				form.AddField("rnd",36843315);
				WWW hs_post_html = new WWW(servername+"aroom.php",form);
				yield return hs_post_html;
				connected=false;
				if (!string.IsNullOrEmpty(hs_post_html.error))
				{
					errorstring="Error: "+hs_post_html.error;
					GUISettingss.disabled=false;
					loggedin=false;
					StartCoroutine(FadeMessage());
					yield break;
				}else{
					string usersonline=hs_post_html.text;
					usersonline=usersonline.Substring(usersonline.IndexOf("^")+1);
					usersonline=usersonline.Substring(usersonline.IndexOf("^")+1)+"|";
					List<string> names=new List<string>();
					while(usersonline.Length>1)
					{
						names.Add(usersonline.Substring(0,usersonline.IndexOf("*")));
						usersonline=usersonline.Substring(usersonline.IndexOf("|")+1);
					}
					if (names.Count>0)
					{
						for (int i=0; i<names.Count;i++)
						{
							if (names[i].Substring(names[i].IndexOf("#")+1)==username)
							connected=true;
						}
					}
					WWW hs_post_out = new WWW(servername+"logout.php?name=00001");
					yield return hs_post_out;
				}
			}
		}

		if (!connected)
		{
		WWW hs_post = new WWW(servername+"blab.php?blab_name="+Uri.EscapeDataString(status+username));
		yield return hs_post;
		
			if(!string.IsNullOrEmpty(hs_post.error))
			{
				errorstring="Error: "+hs_post.error;
				GUISettingss.disabled=false;
				loggedin=false;
				StartCoroutine(FadeMessage());
			}else{
				// The user id is read from the eighth line by removing the "ajx_user=parseInt('"
				// and "');" around it; eight or fewer lines are treated as the name being in use.
				string[] text=hs_post.text.Split("\n"[0]);
				if (text.Length>8)
				{
					userid=text[7];
					userid=userid.Replace("ajx_user=parseInt('","");
					userid=userid.Replace("');","");
					loggedin=true;
					errorstring="";
					StartCoroutine(Beacon());
				}else{
					errorstring="User already connected. Please wait and try again.";
					if (Application.platform==RuntimePlatform.OSXDashboardPlayer)
					errorstring="Please download the stand alone version to play online.";
					GUISettingss.disabled=false;
					loggedin=false;
					StartCoroutine(FadeMessage());
				}
				
			}
			allTests=true;
		}else{
			errorstring="User already connected. Please wait and try again.";
			if (Application.platform==RuntimePlatform.OSXDashboardPlayer)
			{
				errorstring="Please download the stand alone version to play online.";
			}
			GUISettingss.disabled=false;
			loggedin=false;
			StartCoroutine(FadeMessage());
		}
	}

	/// <summary>
	/// Each poll is awaited before the two-second pause, so polls never overlap; the loop stops on
	/// logout or when the scene is no longer "Settings".
	/// </summary>
	public IEnumerator Beacon ()
	{
		while(loggedin && SceneManager.GetActiveScene().name=="Settings"){
			yield return StartCoroutine(Beam());
			yield return new WaitForSeconds(2);
		}
	}

	public IEnumerator Beam ()
	{
		WWWForm form=new WWWForm();
		form.AddField("ajx_user",userid);
		form.AddField("ajx_name",status+username);
		form.AddField("ajx_last",lastID);
		form.AddField("ajx_zone",0);
		form.AddField("rnd",36843314);
		WWW hs_post_html = new WWW(servername+"aroom.php",form);
		yield return hs_post_html;
		if(!string.IsNullOrEmpty(hs_post_html.error))
		{
			errorstring="Error: "+hs_post_html.error;
			GUISettingss.disabled=false;
			loggedin=false;
			StartCoroutine(FadeMessage());
		}else{
			string usersonline=hs_post_html.text;
			
			// Field 0 is the new lastID, field 1 (with "|" appended) holds messages addressed to
			// this user, and the remainder is the user list.
			lastID=usersonline.Substring(0,usersonline.IndexOf("^"));
			usersonline=usersonline.Substring(usersonline.IndexOf("^")+1);
			string myinfo=usersonline.Substring(0,usersonline.IndexOf("^"))+"|";
			usersonline=usersonline.Substring(usersonline.IndexOf("^")+1)+"|";
			List<string> names=new List<string>();
			while(usersonline.Length>1)
			{
				// Entries containing "quabetix" in any case are left out of the list, which drops
				// the placeholder identity used by Login.
				if (usersonline.Substring(0,usersonline.IndexOf("*")).ToLower().IndexOf("quabetix")<0)
				{
				names.Add(usersonline.Substring(0,usersonline.IndexOf("*")));
				}
				usersonline=usersonline.Substring(usersonline.IndexOf("|")+1);
			}
			bool alreadyExists=false;
			if (names.Count>0)
			{
				// The arrays are replaced only when at least one entry remains; an empty list
				// keeps the previous ones.
				friendslist=new string[names.Count];
				statuslist=new string[names.Count];
				for (int i=0; i<names.Count;i++)
				{
					string entry=names[i];
					statuslist[i]=entry.Substring(0,entry.IndexOf("#"));
					friendslist[i]=entry.Substring(entry.IndexOf("#")+1);
					if (friendslist[i]==username)
					statuslist[i]="me";
					if (invited!="" && invited==friendslist[i])
					{
						alreadyExists=true;
					}
				}
			}
			// invited and opponent share one counter, so with both set it rises by two per poll.
			// With only invited set and missing, the fourth poll (counter 4, about eight seconds)
			// reports the user as offline.
			if (!alreadyExists)
			{
				if (invited!="")
				{
					disconncounter++;
					if (disconncounter>3)
					{
						errorstring=invited+" is not online.";
						invited="";
						StartCoroutine(FadeMessage());
					}
				}

				if (opponent!="")
				{
					disconncounter++;
					if (disconncounter>3)
					{
						errorstring=opponent+" is not online. Disconnecting...";
						StartCoroutine(Logout());
						opponent="";
						StartCoroutine(FadeMessage());
					}
				}
			}else{
				disconncounter=0;
			}
			// Each record is "requestID*...#sender*text|": the sender lies between '#' and the
			// next '*', the text runs up to '|'. summary splits the text on spaces, so for an
			// invitation summary[1] is the game index and summary[2] the course count.
			while(myinfo.Length>1)
			{
				string requestID=myinfo.Substring(0,myinfo.IndexOf("*"));
				myinfo=myinfo.Substring(myinfo.IndexOf("*")+1);
				string senderName=myinfo.Substring(myinfo.IndexOf("#")+1,myinfo.IndexOf("*")-myinfo.IndexOf("#")-1);
				myinfo=myinfo.Substring(myinfo.IndexOf("*")+1);
				string lastdata=myinfo.Substring(0,myinfo.IndexOf("|"));
				myinfo=myinfo.Substring(myinfo.IndexOf("|")+1);
				string[] summary=lastdata.Split(" "[0]);
				if (senderName==opponent)
				{

					// A stop notice from the current opponent ends the session and logs out.
					if (lastdata.IndexOf("Stop Game from "+opponent+" to "+username)>-1)
					{
						errorstring="Game terminated by "+opponent;
						StartCoroutine(Logout());
						opponent="";
						StartCoroutine(FadeMessage());
					}
				}
				if (invited==senderName && lastdata.IndexOf(protocol+" Invitation denied from "+invited+" to "+username)>-1)
				{
					errorstring=invited+" did not accept your invitation.";
					invited="";
					StartCoroutine(FadeMessage());
				}
				
				if (invitedby==senderName)
				{
					if (lastdata.IndexOf(protocol+" Invitation cancelled from "+invitedby+" to "+username)>-1)
					{
						errorstring="Invitation cancelled from "+invitedby;
						invitedby="";
						StartCoroutine(FadeMessage());
					}
				}
				
				// Acceptance of our invitation makes the sender the opponent and starts hosting.
				if (invited==senderName && lastdata.IndexOf(protocol+" Invitation accepted from "+invited+" to "+username)>-1)
				{
					opponent=invited;
					msgstring=LanguageManager.GetText("ConnectingPleaseWait");
					hidesome=true;
					StartCoroutine(Gotoplay(1));
				}

				// The user we invited has also invited us to the same game, so both are told to
				// retry.
				if(invited==senderName && lastdata.Substring(0,3)==protocol && summary[1]==GUISettingss.selectionGame.ToString() && lastdata.IndexOf("invitation to "+username)>-1)
				{
					errorstring="Simultaneous invitations. Please try again.";
					invitedby="";
					StartCoroutine(FadeMessage());
				}

				if (invited==""&& invitedby=="")
				{
					if(lastdata.Substring(0,3)==protocol && lastdata.IndexOf("invitation to "+username)>-1)
					{
						
						invitedby=senderName;
						
						// For "004 2 3 invitation to Ann withpublicip P andlocalip L natstatus N":
						// initp skips the 14 characters of " withpublicip ", finp finds "
						// andlocalip " (12 characters), and finl drops the last 12 characters, "
						// natstatus N", leaving P and L. The last character N sets sendernat.
						int initp=lastdata.IndexOf(" withpublicip ",8)+14;
						int finp=lastdata.IndexOf(" andlocalip ",8);
						int finl=lastdata.Length-12;
						senderpubip=lastdata.Substring(initp,finp-initp);
						senderlocip=lastdata.Substring(finp+12,finl-(finp+12));
						string natStatus=lastdata.Substring(lastdata.Length-1,1);
						if (natStatus=="N")
						sendernat=true;
						else
						sendernat=false;
						
						tempgame=GUISettingss.Game[int.Parse(summary[1])];
						tempcountcourse=summary[2];
						msgstring=LanguageManager.GetText("YouHaveBeenInvited")+" "+tempgame+ " "+LanguageManager.GetText("by")+" "+senderName+".\n\n"+LanguageManager.GetText("DoYouWantAccept");
					}
				}
				// An invitation from the user we invited, but for another game, is auto-denied and
				// our pending invitation dropped.
				if(invited==senderName && lastdata.Substring(0,3)==protocol && summary[1]!=GUISettingss.selectionGame.ToString() && lastdata.IndexOf("invitation to "+username)>-1)
				{
					errorstring=invited+" "+LanguageManager.GetText("InvitationDifferentGame");
					StartCoroutine(SendMsg(protocol+" Invitation denied from "+username+" to "+senderName));
					invited="";
					StartCoroutine(FadeMessage());
				}
				// While busy with someone else, any new invitation addressed to us is auto-denied.
				if (invited!=senderName && invited!="" || invitedby!=senderName && invitedby!="")
				{
					if(lastdata.Substring(0,3)==protocol && lastdata.IndexOf("invitation to "+username)>-1)
					StartCoroutine(SendMsg(protocol+" Invitation denied from "+username+" to "+senderName));
				}
				if(lastdata.Substring(0,3)!=protocol && lastdata.IndexOf("invitation to "+username)>-1)
				{
					// The reply carries the sender's own three-character prefix, followed by
					// "Different protocols from", which the sender's Beam looks for.
					StartCoroutine(SendMsg(lastdata.Substring(0,3)+" Different protocols from "+username+" to "+senderName));
					if (invited=="" && invitedby=="")
					{
						errorstring=senderName+" "+LanguageManager.GetText("DifferentGameVersion");
						StartCoroutine(FadeMessage());
					}
				}
				if (invited==senderName && lastdata.IndexOf("Different protocols from "+invited+" to "+username)>-1)
				{
					errorstring=LanguageManager.GetText("VersionIncompatible");
					invited="";
					StartCoroutine(FadeMessage());
				}


				if (senderName==opponent && lastdata.IndexOf("Send Message from "+opponent+" to "+username)>-1)
				{
					// The opponent's name is padded with spaces and cut to eight characters; the
					// text after the first ':' is appended to the chat log.
					GUINavegation.chatLog+="\n"+(opponent+"        ").Substring(0,8)+": "+lastdata.Substring(lastdata.IndexOf(":")+1);
					GUINavegation.showchat=true;
				}
				if (senderName=="quabeTix controller" && lastdata.IndexOf("Unallowed game version "+username)>-1)
				{
					errorstring=LanguageManager.GetText("Disconnected401");
					invited="";
					invitedby="";
					StartCoroutine(FadeMessage());
					StartCoroutine(Logout());
					opponent="";
				}

				// The inviter is ready to be joined: summary[0] is its GUID or proxy "ip:port",
				// read by Gotoplay's join branch.
				if (invitedby==senderName && lastdata.IndexOf("Server ready from "+invitedby+" to "+username)>-1)
				{
					serverGUID=summary[0];
					serverready=true;
				}

			}
		}
	}

	/// <summary>
	/// Refuses to invite oneself or a user whose status is "playing"; otherwise sends an invitation
	/// carrying protocol, game index, course count, both IPs and "N" (NAT) or "D". invited is set
	/// without waiting for the send to finish.
	/// </summary>
	public void Invite ()
	{

		errorstring="";
		if (friendslist[selectfriend]==username || statuslist[selectfriend]=="playing")
		{
			if (friendslist[selectfriend]==username)
			{
				errorstring=LanguageManager.GetText("InviteAnother");
			}
			if (statuslist[selectfriend]=="playing")
			{
				errorstring=LanguageManager.GetText("InviteAnother");
			}

			StartCoroutine(FadeMessage());
		}else{
			string nattype="D";
			if (useNAT)
			nattype="N";
			StartCoroutine(SendMsg(protocol+" "+GUISettingss.selectionGame+" "+GUISettingss.countercourse+" invitation to "+friendslist[selectfriend]+" withpublicip "+myPubIP+" andlocalip "+myLocIP+" natstatus "+nattype));
			invited=friendslist[selectfriend];
			msgstring=LanguageManager.GetText("WaitingForResponse")+" "+invited+".";
		}
	}


	/// <summary>
	/// Posts one text line to the room through aroom.php with the same identity fields as Beam; a
	/// failed send only shows an error.
	/// </summary>
	public IEnumerator SendMsg (string msg)
	{
		WWWForm form=new WWWForm();
		form.AddField("ajx_user",userid);
		form.AddField("ajx_name",status+username);
		form.AddField("ajx_last",lastID);
		form.AddField("ajx_zone",0);
		form.AddField("rnd",36843314);
		form.AddField("ajx_line",msg);
		form.AddField("ajx_lbiu","000");
		form.AddField("ajx_lclr",0);
		WWW hs_send=new WWW(servername+"aroom.php",form);
		yield return hs_send;
		if (!string.IsNullOrEmpty(hs_send.error))
		{
			errorstring="Error: "+hs_send.error;
			StartCoroutine(FadeMessage());
		}
	}

	/// <summary>
	/// Clears login and invitation state after the request returns, whether it failed or not.
	/// </summary>
	public IEnumerator Logout ()
	{
		WWW hs_out = new WWW(servername+"logout.php?name="+userid);
		yield return hs_out;
		if (!string.IsNullOrEmpty(hs_out.error))
		print("Error: "+hs_out.error);
		GUISettingss.disabled=false;
		loggedin=false;
		hidesome=false;
		invited="";
		invitedby="";
		opponent="";
		
	}

	/// <summary>
	/// Clears errorstring after three seconds, including any newer message set in the meantime.
	/// </summary>
	public IEnumerator FadeMessage ()
	{
		yield return new WaitForSeconds(3);
		errorstring="";
	}

	/// <summary>
	/// Guesses useNAT from HavePublicAddress, then forces a fresh connection test and polls it each
	/// frame until determined. Limited punchthrough results turn on proxy; an Error result sets
	/// connectionError. A blocked public IP hands off to PublicIPTest, which sets doneTesting
	/// itself.
	/// </summary>
	public IEnumerator MyNetworkTest ()
	{
		usePRX=false;
		if (Network.HavePublicAddress())
		{
			useNAT=false;
		}else{
			useNAT=true;
		}
		ConnectionTesterStatus natCapable=Network.TestConnection(true);
		while(natCapable == ConnectionTesterStatus.Undetermined)
		{
			natCapable=Network.TestConnection();
			yield return null;
		}
		switch (natCapable)
		{
			case ConnectionTesterStatus.Error:// Problem determining NAT capabilities
				connectionError="Problem determining NAT capabilities. Please try again.";
				break;			
			case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
				errorstring=LanguageManager.GetText("InvitationsNotWork");
				usePRX=true;
				GUISettingss.activateProxyUse=true;
				useNAT=true;
				break;
			case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
				errorstring=LanguageManager.GetText("EnablePort");
				usePRX=true;
				GUISettingss.activateProxyUse=true;
				useNAT=true;
				break;
			case ConnectionTesterStatus.NATpunchthroughFullCone:// supports NAT punchthrough
				useNAT=true;
				break;
			case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:// supports NAT punchthrough
				useNAT=true;
				break;
			case ConnectionTesterStatus.PublicIPIsConnectable:
				useNAT=false;
				break;
			case ConnectionTesterStatus.PublicIPPortBlocked:
				useNAT=false;
				StartCoroutine(PublicIPTest());
				yield break;
			case ConnectionTesterStatus.PublicIPNoServerStarted:
				useNAT=false;
				break;
		}
		doneTesting=true;
	}

	/// <summary>
	/// Retests with NAT punchthrough; unlike MyNetworkTest, a blocked port or unstarted local
	/// server becomes a connectionError that stops TestAndLogin.
	/// </summary>
	public IEnumerator PublicIPTest ()
	{
		Debug.Log("Testing if firewall can be circumnvented.");
		ConnectionTesterStatus natCapableB=Network.TestConnectionNAT();
		while(natCapableB == ConnectionTesterStatus.Undetermined)
		{
			natCapableB=Network.TestConnectionNAT();
			yield return null;
		}
		switch (natCapableB)
		{
				
		case ConnectionTesterStatus.Error:// Problem determining NAT capabilities
			connectionError="Problem determining NAT capabilities. Please try again.";
			break;
		case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
			errorstring=LanguageManager.GetText("EnablePort");
			useNAT=true;
			usePRX=true;
			GUISettingss.activateProxyUse=true;
			break;
		case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
			errorstring=LanguageManager.GetText("EnablePort");
			useNAT=true;
			usePRX=true;
			GUISettingss.activateProxyUse=true;
			break;
		case ConnectionTesterStatus.NATpunchthroughFullCone:// supports NAT punchthrough
			useNAT=true;
			break;
		case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:// supports NAT punchthrough
			useNAT=true;
			break;
		case ConnectionTesterStatus.PublicIPIsConnectable:
			useNAT=false;
			break;
		case ConnectionTesterStatus.PublicIPPortBlocked:
			connectionError=LanguageManager.GetText("NonConnectableIP");
			useNAT=false;
			break;
		case ConnectionTesterStatus.PublicIPNoServerStarted:
			connectionError=LanguageManager.GetText("LocalServerNotInitialized");
			useNAT=false;
			break;
		}
		Debug.Log("Conneciton test result: "+natCapableB);
		doneTesting=true;
	}

	
	
	/// <summary>
	/// Both connection failure callbacks only write to the log; the Gotoplay timeouts handle
	/// recovery.
	/// </summary>
	public void OnFailedToConnectToMasterServer(NetworkConnectionError info)
	{
		Debug.Log(info);		
	}
	
	public void OnFailedToConnect(NetworkConnectionError info)
	{
		Debug.Log(info);	
	}
}
