/*
 * Sets the size, position and line breaks of the CreatingIsland text each frame, depending on
 * GUISettingss.showOverlay.
 */
using UnityEngine;

public class CreatingInslandMessage : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(GUISettingss.showOverlay)
		{
			this.transform.localPosition = new Vector3 (this.transform.localPosition.x, 0.9f, this.transform.localPosition.z);
			// Screen.width/26 is integer division, e.g. 1280 gives 49 versus 71 for /18; newlines
			// become ". " so the overlay text stays on one line.
			GetComponent<GUIText>().fontSize = (int)Mathf.Round(Screen.width/26);
			GetComponent<GUIText>().text = LanguageManager.GetText("CreatingIsland").Replace("\n",". ");
		}
		else
		{
			GetComponent<GUIText>().fontSize = (int)Mathf.Round(Screen.width/18);
			GetComponent<GUIText>().text = LanguageManager.GetText("CreatingIsland");
		}
	}
}
