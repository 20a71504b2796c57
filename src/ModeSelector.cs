/*
 * Makes a mesh act as a mode button with normal, hover, pressed and active textures, writing its
 * number to the settings' shared selectionMode when clicked. Hover, press and release are ignored
 * while the settings are disabled. Update still runs then, so the active texture follows
 * selectionMode when it changes elsewhere. OnMouseExit also runs while disabled and restores the
 * normal texture.
 */
using System;
using UnityEngine;


[Serializable]
public class ModeSelector : MonoBehaviour
{
    public int myNumber;
    public Texture2D normalText;
    public Texture2D overText;
    public Texture2D clickText;
    public Texture2D activeText;
    /// <summary>
    /// True while the normal texture is shown; it keeps Update from reapplying activeText every
    /// frame.
    /// </summary>
    bool isnormal;
    bool isover;

    public ModeSelector()
    {
        this.isnormal = true;
    }

    public virtual void OnMouseOver()
	{
        // When disabled, no hover texture is set, and the button stays as Update left it.
        if (this.isnormal && !(GUISettingss.disabled))
		{
            this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.overText);
			this.isnormal = false;
			this.isover = true;
		}
	}


	public virtual void OnMouseUp()
	{
        if (!(GUISettingss.disabled))
        {
            // Mode 2 is the value GUIQuabetixGame.Start needs before it starts online polling.
            GUISettingss.selectionMode = this.myNumber;
            this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.normalText);
            this.isnormal = true;
        }
    }
	
    public virtual void OnMouseEnter()
    {
        if (!(GUISettingss.disabled))
        {
            this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.overText);
            this.isnormal = false;
            this.isover = true;
        }
    }
	
	public virtual void OnMouseExit()
	{
        this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.normalText);
        this.isnormal = true;
		this.isover = false;
	}
	
	public virtual void OnMouseDown()
	{
        if (!(GUISettingss.disabled))
        {
            this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.clickText);
            this.isnormal = false;
        }
	}

    public virtual void Update()
    {
        // Example: after clicking the button with myNumber 2, isnormal is true again, so this
        // frame swaps in activeText and clears isnormal.
        if (GUISettingss.selectionMode == this.myNumber && this.isnormal)
        {
            this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.activeText);
            this.isnormal = false;
        }

        // Buttons under the pointer keep the hover texture even when not selected.
        if (GUISettingss.selectionMode != this.myNumber && !(this.isover))
        {
            this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.normalText);
            this.isnormal = true;
        }
    }
}
