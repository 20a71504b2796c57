/*
 * Fills the how-to-play titles TextMesh each frame with two localized titles separated by five
 * blank lines, right-anchored and moved to x 0.18 for language 10.
 */
using UnityEngine;

public class HowToPlayTitle : MonoBehaviour 
{
	private string instructions;

	void Update () 
	{
		if(GUISettingss.defaultLanguage == 10)
		{
			this.transform.localPosition = new Vector3(0.18f, this.transform.localPosition.y, this.transform.localPosition.z);
			GetComponent<TextMesh>().anchor = TextAnchor.UpperRight;
			GetComponent<TextMesh>().alignment = TextAlignment.Right;
		}
		if(!PlayIntroSound.isMobile)
		{
			instructions = LanguageManager.GetText("HowToPlayTitleInst1") + "\n\n\n\n\n\n" + LanguageManager.GetText("HowToPlayTitleInst2") ;
			// Both branches show the same text; only the line spacing differs, 1.06 on desktop and
			// 1.25 on mobile, which shifts where the second title lands.
			GetComponent<TextMesh>().lineSpacing = 1.06f;
		}
		else
		{
			instructions = LanguageManager.GetText("HowToPlayTitleInst1") + "\n\n\n\n\n\n" + LanguageManager.GetText("HowToPlayTitleInst2") ;
			GetComponent<TextMesh>().lineSpacing = 1.25f;
		}
		GetComponent<TextMesh>().text = instructions;
	}
}
