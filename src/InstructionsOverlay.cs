/*
 * Draws a controls help panel over the game with immediate-mode GUI: a textured 1000 by 500 box
 * with localized labels placed around its centre, in a desktop or a mobile layout chosen by
 * PlayIntroSound.isMobile. Start reads whether to show it from GUISettingss.showOverlay, and the
 * first key press seen in Update hides it. On narrow or mobile screens OnGUI scales the GUI matrix
 * so the panel is laid out on a canvas GUISettingss.widthLimit units wide.
 */
using UnityEngine;

[System.Serializable]
public class InstructionsOverlay : MonoBehaviour {

    public Texture desktopOverlay;
    public Texture mobileOverlay;
    public GUIStyle CustomText;
    private float width;
    private float height;
    private float boxXCoord;
    private float boxYCoord;
    private float boxWidth;
    private float boxHeight;
    public int offset;
    /// <summary>
    /// Copied from the global setting at Start and only ever cleared afterwards, so later changes
    /// to that setting don't bring the panel back.
    /// </summary>
    private bool showInst;
    /// <summary>
    /// Size of the layout canvas in GUI units; OnGUI recomputes both on every call, so these
    /// initial values only matter before the first call.
    /// </summary>
    private float maxwidth = Screen.width, maxheight = Screen.height;

    public void Start () {
        showInst = GUISettingss.showOverlay;
    }

    public void Update () {
        // Input.anyKeyDown also fires for mouse buttons, so a click dismisses the panel too.
        if(showInst)
            if(Input.anyKeyDown)
                showInst = false;
    }


    public void OnGUI () {
        maxwidth = Screen.width;
        maxheight = Screen.height;
        if(Screen.width < GUISettingss.widthLimit || PlayIntroSound.isMobile) {
              // Uniform scale of Screen.width / widthLimit on x and y: with a limit of 1280 on a
              // 640-pixel-wide screen each GUI unit becomes half a pixel, so the 1000-unit box
              // still fits.
              GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0.0f, new Vector3(0, 1, 0)), new Vector3(((Screen.width*1.0f)/GUISettingss.widthLimit), ((Screen.width*1.0f)/GUISettingss.widthLimit), 1)); 
              maxwidth = GUISettingss.widthLimit;
              // Canvas height keeps the screen's aspect ratio: a 640x360 screen with a 1280 limit
              // gives 1280*360/640 = 720 units.
              maxheight = (GUISettingss.widthLimit*Screen.height)/(Screen.width);
        }
        boxWidth = 1000;
        boxHeight = 500;
        // Subtracting half the box size centres it on the canvas, and every label below is placed
        // by offsets from that same centre.
        boxXCoord = maxwidth*0.5f-500;
        boxYCoord = maxheight*0.5f-250;
        if(showInst) {

            if(!PlayIntroSound.isMobile) {
                GUI.Box (
                    new Rect (boxXCoord, boxYCoord, boxWidth, boxHeight), desktopOverlay, string.Empty);
                // CustomText is one shared style that keeps whatever the previous call set, so
                // alignment, colour and size are reassigned before each group of labels.
                CustomText.alignment=TextAnchor.MiddleCenter;
                
                CustomText.normal.textColor = Color.red;
                CustomText.fontSize = 28;
                GUI.Label(new Rect(maxwidth*0.5f-376, maxheight*0.5f-200, 250, 60), LanguageManager.GetText("Keyboard Driving"), CustomText);
                GUI.Label(new Rect(maxwidth*0.5f+120, maxheight*0.5f-200, 250, 60), LanguageManager.GetText("Mouse Driving"), CustomText);

                CustomText.normal.textColor = Color.white;
                CustomText.fontSize = 18;
                GUI.Label(new Rect(maxwidth*0.5f-376, maxheight*0.5f-145, 250, 60), LanguageManager.GetText("Accelerate"), CustomText);
                GUI.Label(new Rect(maxwidth*0.5f-494, maxheight*0.5f-35, 250, 60), LanguageManager.GetText("Steer Left"), CustomText);
                GUI.Label(new Rect(maxwidth*0.5f-376, maxheight*0.5f-35, 250, 60), LanguageManager.GetText("Reverse"), CustomText);
                GUI.Label(new Rect(maxwidth*0.5f-260, maxheight*0.5f-35, 250, 60), LanguageManager.GetText("Steer Right"), CustomText);
                GUI.Label(new Rect(maxwidth*0.5f-376, maxheight*0.5f+12, 250, 60), LanguageManager.GetText("Spacebar"), CustomText);
                GUI.Label(new Rect(maxwidth*0.5f-376, maxheight*0.5f+45, 250, 60), LanguageManager.GetText("Brake"), CustomText);
                GUI.Label(new Rect(maxwidth*0.5f-383, maxheight*0.5f+155, 250, 60), LanguageManager.GetText("Top View"), CustomText);
                GUI.Label(new Rect(maxwidth*0.5f-219, maxheight*0.5f+155, 250, 60), LanguageManager.GetText("Change Camera"), CustomText);
                GUI.Label(new Rect(maxwidth*0.5f-53, maxheight*0.5f+155, 250, 60), LanguageManager.GetText("Look Back"), CustomText);
                GUI.Label(new Rect(maxwidth*0.5f+114, maxheight*0.5f+155, 250, 60), LanguageManager.GetText("MouseDriving2"), CustomText);
                
                // The right edge of this label's rect is at centre -80+250 = +170 and the next one
                // starts at +320, so opposite alignments push both texts toward the gap between
                // them.
                CustomText.alignment=TextAnchor.MiddleRight;
                GUI.Label(new Rect(maxwidth*0.5f-80, maxheight*0.5f-120, 250, 60), LanguageManager.GetText("Steer Left"), CustomText);
                CustomText.alignment=TextAnchor.MiddleLeft;
                GUI.Label(new Rect(maxwidth*0.5f+320, maxheight*0.5f-120, 250, 60), LanguageManager.GetText("Steer Right"), CustomText);
            }
             else {
                GUI.Box (
                    new Rect (boxXCoord, boxYCoord, boxWidth, boxHeight), mobileOverlay, string.Empty);
                CustomText.normal.textColor = Color.white;
                CustomText.fontSize = 18;
            
                CustomText.alignment=TextAnchor.MiddleLeft;
                GUI.Label(new Rect(maxwidth*0.5f-350, maxheight*0.5f-204, 250, 60), LanguageManager.GetText("Top View"), CustomText);
                CustomText.alignment=TextAnchor.MiddleRight;
                GUI.Label(new Rect(maxwidth*0.5f+100, maxheight*0.5f-204, 250, 60), LanguageManager.GetText("Change Camera"), CustomText);
                CustomText.alignment=TextAnchor.MiddleCenter;
                GUI.Label(new Rect(maxwidth*0.5f-492, maxheight*0.5f+72, 144, 60), LanguageManager.GetText("Reverse"), CustomText);
                GUI.Label(new Rect(maxwidth*0.5f-343, maxheight*0.5f+72, 190, 60), LanguageManager.GetText("Look Back"), CustomText);
                GUI.Label(new Rect(maxwidth*0.5f+153, maxheight*0.5f+72, 190, 60), LanguageManager.GetText("Brake"), CustomText);
                GUI.Label(new Rect(maxwidth*0.5f+350, maxheight*0.5f+72, 144, 60), LanguageManager.GetText("Accelerate"), CustomText);
             }
        }
    }
}
