/*
 * Turns a mesh into a button whose main texture shows a normal, hover, pressed or active state,
 * and stores the clicked button's number in a static selectionMode shared by all instances. Mouse
 * callbacks set the hover and press textures, and releasing the mouse publishes myNumber. Each
 * frame, Update gives the matching instance the active texture and resets the others unless the
 * mouse is over them.
 */
using System;
using UnityEngine;

[Serializable]
public class FakeSelector : MonoBehaviour
{
    public int myNumber;
    public Texture2D normalText;
    public Texture2D overText;
    public Texture2D clickText;
    public Texture2D activeText;
    /// <summary>
    /// True while the normal texture is shown, so Update sets activeText only once instead of every
    /// frame.
    /// </summary>
    bool isnormal;
    bool isover;
    [NonSerialized]
    public static int selectionMode = 3;//Variable that holds current Selected element. Here it is 3 just to avoid having anything selected at first.

    public FakeSelector()
    {
        this.isnormal = true;
    }

    public virtual void Start()
    {
        FakeSelector.selectionMode = 3;
    }
    
    public virtual void OnMouseOver()
    {
        if (this.isnormal)
        {
            this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.overText);
            this.isnormal = false;
            this.isover = true;
        }
    }

    public virtual void OnMouseUp()
    {
        // The normal texture set here becomes activeText on the next Update, because isnormal is
        // now true.
        FakeSelector.selectionMode = this.myNumber;
        this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.normalText);
        this.isnormal = true;
    }
	
    public virtual void OnMouseEnter()
    {
        this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.overText);
        this.isnormal = false;
		this.isover = true;
    }
	
	public virtual void OnMouseExit()
	{
        this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.normalText);
        this.isnormal = true;
		this.isover = false;
	}
	
	public virtual void OnMouseDown()
	{
        this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.clickText);
        this.isnormal = false;
	}
	
	public virtual void Update()
	{
		if (FakeSelector.selectionMode == this.myNumber && this.isnormal)
		{
            this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.activeText);
			this.isnormal = false;
		}
        
		// A hovered button keeps its over texture even while another button holds the selection.
		if (FakeSelector.selectionMode != this.myNumber && !(this.isover))
		{
            this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.normalText);
            this.isnormal = true;
		}
	}
}
