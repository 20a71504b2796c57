/*
 * Fills a TextMesh each frame with the desktop or mobile in-game instructions, right-aligned when
 * GUISettingss.defaultLanguage is 10.
 */
using UnityEngine;

public class DuringGame : MonoBehaviour 
{
	private string instructions;

	void Update () 
	{
		if(GUISettingss.defaultLanguage == 10)
		{
			GetComponent<TextMesh>().anchor = TextAnchor.UpperRight;
			GetComponent<TextMesh>().alignment = TextAlignment.Right;
		}
		// Runs every frame, so the text follows later language changes.
		if(!PlayIntroSound.isMobile)
			instructions = LanguageManager.GetText("DuringGameInstDesk");
		else
			instructions = LanguageManager.GetText("DuringGameInstMob");
		GetComponent<TextMesh>().text = instructions;
	}
}
