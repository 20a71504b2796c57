/*
 * Oscillates the material's texture scale around its starting value to make the water appear to
 * swell.
 */
using UnityEngine;

[System.Serializable]
public class WaterExpandEffect : MonoBehaviour 
{
    internal Vector2 initscale;

    public virtual void Start () 
    {
        initscale = GetComponent<Renderer>().material.mainTextureScale;
    }

    public virtual void Update () 
    {
        // Each axis swings plus or minus 0.3, x with cosine and y with sine, repeating every 4π
        // seconds, about 12.6 s.
        float temp_x = Mathf.Cos(Time.time*0.5f) * 0.3f + initscale.x;
        float temp_y = Mathf.Sin(Time.time*0.5f) * 0.3f + initscale.y;
        
        GetComponent<Renderer>().material.mainTextureScale = new Vector2(temp_x, temp_y);
    }
}
