/*
 * Builds the how-to-play TextMesh each frame from two localized texts separated by three blank
 * lines. On mobile it uses a mobile second part and 1.1 line spacing, and it right-aligns the text
 * for language 10.
 */
using UnityEngine;

public class HowToPlay : MonoBehaviour 
{
	private string instructions;
	void Update () 
	{
		if(GUISettingss.defaultLanguage == 10)
		{
			GetComponent<TextMesh>().anchor = TextAnchor.UpperRight;
			GetComponent<TextMesh>().alignment = TextAlignment.Right;
		}
		if(!PlayIntroSound.isMobile)
			instructions = LanguageManager.GetText("HowToPlayInstDesk1") + "\n\n\n\n" + LanguageManager.GetText("HowToPlayInstDesk2") ;
		else
		{
			instructions = LanguageManager.GetText("HowToPlayInstDesk1") + "\n\n\n\n" + LanguageManager.GetText("HowToPlayInstMob2") ;
			GetComponent<TextMesh>().lineSpacing = 1.1f;
		}
		GetComponent<TextMesh>().text = instructions;
	}
}
