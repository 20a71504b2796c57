/*
 * Each frame positions and fills a title TextMesh: language index 10 gets its own position with
 * right anchoring, and indices 2 and 11 raise the title.
 */
using UnityEngine;

[System.Serializable]
public class PlayingOnlineTitle : MonoBehaviour {

    public void Update(){
        if(GUISettingss.defaultLanguage == 10) {
            this.transform.localPosition = new Vector3(-0.36f, 1.16f, -0.03f);
            this.GetComponent<TextMesh>().anchor = TextAnchor.UpperRight;
            this.GetComponent<TextMesh>().alignment = TextAlignment.Right;
        } else
            this.transform.localPosition = new Vector3(-0.22f, 1.16f, -0.32f);

        // Runs after the position is set above, so the y of 1.4 replaces the 1.16 from either
        // branch.
        if(GUISettingss.defaultLanguage == 2 || GUISettingss.defaultLanguage == 11) {
            Vector3 localPos = this.transform.localPosition;
            localPos.y = 1.4f;
            this.transform.localPosition = localPos;
        }
        this.GetComponent<TextMesh>().text = LanguageManager.GetText("PlayingOnlineTitleInst");
    }
}
