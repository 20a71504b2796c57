/*
 * Tracks a race each frame from the checkpoint counters in CheckPointsControl. In time-trial mode
 * it times the lap, and once the player's count passes the finish index it picks a result picture
 * that OnGUI draws on screen. Start resets the flags and counters and takes the finish index from
 * the finish checkpoint's name. Update also watches the opponent in mode 2 and sets
 * GUINavegation.finished five seconds after the first car finishes. Past a time or checkpoint
 * limit it either starts a coin-charging web request or ends the game in the About scene.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityScript.Lang;
using UnityEngine.SceneManagement;

[Serializable]
public class GUITimer : MonoBehaviour {
	private float startTime;
	private float raceTime;
	public  GameObject startCheckPoint ;
	public GameObject finishCheckPoint ;
	[NonSerialized]
	public static int lastCP;
	public GUIText finishtext;
	public float uppertime=0;
	public float lowertime=0 ;
	private bool pppcheck=false;
	[NonSerialized]
	public static string playAgainMessage="";
	bool showresult=true;
	float finishTime=0;
	bool onefinished=false;
	
	public virtual void Start () {
		
		winRace=false;
		lostRace=false;	
		amateurRacer=false;
		intermediateRacer=false;
		profesionalRacer=false;	
		onefinished=false;
		finishTime=0;
		showresult=true;
		CheckPointsControl.currentnumber = 0;
		CheckPointsControl.opponentnumber = 0;
		finishtext.text="";
		// lastCP is the number after the first two characters of the finish checkpoint's name; a
		// name such as "CP12" gives 12, and being static it is shared by every instance.
		if (finishCheckPoint!=null) lastCP=UnityBuiltins.parseInt(finishCheckPoint.name.Substring(2,finishCheckPoint.name.Length-2));		
		pppcheck=false;
		Car.waypoints=waypoints;	
		// With countercourse the car's waypoint index starts at the last waypoint, otherwise at
		// zero.
		if (GUISettingss.countercourse) Car.WPnumber=waypoints;
		else Car.WPnumber=0;
	}
	
	public int waypoints;
	
	
	
	public Texture2D[] winTextures;
	public Texture2D[] lostTextures;
	public Texture2D[] amateurTextures;
	public Texture2D[] intermediateTextures;
	public Texture2D[] professionalTextures;
	
	private Texture msgTexture;
	private bool winRace = false;
	private bool lostRace = false;	
	private bool amateurRacer = false;
	private bool intermediateRacer = false;
	private bool profesionalRacer = false;
	
	private float width, height;
	private float boxWidth, boxHeight;
	private float boxXCoord, boxYCoord;
	public virtual void OnGUI(){

		float maxwidth = Screen.width;
		float maxheight = Screen.height;
		width = Screen.width;
		height = Screen.height;

		if (Screen.width < GUISettingss.widthLimit || PlayIntroSound.isMobile) {
			// On narrow screens or mobile the GUI is scaled evenly by Screen.width / widthLimit,
			// and the virtual height keeps the aspect ratio; a 640x360 screen with widthLimit 1280
			// gives scale 0.5 and a 1280x720 layout.
			GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.AngleAxis (0, new Vector3 (0, 1, 0)), new Vector3 ((1.0f*Screen.width) / GUISettingss.widthLimit, (1.0f*Screen.width) / GUISettingss.widthLimit, 1));
			maxwidth = GUISettingss.widthLimit;
			maxheight = GUISettingss.widthLimit * Screen.height / Screen.width;
		}

		boxWidth = 726;
		boxHeight = 362;
		boxXCoord = maxwidth/2 - boxWidth/2;
		// The box is centred across, with its top 275 units above the vertical centre.
		boxYCoord = maxheight/2 - 275;

		// Flags are checked in this order, so a later true flag overrides an earlier one; each
		// texture array needs an entry at the current language index.
		if (lostRace)
			msgTexture = lostTextures[GUISettingss.defaultLanguage];
		if (winRace)
			msgTexture = winTextures[GUISettingss.defaultLanguage];
		if (amateurRacer)
			msgTexture = amateurTextures[GUISettingss.defaultLanguage];
		if (intermediateRacer)
			msgTexture = intermediateTextures[GUISettingss.defaultLanguage];
		if (profesionalRacer)
			msgTexture = professionalTextures[GUISettingss.defaultLanguage];

		if(lostRace || winRace || amateurRacer || intermediateRacer || profesionalRacer)
			GUI.Box(new Rect(boxXCoord, boxYCoord, boxWidth, boxHeight), msgTexture, "");
	}
	
	// Update is called once per frame
	public virtual void Update () {
		// For selectionGame below 2, lastCP is read again every frame.
		if (GUISettingss.selectionGame<2 && finishCheckPoint!=null) lastCP=UnityBuiltins.parseInt(finishCheckPoint.name.Substring(2,finishCheckPoint.name.Length-2));
		// Until the first checkpoint is passed, startTime follows the clock, so timing starts from
		// that checkpoint.
		if ( CheckPointsControl.currentnumber == 0 )
			startTime = Time.time;	
		

		// The player has finished once their count passes lastCP; showresult makes the result
		// block run only once.
		if (CheckPointsControl.currentnumber > lastCP) {
				if(showresult){
					GUICounter.accelcontrol=0;
					
					if(GUISettingss.selectionMode==0){
						// Mode 0 grades the lap: with uppertime 60 and lowertime 40, a time of 50
						// is intermediate, 65 amateur and 35 professional.
						if(raceTime>=uppertime) amateurRacer = true;	
						if(raceTime<lowertime) profesionalRacer = true;	
						if(raceTime<uppertime && raceTime>=lowertime)	intermediateRacer = true;	
						
					}
					if(GUISettingss.selectionMode==1){
						// Position is compared with the exact string "1St".
						if(CheckPointsControl.myposition=="1St") winRace=true;
						else lostRace = true; 
						
					}
					if(GUISettingss.selectionMode==2){
						if(CheckPointsControl.myposition=="1St"){
							winRace=true;
							playAgainMessage="";
						}
						else{
							GUINavegation.finished = true;
							playAgainMessage = LanguageManager.GetText("LostRace");
							lostRace = true; 
						}
						// If the opponent has not finished yet, the player's finish starts the
						// five-second countdown.
						if(CheckPointsControl.opponentnumber<=lastCP &&!onefinished){
							finishTime = Time.time;
							onefinished = true;
						}
					}
					showresult=false;
						
				}
		}
		else{
			if(GUISettingss.selectionMode==0){
				raceTime=Time.time - startTime;	
				int raceMinutes = (int)( raceTime/60 );
				int raceSeconds = (int)( raceTime%60 );
				// A raceTime of 75.34 gives 1 minute, 15 seconds and tenth 3, shown as "01:15:03".
				int raceTenSeconds = (int)( (raceTime*10)%10 );
				String timeString = string.Format("{0:00}:{1:00}:{2:00}", raceMinutes, raceSeconds, raceTenSeconds);
				GUIRadar.theTime="\n"+LanguageManager.GetText("Lap Time")+"\n"+timeString;
			}
		}
		// In mode 2 the opponent finishing before the player sets the message and starts the
		// countdown.
		if(CheckPointsControl.opponentnumber>lastCP && GUISettingss.selectionMode==2 && !onefinished && CheckPointsControl.currentnumber<=lastCP){
			if(CheckPointsControl.myposition=="1St"){
				playAgainMessage="";
			}
			else{
				playAgainMessage = LanguageManager.GetText("LostRace");
			}
			finishTime = Time.time;
			onefinished=true;
		}
		if(onefinished){
			
			float tiempoActual = Time.time - finishTime;
			
			if(tiempoActual > 5){
				GUINavegation.finished = true;
			}
		}
		// The limit is 90 seconds or more than 4 checkpoints when selectionGame is below 2,
		// otherwise 120 seconds.
		if((GUISettingss.selectionGame<2 && (Time.timeSinceLevelLoad > 90 || CheckPointsControl.currentnumber>4)) || (GUISettingss.selectionGame>=2 && Time.timeSinceLevelLoad > 120 )){
			if(GUIAbout.unlocked || GUIAbout.koins>0){
				// pppcheck stops more than one charge request from starting.
				if(!GUIAbout.coincharged && GUIAbout.koins>0 && !pppcheck){
					pppcheck=true;
					StartCoroutine( checkPPPRegister() );
				}
			}else{
				StartCoroutine( FinishGame() );
			}
		}
	}
	
	
	public virtual IEnumerator FinishGame ()
	{
		// In mode 2 the game is stopped, with a two-second wait before the About scene loads.
		if(GUISettingss.selectionMode==2){
				GUINavegation.StopGame();
				yield return new WaitForSeconds(2);
		 }
		SceneManager.LoadScene("About");
	}
	
	public virtual IEnumerator checkPPPRegister ()
	{
		int tempkoins=0;
		String theresult="";
		WWWForm myform=new WWWForm();
		myform.AddField("id", "null");
		myform.AddField("Key", PlayIntroSound.thecode);
		// Posts id and Key to thepaddress. The reply has "<br" removed and is split on '>', giving
		// an identifier in the second piece and a coin count in the third.
		WWW macaddress_post=new WWW(GUIAbout.thepaddress,myform);
		yield return macaddress_post;
		if (!String.IsNullOrEmpty(macaddress_post.error)){
			theresult = "Error";
		}
		else {			
			theresult=macaddress_post.text;
			if(theresult!=null && theresult!="")
			{
			
				theresult = theresult.Replace("<br", "");
				String[] lines=theresult.Split(">"[0]);
				theresult=lines[1];
				tempkoins=UnityBuiltins.parseInt(lines[2]);
			}

		}	

		//Retry to obtain information
		if (theresult == null) {
			yield return new WaitForSeconds(2);
			macaddress_post=new WWW(GUIAbout.thepaddress,myform);
			yield return macaddress_post;
			if (!String.IsNullOrEmpty(macaddress_post.error)){
				theresult = "Error";
			}else {			
				theresult=macaddress_post.text;
				if (theresult != null && theresult != "") {
				
						theresult = theresult.Replace ("<br", "");
						String[] lines = theresult.Split (">" [0]);
						theresult = lines [1];
						tempkoins = UnityBuiltins.parseInt (lines [2]);
				}
			}
		}
		// A failed request sets the coin count to zero.
		if (theresult == "Error")
			GUIAbout.koins = 0;		//MAC Address
		String[] themacaddress=null;
		// On mobile the array holds one null entry, so only the deviceUniqueIdentifier comparison
		// can match.
		if (PlayIntroSound.isMobile)
			themacaddress = new String[1];
		else
			themacaddress = MacFinder.GetMacAddress ();
		
		// If the identifier matches and at least one coin is left, a second post to theppaddress
		// charges it. On success koins drops by one, coincharged is set and the sound plays.
		if(Containss (themacaddress,theresult.ToUpper()) || theresult==SystemInfo.deviceUniqueIdentifier){
			if(tempkoins<1){
				GUIAbout.koins=0;
			}else{
				myform=new WWWForm();
				myform.AddField("id", "null");
				myform.AddField("Key", PlayIntroSound.thecode);
				macaddress_post=new WWW(GUIAbout.theppaddress,myform);
				yield return macaddress_post;
				if (String.IsNullOrEmpty(macaddress_post.error)){
					GUIAbout.koins=tempkoins-1;
					GUIAbout.coincharged=true;
					GetComponent<AudioSource>().Play();
					
				}
			}
		}
	}
	
	/// <summary>
	/// Scans every element with case-sensitive equality and returns true if any element equals
	/// palabra.
	/// </summary>
	public virtual bool Containss(String[] arreglo,String palabra)
	{
		bool honk= false;
		for (int i=0;i<arreglo.Length;i++){
			if (arreglo[i]==palabra) honk=true;
		}
		return honk;
	
	}
	public virtual void Main(){}
}
