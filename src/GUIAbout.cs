using System.Security.Cryptography;
using System.Text;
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
	/// The key code that belongs to an email for a product ("Subscription", "PayPerPlay" or the
	/// game's key name): SHA-256 of the trimmed lower-case email and the product, the first ten
	/// bytes as upper-case hex in five groups of four joined by '-'. The callers only compare it
	/// with the code the player typed.
	/// </summary>
	public static string generatePassword(string email, string product)
	{
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(email.Trim().ToLowerInvariant() + "|" + product));
		StringBuilder key = new StringBuilder();
		for (int i = 0; i < 10; i++)
		{
			if (i > 0 && i % 2 == 0) key.Append('-');
			key.Append(hash[i].ToString("X2"));
		}
		return key.ToString();
	}
}
