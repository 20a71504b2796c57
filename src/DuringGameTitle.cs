/*
 * Places and fills the in-game instructions title TextMesh each frame, using a right-anchored
 * layout and its own position when GUISettingss.defaultLanguage is 10.
 */
using UnityEngine;

public class DuringGameTitle : MonoBehaviour 
{
	void Update () 
	{
		if(GUISettingss.defaultLanguage == 10)
		{
			this.transform.localPosition = new Vector3(0.22f, 1.16f, -0.32f);
			GetComponent<TextMesh>().anchor = TextAnchor.UpperRight;
			GetComponent<TextMesh>().alignment = TextAlignment.Right;
		}
		else
			this.transform.localPosition = new Vector3(0.39f, 1.16f, -0.034f);
		GetComponent<TextMesh>().text = LanguageManager.GetText("DuringGameTitleInst");
	}
}
