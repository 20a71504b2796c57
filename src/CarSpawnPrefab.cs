/*
 * Spawns the player's car at this marker, adds a computer car beside it in AI mode, and tints the
 * chosen car's texture. Online games spawn through Network.Instantiate once the level has
 * network-loaded. Offline games wait in Update until ModifyTerrain.islandcreated is set. The
 * public static carcreated flag gates spawning, and altcreated stops Update from starting the
 * coroutine again during the second before the coroutine sets carcreated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class CarSpawnPrefab : MonoBehaviour
{
	public Transform[] playerPrefab;// the object you want to spawn
	public Transform[] computerPrefab;// the object you want to spawn
	[System.NonSerialized]
	public static bool carcreated;
	public Texture2D splatMap;
	public float dist = 4.0f;
	bool altcreated;
	[System.NonSerialized]
	public static bool firstrun = true;
	[System.NonSerialized]
	public static Texture2D [] carTextures;
	[System.NonSerialized]
	public static Texture2D [] masks;
	[System.NonSerialized]
	public static Color [] theColors;

	public void OnNetworkLoadedLevel ()
	{
		Vector3 pos = new Vector3();
		// The server spawns on the marker itself, and a client spawns dist units to the marker's
		// left, so the two networked cars sit side by side.
		if (GUIQuabetix.server)
			pos = transform.position;      																	
		else
			pos = transform.TransformPoint(Vector3.left * dist);

		if(GUISettingss.selectionGame > 1)//if selected online game
		{
			Transform obj = (Transform) Network.Instantiate(playerPrefab[GUISettingss.selectCar] , pos, transform.rotation,0 );// pass the pos, rotation and network group 0
			obj.name = "Car";
			// Only selectedColor values below 8 recolour the texture, and they index theColors.
			if(GUISettingss.selectedColor < 8 )ChangeColor();
			carcreated = true;
			GUINavegation.gamestate = "STARTEDONLINE";

			Wheel.splatMap = splatMap;
		}
	}

	public void Start() 
	{
		// carcreated is static and keeps its value across scene reloads, so it is cleared on every
		// Start.
		carcreated = false;
		altcreated = false;
		if (GUISettingss.countercourse){
			// Counter-course turns the marker around and shifts it dist to the right before any
			// car is placed from it.
			transform.Rotate(Vector3.up * 180);
			transform.Translate(Vector3.right * dist);
		}
		if (GUINavegation.gamestate == "RESTART" && GUISettingss.selectionGame > 1)
			StartCoroutine(InstantiateCar());
	}
	public IEnumerator  InstantiateCar (){
		Transform mycar =  Instantiate(playerPrefab[GUISettingss.selectCar], transform.position ,  transform.rotation);	
		mycar.name = "Car";
		if(GUISettingss.selectedColor < 8 )ChangeColor();
		if (GUISettingss.selectionMode == 1){
			Vector3 pos = transform.TransformPoint(Vector3.left * dist);	
			Transform compcar;
			if (GUISettingss.sameCar)
				compcar =  Instantiate(computerPrefab[GUISettingss.selectCar], pos,  transform.rotation);	
			else
			{
				// The integer Random.Range excludes its upper bound, so randomcar runs from 0 to
				// Car.Length-1 and computerPrefab needs at least that many entries.
				int randomcar = Random.Range(0,GUISettingss.Car.Length);
				compcar =  Instantiate(computerPrefab[randomcar], pos,  transform.rotation);	
			}
			compcar.name = "CarAI";
			GUIRadar.othercar = compcar;
		}
			
		
		Wheel.splatMap = splatMap;

		// The two half-second waits give the car a second to settle before the water check, with
		// the sound played between them.
		yield return new WaitForSeconds(0.5f);
		GetComponent<AudioSource>().Play();
		yield return new WaitForSeconds(0.5f);

		GameObject car = GameObject.Find("Car");
		// A car that ends up below the water level is moved back to the marker with its motion
		// zeroed.
		if (!(car.transform.position.y >= UnderwaterEffects.waterLevel)){
			car.transform.position = transform.position;
			car.transform.rotation = transform.rotation;
			car.GetComponent<Rigidbody>().velocity = new  Vector3(0,0,0);
			car.GetComponent<Rigidbody>().angularVelocity = new Vector3(0,0,0);
		}
		carcreated = true;
	}
	public void Update (){
		// A selectionGame value below 2 means an offline game.
		if (!carcreated && !altcreated && GUISettingss.selectionGame < 2 && ModifyTerrain.islandcreated){// if Test Drive mode and not yet instantiate car, then create the car
			if (GUISettingss.selectionMode == 2){//sem AI
				Vector3 pos = new Vector3();
				if (GUIQuabetix.server)
					pos = transform.position;      																	
				else
					pos = transform.TransformPoint(Vector3.left * dist);


				Transform obj = (Transform) Network.Instantiate(playerPrefab[GUISettingss.selectCar] , pos, transform.rotation,0 );// pass the pos, rotation and network group 0
				obj.name = "Car";
				if(GUISettingss.selectedColor < 8 )ChangeColor();
				carcreated = true;
				GUINavegation.gamestate = "STARTEDONLINE";
				
				Wheel.splatMap = splatMap;

			}
			else // com AI
			{
				StartCoroutine(InstantiateCar());
				altcreated = true;
			}
		}
	}
	
	public void ChangeColor()
	{
		Texture2D tex = carTextures[GUISettingss.selectCar];
		Texture2D mask = masks[GUISettingss.selectCar];
		Color theColor = theColors[GUISettingss.selectedColor];

		int width = tex.width;
		int height= tex.height;
		Color[] tex_pixels = tex.GetPixels(0);
		Color[] mask_pixels = mask.GetPixels(0);
		for(int i=0;i<width;i++)
		{
			for(int j=0;j<height;j++)
			{
				// Each channel blends to tex*mask + colour*(1-mask). For example, tex 0.8, mask
				// 0.25 and colour 1 give 0.2 + 0.75 = 0.95. A mask of 1 keeps the original value,
				// and 0 gives the pure colour.
				tex_pixels[(j*width)+i].r = Mathf.Clamp(tex_pixels[(j*width)+i].r * mask_pixels[(j*width)+i].r + theColor.r * (1-mask_pixels[(j*width)+i].r),0,1f);
				tex_pixels[(j*width)+i].g = Mathf.Clamp(tex_pixels[(j*width)+i].g * mask_pixels[(j*width)+i].g + theColor.g * (1-mask_pixels[(j*width)+i].g),0,1f);
				tex_pixels[(j*width)+i].b = Mathf.Clamp(tex_pixels[(j*width)+i].b * mask_pixels[(j*width)+i].b + theColor.b * (1-mask_pixels[(j*width)+i].b),0,1f);
			}
		}
		// SetPixels only changes the CPU copy, and Apply uploads the change so it renders.
		tex.SetPixels(tex_pixels,0);
		tex.Apply();
	}

	public IEnumerator OnPlayerDisconnected(NetworkPlayer player) 
	{
		Network.RemoveRPCs (player, 0);
		Network.DestroyPlayerObjects (player);
		GUINavegation.chatLog = GUINavegation.chatLog + "\nGame terminated by " + GUIQuabetix.opponent + "\nDisconnecting...";
		GUINavegation.showchat=true;
		// The two-second pause keeps the chat message visible before the game stops.
		yield return new WaitForSeconds (2);
		GUINavegation.StopGame ();
	}
}
