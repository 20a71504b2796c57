/*
 * Holds three tint colours for a smoke material and applies one of them on request, sharing the
 * colours and change-request flags through static fields. Start copies the inspector colours into
 * the statics and clears every flag. Each Set method writes _TintColor only when that colour is
 * not already current and then clears its own flag. The three state booleans are kept mutually
 * exclusive, so calling the same Set method again leaves the material alone.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialSwap : MonoBehaviour
{
    public Material smokeMaterial;
    public Color brownc;
    public Color whitec;
    public Color darkbrownc;

    [NonSerialized]
    public static Color browncolor;
    [NonSerialized]
    public static Color whitecolor;
    [NonSerialized]
    public static Color darkbrowncolor;

    [NonSerialized]
    public static bool changetowhite;
    [NonSerialized]
    public static bool changetobrown;
    [NonSerialized]
    public static bool changetodarkbrown;
    
    /// <summary>
    /// At most one of these is true; all are false until the first Set call, so the first call
    /// always writes the colour.
    /// </summary>
    bool iswhite;
    bool isbrown;
    bool isdarkbrown;

	public virtual void Start()
	{
        this.iswhite = false;
		this.isbrown = false;
        this.isdarkbrown = false;
		MaterialSwap.changetowhite = false;
		MaterialSwap.changetobrown = false;
		MaterialSwap.changetodarkbrown = false;
        MaterialSwap.browncolor = this.brownc;
        MaterialSwap.whitecolor = this.whitec;
        MaterialSwap.darkbrowncolor = this.darkbrownc;
	}
	
	public virtual void Update()
	{
    }

	
	public virtual void SetWhite()
	{
		
		if (!this.iswhite)
		{
            this.smokeMaterial.SetColor("_TintColor", this.whitec);
			this.iswhite = true;
			this.isbrown = false;
            this.isdarkbrown = false;
    }
		// Cleared even when no change was needed, so the request counts as handled either way.
		MaterialSwap.changetowhite = false;
	}
	
	public virtual void SetBrown()
	{
		if (!this.isbrown)
		{
            this.smokeMaterial.SetColor("_TintColor", this.brownc);
			this.iswhite = false;
			this.isbrown = true;
            this.isdarkbrown = false;
		}
		// Same as in SetWhite: the brown request is dropped once the material is brown, whether or
		// not this call changed it.
		MaterialSwap.changetobrown = false;
    }

    public virtual void SetDarkBrown()
    {
        if (!this.isdarkbrown)
        {
            this.smokeMaterial.SetColor("_TintColor", this.darkbrownc);
            this.iswhite = false;
            this.isbrown = false;
            this.isdarkbrown = true;
        }
        MaterialSwap.changetodarkbrown = false;
    }
}
