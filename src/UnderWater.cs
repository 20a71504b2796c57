/*
 * Switches global fog between normal and underwater colour and density whenever the object's
 * height crosses waterLevel.
 */
using UnityEngine;

[System.Serializable]
public class UnderWater : MonoBehaviour 
{
    public float waterLevel;    
    public float underwaterFogDensity;
    public float normalFogDensity;
    private bool isUnderwater = false;
    public Color normalColor;
    public Color underwaterColor;


    public virtual void Start () 
    {
        // These overwrite any colours set in the inspector.
        normalColor = new Color(0.5f,0.5f,0.5f,0.5f);
        underwaterColor = new Color(0.22f,0.65f,0.77f,0.5f);
    }

    public virtual void Update () 
    {
        // The XOR is true only when the below-water test differs from the stored state, so fog is
        // written once per crossing; starting above water writes nothing.
        if( (transform.position.y < waterLevel) ^ isUnderwater)
        {
            isUnderwater = (transform.position.y < waterLevel);
            
            if(isUnderwater) 
            {
                SetUnderwater();
            }

            if(!isUnderwater)
            {
                SetNormal();
            }
        }
    }


    public virtual void SetNormal () 
    {
        RenderSettings.fogColor = normalColor;
        RenderSettings.fogDensity = normalFogDensity;
    }

    public virtual void SetUnderwater () 
    {
        RenderSettings.fogColor = underwaterColor;
        RenderSettings.fogDensity = underwaterFogDensity;
    }
}
