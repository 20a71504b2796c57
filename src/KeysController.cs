/*
 * Highlights a key button and its border on hover and shows that key's description in a shared
 * text mesh. When the cursor leaves, it restores the normal textures and genericDesc, and
 * OnBecameVisible resets both textures whenever the object comes into view.
 */
using UnityEngine;

[System.Serializable]
public class KeysController : MonoBehaviour {

    public Texture2D normalText;
    public Texture2D overText;

    public Texture2D normalTextBorder;
    public Texture2D overTextBorder;

    public Renderer borderButton;
    public TextMesh textMesh;

    public string description, genericDesc;

    public void OnBecameVisible() {
        this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.normalText);
        this.borderButton.material.SetTexture("_MainTex", this.normalTextBorder);
    }

    public void OnMouseEnter () {
        this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.overText);
        this.borderButton.material.SetTexture("_MainTex", this.overTextBorder);

        this.textMesh.text = this.description;
    }

    public void OnMouseExit () {
        this.GetComponent<Renderer>().material.SetTexture("_MainTex", this.normalText);
        this.borderButton.material.SetTexture("_MainTex", this.normalTextBorder);

        this.textMesh.text = this.genericDesc;
    }
}
