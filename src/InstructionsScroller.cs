/*
 * Makes the object a clickable button that swaps its material texture among normal, hover and
 * pressed images. On release it turns a linked cylinder by addition degrees, one degree per step,
 * with the sign giving the direction.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class InstructionsScroller : MonoBehaviour {
     
     public int addition;
     public Texture2D normalText;
     public Texture2D overText;
     public Texture2D clickText;
     /// <summary>
     /// True while the normal texture shows; OnMouseOver uses it to bring back the hover image
     /// after OnMouseUp resets it while the cursor is still on the object.
     /// </summary>
     private bool isnormal;
     public Transform cilinder;
     
     public InstructionsScroller(){
         this.isnormal = true;
     }
	 
	 public void OnMouseOver(){
	     if (this.isnormal){
	         this.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", this.overText);
	         this.isnormal = false;
	     }
     }
	 
	 public void OnMouseUp(){
        StartCoroutine(this.RotateCylinder());
	     this.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", this.normalText);
	     this.isnormal = true;
     }

     public void OnMouseEnter(){
         this.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", this.overText);
         this.isnormal = false;
     }

     public void OnMouseExit(){
         this.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", this.normalText);
         this.isnormal = true;
     }

     public void OnMouseDown(){
	     this.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", this.clickText);
	     this.isnormal = false;
     }
     
     public IEnumerator RotateCylinder () {
        if(this.addition > 0) {
            for(int i = 0; i < this.addition; i++) {
                this.cilinder.Rotate(0, 1, 0);
                // WaitForSeconds resumes no sooner than the next frame, so the cylinder turns
                // about one degree per frame; an addition of 0 goes to the else branch and does
                // nothing.
                yield return new WaitForSeconds(0.001f);
            }
        } else {
            for(int i = 0; i > this.addition; i--) {
                this.cilinder.Rotate(0, -1, 0);
                yield return new WaitForSeconds(0.001f);
            }
        }
    }     
}
