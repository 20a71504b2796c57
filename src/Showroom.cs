/*
 * Spins a showroom display, shows the car picked in GUISettingss.selectCar, repaints that car's
 * texture when GUISettingss.selectedColor changes, and sequences music and vocal clips. Start
 * copies each of the eight car textures into mainSprayText, and every repaint restores from that
 * copy before blending a colour through the car's mask. Update compares the shared selection
 * against prevcar and prevcolor each frame and acts only on a change. tempColors keeps a colour
 * per car. Start also hands the textures, masks and colours to CarSpawnPrefab's statics.
 */
using UnityEngine;

[System.Serializable]
public class Showroom : MonoBehaviour 
{
    /// <summary>
    /// Colour index remembered per car; 8 falls into Update's no-paint branch, so every car starts
    /// with its unpainted texture.
    /// </summary>
    private int[] tempColors = new int[8] { 8, 8, 8, 8, 8, 8, 8, 8 };
    /// <summary>
    /// Unpainted copies of the car textures: the restore source for repaints and the texture shown
    /// on both spray meshes.
    /// </summary>
    private Texture2D[] mainSprayText = new Texture2D[8];
    public float rotationspeed = 2.0f;
    public GameObject[] cars;
    public Texture2D[] carTextures;
    public Texture2D[] masks;
    public Color[] theColors;
    public AudioClip BDrive;
    public AudioSource altSound;
    public AudioClip[] vocals;
    public GameObject mainSpray1;
    public GameObject mainSpray2;
    private int prevcar;
    private int prevcolor;
    private bool audioA = true;
    private Color[] tempText1;
    private Color[] tempText2;
    private Color[] tempText3;
    private Color[] tempText4;
    private Color[] tempText5;
    private Color[] tempText6;
    private Color[] tempText7;
    private Color[] tempText8;
    private Color[][] tempTexts;
    /// <summary>
    /// Side length of each copy; SetPixels in Start needs the source pixel count to equal textSize
    /// squared, so the car textures must be 512 or 1024 square to match.
    /// </summary>
    private int textSize;

    public virtual void Awake () 
    {
        if(!GUISettingss.music)
        {
            GetComponent<AudioSource>().volume = 0;
            altSound.volume = 0;
        }
        else
        {
            GetComponent<AudioSource>().volume = 1;
            altSound.volume = 0.6f;
        }
        
        if(PlayIntroSound.isMobile)
	    {
	        textSize = 512;
	    }
		else
		{
		    textSize = 1024;
		}
        
    }

    public void OnDestroy()
    {
        tempText1 = null;
        tempText2 = null;
        tempText3 = null;
        tempText4 = null;
        tempText5 =null;
        tempText6 = null;
        tempText7 = null;
        tempText8 = null;
        tempTexts = null;
        carTextures = null;
        masks = null;
        mainSprayText = null;
    }

    public virtual void Start () 
    {
        // Reads mip level 0 of exactly eight textures, so carTextures needs at least eight
        // readable entries.
        tempText1 =carTextures[0].GetPixels(0);
        tempText2 =carTextures[1].GetPixels(0);
        tempText3 =carTextures[2].GetPixels(0);
        tempText4 =carTextures[3].GetPixels(0);
        tempText5 =carTextures[4].GetPixels(0);
        tempText6 =carTextures[5].GetPixels(0);
        tempText7 =carTextures[6].GetPixels(0);
        tempText8 =carTextures[7].GetPixels(0);

        tempTexts = new[] { tempText1, tempText2, tempText3, tempText4,
            tempText5, tempText6, tempText7, tempText8 };
         
        HideCars();
        // prev values are taken before the clamp, so a negative selectCar leaves prevcar differing
        // from 0 and the first Update runs the car-switch branch.
        prevcar = GUISettingss.selectCar;
        prevcolor = GUISettingss.selectedColor;
        if(GUISettingss.selectCar < 0)
        {
            GUISettingss.selectCar = 0;
        }
        cars[GUISettingss.selectCar].SetActiveRecursively(true);

        audioA = true;

        for(var i=0; i<8; i++)
        {
            // Copies are created only for empty slots; all eight are empty on the first Start.
            if(!mainSprayText[i])
            {
                mainSprayText[i] = new Texture2D(textSize,textSize);                
                mainSprayText[i].SetPixels(tempTexts[i],0);
                mainSprayText[i].Apply();
            }
        }

        var sprayRenderer = mainSpray1.GetComponent<MeshRenderer>();
        // Material slot 1 of each spray mesh shows the selected car's unpainted copy.
        sprayRenderer.materials[1].mainTexture = mainSprayText[GUISettingss.selectCar];
        sprayRenderer = mainSpray2.GetComponent<MeshRenderer>();
        sprayRenderer.materials[1].mainTexture = mainSprayText[GUISettingss.selectCar];

        CarSpawnPrefab.carTextures = carTextures;
        CarSpawnPrefab.masks = masks;
        CarSpawnPrefab.theColors = theColors;
    }

    public virtual void HideCars () 
    {
        // Walks GUISettingss.Car.Length entries, so cars must be at least that long.
        for (var i=0; i<GUISettingss.Car.Length; i++)
        {
            cars[i].SetActiveRecursively(false);
        }
    }

    public virtual void Update () 
    {
        // Turns rotationspeed degrees per second about Y, frame-rate independent.
        transform.Rotate(0, Time.deltaTime * rotationspeed, 0);

        if(prevcolor != GUISettingss.selectedColor)
        {   
            // Index 8 or above means no paint: the car texture is only reset to its copy.
            if(GUISettingss.selectedColor < 8)
            {            
                // The paint is blended onto the original copy, not onto the previous colour.
                carTextures[GUISettingss.selectCar].SetPixels(mainSprayText[GUISettingss.selectCar].GetPixels(0),0);
                ModifyTexture(carTextures[GUISettingss.selectCar],masks[GUISettingss.selectCar],theColors[GUISettingss.selectedColor]);
            }
            else
            {
                carTextures[GUISettingss.selectCar].SetPixels(mainSprayText[GUISettingss.selectCar].
                    GetPixels(0),0);
                carTextures[GUISettingss.selectCar].Apply();
            }
            // Store the choice so it returns when this car is selected again.
            tempColors[GUISettingss.selectCar] = GUISettingss.selectedColor;
        }

        if(prevcar != GUISettingss.selectCar)
        {
            HideCars();
            cars[GUISettingss.selectCar].SetActiveRecursively(true);
            // prevcolor is set from this value below in the same frame, so switching cars restores
            // the colour index without repainting; the texture keeps whatever paint it last had.
            GUISettingss.selectedColor = tempColors[GUISettingss.selectCar];

            var sprayRenderer = mainSpray1.GetComponent<MeshRenderer>();
            sprayRenderer.materials[1].mainTexture = mainSprayText[GUISettingss.selectCar];
            sprayRenderer = mainSpray2.GetComponent<MeshRenderer>();
            sprayRenderer.materials[1].mainTexture = mainSprayText[GUISettingss.selectCar];            
        }

        prevcar = GUISettingss.selectCar;
        prevcolor = GUISettingss.selectedColor;

        // Re-applied every frame so a music toggle takes effect at once.
        if(!GUISettingss.music)
        {
            GetComponent<AudioSource>().volume = 0;
            altSound.volume = 0;
        }
        else
        {
            GetComponent<AudioSource>().volume = 1;
            altSound.volume = 0.6f;
        }
    }


    /// <summary>
    /// Per channel: result = original*mask + colour*(1-mask). Mask 1 keeps the original, mask 0
    /// takes the colour. Example: r 0.8, mask 0.25, colour 0.2 gives 0.8*0.25 + 0.2*0.75 = 0.35.
    /// Alpha is unchanged. Mask and texture need the same pixel count, and x*width+y visits every index
    /// once only when the texture is square.
    /// </summary>
    public virtual void ModifyTexture(Texture2D carTexture, Texture2D mask, Color theColor) 
    {
        var width = carTexture.width;
        var height = carTexture.height;
        
        var pixels = carTexture.GetPixels(0);
        var texMask = mask.GetPixels(0);
       
        for (var x=0; x<width; x++)
        {
            for (var y=0; y<height; y++)
            {
                pixels[x*width+y].r = Mathf.Clamp( pixels[x*width+y].r * texMask[x*width+y].r +
                    theColor.r * (1-texMask[x*width+y].r),0,1);
                
                pixels[x*width+y].g = Mathf.Clamp( pixels[x*width+y].g * texMask[x*width+y].g +
                    theColor.g * (1-texMask[x*width+y].g),0,1);
                
                pixels[x*width+y].b = Mathf.Clamp( pixels[x*width+y].b * texMask[x*width+y].b +
                    theColor.b * (1-texMask[x*width+y].b),0,1);
            }
        }        
        // Apply uploads the blended pixels to the GPU; without it the change would not show.
        carTexture.SetPixels(pixels,0);        
        carTexture.Apply();
    }


    /// <summary>
    /// audioA is true while the first clip plays; once BDrive starts looping it stays false until
    /// Start runs again.
    /// </summary>
    public virtual void FixedUpdate () 
    {        
        if(audioA)
        {
            // Switch after 8.6 s of the first clip, or when it has stopped and the level has run
            // more than 5 s.
            if(GetComponent<AudioSource>().time > 8.6f ||
                (Time.timeSinceLevelLoad > 5 && !GetComponent<AudioSource>().isPlaying))
            {
                GetComponent<AudioSource>().clip = BDrive;
                GetComponent<AudioSource>().loop = true;
                GetComponent<AudioSource>().Play();
                audioA = false;
            }
        }

        if(!audioA)
        {
            // Plays vocals[0] only while BDrive's time is strictly between 1.03 and 1.08 s,
            // altSound is idle, and the level has run under 80 s.
            if(!altSound.isPlaying  && !(GetComponent<AudioSource>().time 
                <= 1.03f) && !(GetComponent<AudioSource>().time >= 1.08f)
                && !(Time.timeSinceLevelLoad >= 80))
            {
                altSound.clip = vocals[0];
                altSound.Play();
            }

            // Same rule with the window 6.35 to 6.4 s for vocals[1].
            if(!altSound.isPlaying && !(GetComponent<AudioSource>().time 
                <= 6.35f) && !(GetComponent<AudioSource>().time >= 6.4f)
                && !(Time.timeSinceLevelLoad >= 80))
            {
                altSound.clip = vocals[1];
                altSound.Play();
            }

            // Between 20 and 60 s of level time, checks windows 8.7 s apart, e.g. i=1 gives 9.73
            // to 9.78 s.
            if(Time.timeSinceLevelLoad > 20 && !(Time.timeSinceLevelLoad >= 60))
            {
                for(var i=1; i<30; i++)
                {
                    if(!altSound.isPlaying && !(GetComponent<AudioSource>().time 
                        <= 1.03f + i*8.7f) && !(GetComponent<AudioSource>().time >= 
                        1.08f + i*8.7f))
                    {
                        // The integer Random.Range excludes its upper bound, so it picks vocals 2
                        // to 5; vocals needs at least six entries.
                        altSound.clip = vocals[Random.Range(2,6)];
                        altSound.Play();
                    }
                }
            }
        }
    }
}
