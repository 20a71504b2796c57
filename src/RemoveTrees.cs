using UnityEngine;

public class RemoveTrees : MonoBehaviour 
{
	public Terrain thisTerrain;
	
	void Start () 
	{
		//If platform is Android or iOS, delete all trees
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// Assigning an empty array removes every tree.
			TreeInstance[] trees = new TreeInstance[0];
		    thisTerrain.terrainData.treeInstances = trees;
			
			//Refresh the terrain so the removed trees disappear
			float[,] height = thisTerrain.terrainData.GetHeights(0,0,0,0);
      		thisTerrain.terrainData.SetHeights(0,0,height);
	
			thisTerrain.Flush();
		}
	}
}
