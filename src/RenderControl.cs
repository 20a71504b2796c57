/*
 * Chooses shadow and material quality once at start from GUISettingss. With noshadows, the
 * attached Light casts none and the Renderer gets only the matte material, and netbook also
 * switches every enabled camera to vertex-lit; otherwise it uses soft shadows and the reflective
 * material.
 */
using UnityEngine;

public class RenderControl : MonoBehaviour 
{
    public Material reflective; 
	public Material matte; 
	
	void Start ()
	{
		//Optimize rendering for better performance (netbook thing)
		if(GUISettingss.noshadows)
		{
			if(this.GetComponent<Light>())
				this.GetComponent<Light>().shadows = LightShadows.None;
			// Replaces the whole materials array with one entry, so any other material slots are
			// dropped.
			if(this.GetComponent<Renderer>())
				this.GetComponent<Renderer>().materials = new Material[] {matte};
			if(GUISettingss.netbook)
			{
				foreach (Camera c in Camera.allCameras) 
				{
					c.renderingPath = RenderingPath.VertexLit;
				}
			}
		}
		else
		{
			if(this.GetComponent<Light>())
				this.GetComponent<Light>().shadows = LightShadows.Soft;
			if(this.GetComponent<Renderer>())
				this.GetComponent<Renderer>().materials = new Material[] {reflective};
		}
	}
}
