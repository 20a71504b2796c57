/*
 * Draws a bottom-left radar that shows where the other car sits relative to the player's car, and
 * a bottom-right text block with place and checkpoint progress, or a time label in mode 0. Update
 * works out the scaled offset and the text each frame, and OnGUI draws them. The static fields
 * mycar, othercar and theTime are read here but never assigned in this class.
 */
using UnityEngine;

[System.Serializable]
public class GUIRadar : MonoBehaviour
{
    [System.NonSerialized]
    public static Transform mycar;
    [System.NonSerialized]
    public static Transform othercar;
    internal Vector3 relative;
    public Texture2D radartext;
    public Texture2D radarpoint;
    private int xradar = 50;
    private int yradar;
    public Texture2D radarTriangle;
    private int maxwidth;
    private int maxheight;
    private string prevposition = "1St";
    public Texture2D cone;
    private string postext;
    public GUISkin skinrest;
    [System.NonSerialized]
    public static string theTime;

    public virtual void Awake()
    {
        yradar = Screen.height - 50;
    }

    // Update is called once per frame
    public virtual void Update()
    {
        yradar = (int) (Camera.main.pixelRect.height - 50);
        if (mycar && othercar)
        {
            // InverseTransformPoint puts the other car into mycar's local space (x to the right, z
            // ahead). Dividing by 10 turns world units into radar pixels, so a car 200 units ahead
            // lands 20 pixels above the centre.
            relative = mycar.InverseTransformPoint(othercar.position);
            relative.x = relative.x / 10;
            relative.z = relative.z / 10;
        }
        string place;
        if (GUISettingss.selectionMode == 0)
        {
            postext = "\n" + LanguageManager.GetText("Checkpoints") + "\n" + CheckPointsControl.currentnumber + " / " + (GUITimer.lastCP + 1);
        }
        else
        {
            place = CheckPointsControl.myposition;
            // For any nonzero language, "1St" becomes "1" and every other value becomes "2", so
            // only two places can be shown.
            if (GUISettingss.defaultLanguage > 0)
            {
                if (CheckPointsControl.myposition == "1St")
                    place = "1";
                else
                    place = "2";
            }
            // Language 10 puts the word before the number, and every other language puts the
            // number first.
            if (GUISettingss.defaultLanguage == 10)
                postext = LanguageManager.GetText("Place") + " " + place + "\n\n" + LanguageManager.GetText("Checkpoints") + "\n" + CheckPointsControl.currentnumber + " / " + (GUITimer.lastCP + 1);
            else
                postext = place + " " + LanguageManager.GetText("Place") + "\n\n" + LanguageManager.GetText("Checkpoints") + "\n" + CheckPointsControl.currentnumber + " / " + (GUITimer.lastCP + 1);
            // This fires only on the frame the position changes to "1St", and only after a
            // checkpoint has been passed. prevposition starts as "1St", so starting in first place
            // does not trigger it.
            if (CheckPointsControl.myposition != prevposition && CheckPointsControl.myposition == "1St" && CheckPointsControl.currentnumber > 0)
                UnderwaterEffects.passing = true;
            prevposition = CheckPointsControl.myposition;
        }
    }

    public virtual void OnGUI()
    {
        // Narrow or mobile screens are drawn on a virtual canvas widthLimit wide, scaled evenly.
        // For example, a limit of 1024 on a 512x384 screen gives a scale of 0.5 and maxheight 768.
        if (Screen.width < GUISettingss.widthLimit || PlayIntroSound.isMobile)
        {
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0, 1, 0)), new Vector3(1f * Screen.width / (GUISettingss.widthLimit), 1f * Screen.width / (GUISettingss.widthLimit), 1));
            maxwidth = GUISettingss.widthLimit;
            maxheight = GUISettingss.widthLimit * Screen.height / Screen.width;
        }
        else
        {
            maxwidth = Screen.width;
            maxheight = Screen.height;
        }
        xradar = 50;
        // This overrides the Update value so the radar is placed in canvas units.
        yradar = maxheight - 50;
        Matrix4x4 matrix;
        float sweepAngle;
        if (GUISettingss.selectionMode > 0)
        {
            if (mycar && othercar)
            {
                // The clamp keeps the dot within the 50-pixel radius of the 100x100 radar image.
                float magnitude = Mathf.Clamp(new Vector2(relative.x, relative.z).magnitude, 0f, 50f);
                float angle = Mathf.Atan2(relative.x, relative.z);
                float side = magnitude * Mathf.Sin(angle);
                float ahead = magnitude * Mathf.Cos(angle);
                GUI.DrawTexture(new Rect(xradar - 50, yradar - 50, 100, 100), radartext);
                // The ahead distance is subtracted because GUI y grows downward.
                GUI.DrawTexture(new Rect(xradar + side - 7, yradar - ahead - 7, 14, 14), radarpoint);
                if (!PlayIntroSound.isMobile && Screen.width >= GUISettingss.widthLimit)
                {
                    // The matrix is saved and restored so the sweep rotation, 100 degrees per
                    // second, does not affect later drawing.
                    matrix = GUI.matrix;
                    sweepAngle = Time.time * 100;
                    GUIUtility.RotateAroundPivot(sweepAngle, new Vector2(xradar, yradar));
                    GUI.DrawTexture(new Rect(xradar - 50, yradar - 50, 100, 100), radarTriangle);
                    GUI.matrix = matrix;
                }
            }
        }
        else
        {
            GUI.skin = skinrest;
            GUI.Label(new Rect(0, maxheight - 100, 140, 100), theTime);
        }
        GUI.skin = skinrest;
        GUI.Label(new Rect(maxwidth - 140, maxheight - 100, 140, 100), postext);
        GUI.DrawTexture(new Rect(maxwidth - 20, maxheight - 30, 16, 22), cone);
    }

    public virtual void Main()
    {
    }
}
