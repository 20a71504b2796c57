/*
 * Shows a frame rate averaged over updateInterval seconds as an IMGUI label near the bottom-left;
 * Update accumulates samples and publishes the text, and OnGUI draws it.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour 
{
	public float updateInterval = 0.5f;
		public GUIStyle CustomText;
		private float accum = 0.0f;
		private int frames = 0;
		private float timeleft = 0.0f;
		private int maxwidth;
		private int maxheight;

    private string frameRateTxt;
	
	// Use this for initialization
	void Start() 
	{
		
        // Without a GUIText component the script disables itself, which stops both Update and
        // OnGUI.
        if( !GetComponent<GUIText>() ) 
        {
            enabled = false;
		}
		else
		{
			timeleft = updateInterval;
		}
    }	
	
    void Update() 
    {
        timeleft -= Time.deltaTime;
        // Sums per-frame rates scaled by timeScale, e.g. 30 frames at 1/60 s with timeScale 1
        // average to 60.00.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
 
        // Interval ended - update GUI text and start new interval
        if( timeleft <= 0.0 ) 
        {
          	// display two fractional digits (f2 format)
            frameRateTxt ="FPS: " + (accum / frames).ToString("f2");
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
	
	void OnGUI()
	{
		//GUI scaling for small and mobile resolutions
		if(Screen.width < GUISettingss.widthLimit || PlayIntroSound.isMobile)
		{
			// Uniform scale of width/widthLimit with zero rotation; the logical canvas is
			// widthLimit wide and proportionally tall, so the label stays 110 units above its
			// bottom.
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0, 1, 0)), 
			new Vector3(1.0f * Screen.width/GUISettingss.widthLimit, 1.0f * Screen.width/GUISettingss.widthLimit, 1.0f));
			maxwidth = GUISettingss.widthLimit;
			maxheight = (GUISettingss.widthLimit * Screen.height)/Screen.width;
		}
		else
		{
			maxwidth = Screen.width;
			maxheight = Screen.height;
		}
		
		CustomText.fontSize = 25;
		CustomText.normal.textColor = Color.white;
		GUI.Label(new Rect(50, maxheight - 110, 200, 40), frameRateTxt, CustomText);
	}
}
