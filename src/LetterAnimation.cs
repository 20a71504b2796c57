/*
 * Gives a letter mesh a hover effect: while the pointer is over it, Update eases the first
 * material toward white, then back to the color read in Start, and each entry starts a spin.
 */
using UnityEngine;
using System.Collections;

public class LetterAnimation : MonoBehaviour {
	
	Color origcolor;	
	MeshRenderer myMR;
	bool illum;
	// Use this for initialization
	void Start () {
		myMR = gameObject.GetComponent<MeshRenderer>();
		
		
		origcolor = myMR.materials[0].color;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(illum)
			myMR.materials[0].color = Color.Lerp(myMR.materials[0].color,Color.white, Time.deltaTime *5);
		else if(myMR.materials[0].color != origcolor )
			myMR.materials[0].color = Color.Lerp(myMR.materials[0].color,origcolor, Time.deltaTime *5);
	
	}
	
	void OnMouseEnter(){
		
		
		illum = true;
		
		StartCoroutine( Animate() );

		
	}
	
	void OnMouseExit(){
		
		illum = false;	
	}
	
	
	IEnumerator Animate(){
		
		
		
		// 180 steps of 2 degrees make one full turn about world up.
		for(int i = 0; i < 180 ; i ++){
			transform.Rotate(Vector3.up * 2,Space.World  );
			yield return new WaitForSeconds(0.01f);
		}
		
		
		
		
		
	}
}
