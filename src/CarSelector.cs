/*
 * Swaps this object's main texture as the mouse hovers, presses and releases, and on release moves
 * the shared car index by addition.
 */
using UnityEngine;

[System.Serializable]
public class CarSelector : MonoBehaviour {
		public int addition;

		public Texture2D normalText;
		public Texture2D overText;
		public Texture2D clickText;

		private bool isnormal = true;   
    
   public virtual void OnMouseOver() {
        // Unity calls this every frame while hovered, so the flag makes it set the hover texture
        // only once after a release has reset it to normal.
        if(isnormal)
        {
          GetComponent<Renderer>().material.SetTexture("_MainTex",overText);
          isnormal = false;
        }
    }
    
    public virtual void OnMouseUp() {
      GUISettingss.selectCar += addition;
      
      // Past either end, the index jumps to the other end: with three cars, 2+1 becomes 0 and 0-1
      // becomes 2.
      if(GUISettingss.selectCar<0)
        GUISettingss.selectCar=GUISettingss.Car.Length-1;
      if(GUISettingss.selectCar>GUISettingss.Car.Length-1)
        GUISettingss.selectCar=0;
      GetComponent<Renderer>().material.SetTexture("_MainTex",normalText);
      isnormal=true;
    }
    
    public virtual void OnMouseEnter() {
      GetComponent<Renderer>().material.SetTexture("_MainTex",overText);
      isnormal=false;
    }
    
    public virtual void OnMouseExit() {
      GetComponent<Renderer>().material.SetTexture("_MainTex",normalText);
      isnormal=true;
    }
    
    public virtual void OnMouseDown() {
      GetComponent<Renderer>().material.SetTexture("_MainTex",clickText);
      isnormal=false;
    }

 }
