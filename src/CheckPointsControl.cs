/*
 * Tracks race progress for the player and one opponent through numbered checkpoint triggers and
 * derives the player's place from it. A checkpoint advances the shared static counters only when
 * it is the next one expected: in forward order, or on counter course in reverse from
 * GUITimer.lastCP. The checkpoint that is the player's next target computes the gap between the
 * cars and the place string each frame. Every instance mirrors the statics into its public
 * instance fields.
 */
using UnityEngine;
using System;


public class CheckPointsControl : MonoBehaviour 
{
	public int mynumber = 0;
	/// <summary>
	/// Number of checkpoints the player has passed in order, shared by all instances.
	/// </summary>
	[NonSerialized]
	public static int currentnumber = 0;
	[NonSerialized]
	public static int opponentnumber = 0;
	public GameObject myCar;
	public GameObject opCar;
	[NonSerialized]
	public static float thedistance = 0.0f;
	public int currentnumberdummy;
	public int opponentnumberdummy;
	public string mypositiondummy;
	public float thedistancedummy;
	[NonSerialized]
	public static string myposition = "1St";

	
	void Start()
	{
		// Every checkpoint resets the shared counters when it starts.
		currentnumber = 0;
		opponentnumber = 0;
        FindCars();
	}
	
	void OnTriggerEnter(Collider other)
	{
	if(other.transform.root.name == "Car")
		{
			OneFaceReflection.updatecm = true;
			if(GUISettingss.countercourse == false)
			{
				if (currentnumber == mynumber) 
				{
					currentnumber += 1;
					this.GetComponent<AudioSource>().Play();
					this.GetComponent<Renderer>().enabled = false;
				}
			}
			else
			{
				// Reverse order: with lastCP 10, checkpoint 10 counts first, when currentnumber is
				// 0, then 9, and so on; touching any other checkpoint does nothing, so repeats and
				// skips are ignored.
				if (currentnumber == GUITimer.lastCP - mynumber) 
				{
					currentnumber += 1;
					this.GetComponent<AudioSource>().Play();
					this.GetComponent<Renderer>().enabled = false;
				}
			}
		}
		
		if(other.transform.root.name == "CarRemote" || other.transform.root.name == "CarAI")
		{
			if(GUISettingss.countercourse == false)
			{
				if (opponentnumber == mynumber) 
					opponentnumber += 1;
			}
			else
			{
                if (opponentnumber == GUITimer.lastCP - mynumber) 
					opponentnumber += 1;
			}
		}

	}
	
	void Update()
	{
    	if(myCar && opCar)
    	{
			// Only the player's next expected checkpoint passes this test, so the tie-break below
			// measures distance to that checkpoint; selectionMode 0 skips ranking.
			if((GUISettingss.selectionMode != 0) && ((GUISettingss.countercourse == false && mynumber == currentnumber) || (GUISettingss.countercourse == true && currentnumber == GUITimer.lastCP - mynumber)))
    		{
				Vector3 cp = transform.position;
				Vector3 myCarpos = myCar.transform.position;
				Vector3 opCarpos = opCar.transform.position;
    			thedistance = (opCarpos - myCarpos).magnitude;
    			if (currentnumber > opponentnumber)
					myposition = "1St";
    			if(currentnumber < opponentnumber)
					myposition = "2nd";
        		// On equal counts, whoever is closer to the next checkpoint leads; an exact
        		// distance tie gives 2nd.
        		if (currentnumber == opponentnumber)
    			{
    				if((cp - myCarpos).magnitude < (cp - opCarpos).magnitude)
    					myposition = "1St";
    				else
    					myposition = "2nd";
    			}
			}
    	}
    	else
            FindCars();
    	currentnumberdummy = currentnumber;
    	opponentnumberdummy = opponentnumber;
    	mypositiondummy = myposition;
    	thedistancedummy = thedistance;
	}
    
    void FindCars()
    {
        // opCar stays null for selectionMode values other than 1 and 2, so Update keeps calling
        // this every frame.
        if(!myCar)
			myCar = GameObject.Find("Car");
		if(GUISettingss.selectionMode == 1)
			opCar = GameObject.Find("CarAI");
		if(GUISettingss.selectionMode == 2)
			opCar = GameObject.Find("CarRemote");
    }
}
