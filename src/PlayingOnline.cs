/*
 * Each frame fills this object's TextMesh with a localized string, and switches it to right
 * anchoring and alignment when the language index is 10.
 */
using UnityEngine;

[System.Serializable]
public class PlayingOnline : MonoBehaviour {

    public void Update(){
        if(GUISettingss.defaultLanguage == 10) {
            this.GetComponent<TextMesh>().anchor = TextAnchor.UpperRight;
            this.GetComponent<TextMesh>().alignment = TextAlignment.Right;
        }
        this.GetComponent<TextMesh>().text = LanguageManager.GetText("PlayingOnlineInst");
    }
}
