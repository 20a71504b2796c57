/*
 * Sets up a car spawned over the network and recolors car textures on request. The owner's copy
 * becomes the camera and radar target and sends its car and color indices to the other peers
 * through the ChangeColor RPC. Every other peer renames its copy "CarRemote", turns off its user
 * input and stores it as the radar's other car, which is the name ChangeColor's second branch
 * waits for.
 */
using UnityEngine;
using System.Collections;

public class CarNetworkInit : MonoBehaviour {

 
 
 void OnNetworkInstantiate(NetworkMessageInfo msg) {	 
  if (GetComponent<NetworkView>().isMine) 
  {
		Camera.main.SendMessage("SetTarget", this.transform);
		GUIRadar.mycar = this.transform;
		(GetComponent("NetworkRigidbody") as MonoBehaviour).enabled = false;
		GetComponent<NetworkView>().RPC("ChangeColor",RPCMode.Others, GUISettingss.selectCar,GUISettingss.selectedColor);
  	   
	
	
	  
  }else{
  
  	this.name = "CarRemote";
	GetComponent<Car>().SetEnableUserInput(false);
	(GetComponent("NetworkRigidbody") as MonoBehaviour).enabled = true;
	GUIRadar.othercar = this.transform;
  
  }
  
 
  
  
  
 }
 
	
	
	void Start () {
		
		
		// Outside the Splash scene, a "RESTART" state re-targets the camera and radar, sets the
		// state to "STARTED" and clears loading.
		if(Application.loadedLevelName !=  "Splash"){
			if(GUINavegation.gamestate  ==  "RESTART" ){
				
				Camera.main.SendMessage("SetTarget", this.transform);
				
				
				
				GUIRadar.mycar = this.transform;
				GUINavegation.gamestate = "STARTED";
				GUINavegation.loading = false;
				
			}
		}
	}  
  	
	[RPC]
  	IEnumerator ChangeColor(int tCar, int tColor){
  
  	Color theColor;
	// A color index of 8 or more ends the coroutine with no change.
	if(tColor < 8)
		theColor= CarSpawnPrefab.theColors[tColor];
	else 
		yield break;
	
	Texture2D carTexture = CarSpawnPrefab.carTextures[tCar];
	Texture2D mask = CarSpawnPrefab.masks[tCar]; 

	float w = carTexture.width;
	float h = carTexture.height;
	Color[] theMask = mask.GetPixels(0);
	
	int i;
	int j;
	Color[] theText;
	// A car model other than the local player's is recolored by editing its shared texture in
	// place; the local model instead gets a fresh copy, so the player's own car keeps its color.
	if(GUISettingss.selectCar != tCar){
			
			theText = carTexture.GetPixels(0);
		for(i = 0   ; i < w; i ++){
			for( j = 0   ; j < h; j ++){
			// Each channel becomes texture*mask + color*(1-mask), clamped to 0..1: mask 1 keeps
			// the texture and mask 0 gives the color, while texture 0.8 with mask 0.5 and color
			// 0.2 gives 0.5.
			theText[i*(int)w + j].r = Mathf.Clamp( theText[i*(int)w + j].r * theMask[i*(int)w + j].r + theColor.r * (1-theMask[i*(int)w + j].r),0,1);
			theText[i*(int)w + j].g = Mathf.Clamp( theText[i*(int)w + j].g * theMask[i*(int)w + j].g + theColor.g * (1-theMask[i*(int)w + j].g),0,1);
			theText[i*(int)w + j].b = Mathf.Clamp( theText[i*(int)w + j].b * theMask[i*(int)w + j].b + theColor.b * (1-theMask[i*(int)w + j].b),0,1);
				
			}
		}
		carTexture.SetPixels(theText, 0);
  		carTexture.Apply();
	}else{
			GameObject remoteCar = GameObject.Find("CarRemote");
			// Polls once per frame until an object named "CarRemote" exists.
			while(!remoteCar){
				yield return null;
				remoteCar = GameObject.Find("CarRemote");
			}
			Transform carroceria = remoteCar.transform.Find("Carroceria");
			if(carroceria){
				Texture2D NewText = new Texture2D(1024,1024);
				NewText.SetPixels(CarSpawnPrefab.carTextures[tCar].GetPixels(0),0);
       		 	NewText.Apply();
				
				
			
				MeshRenderer meshRend = carroceria.GetComponentInChildren<MeshRenderer>();
          		meshRend.material.mainTexture = NewText;
				theText = NewText.GetPixels(0);
			
			
			
		for(i = 0   ; i < w; i ++){
			for( j = 0   ; j < h; j ++){
				
			theText[i*(int)w + j].r = Mathf.Clamp( theText[i*(int)w + j].r * theMask[i*(int)w + j].r + theColor.r * (1-theMask[i*(int)w + j].r),0,1);
			theText[i*(int)w + j].g = Mathf.Clamp( theText[i*(int)w + j].g * theMask[i*(int)w + j].g + theColor.g * (1-theMask[i*(int)w + j].g),0,1);
			theText[i*(int)w + j].b = Mathf.Clamp( theText[i*(int)w + j].b * theMask[i*(int)w + j].b + theColor.b * (1-theMask[i*(int)w + j].b),0,1);
				
			}
		}
		
					
    		
			NewText.SetPixels(theText, 0);
  			NewText.Apply();
			}
		}
}
	
	
}
