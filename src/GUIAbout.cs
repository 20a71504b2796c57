using UnityEngine;

/// <summary>
/// The licence state the splash checks fill in (unlocked, koins, expiration) and the addresses of
/// the game site's licence services. Nothing here unlocks the game by itself.
/// </summary>
[System.Serializable]
public class GUIAbout : MonoBehaviour
{
	[System.NonSerialized]
	public static bool unlocked;
	[System.NonSerialized]
	public static bool unibill;
	[System.NonSerialized]
	public static AppStore appStore;
	[System.NonSerialized]
	public static int koins;
	[System.NonSerialized]
	public static bool coincharged;
	[System.NonSerialized]
	public static string expiration = string.Empty;
	// Subscription check, pay-per-play koins check, koin charge and machine check.
	[System.NonSerialized]
	public static string thesaddress = "http://www.game-site.example/" + PlayIntroSound.gameNameURL + "/subscription/check.php";
	[System.NonSerialized]
	public static string thepaddress = "http://www.game-site.example/" + PlayIntroSound.gameNameURL + "/koins/check.php";
	[System.NonSerialized]
	public static string theppaddress = "http://www.game-site.example/" + PlayIntroSound.gameNameURL + "/koins/charge.php";
	[System.NonSerialized]
	public static string themaddress = "http://www.game-site.example/" + PlayIntroSound.gameNameURL + "/machine/check.php";

	/// <summary>
	/// Key codes are made by the game site where the keys are sold; none is made here, so this returns
	/// null, which no typed or stored code equals.
	/// </summary>
	public static string generatePassword(string email, string product)
	{
		return null;
	}
}
