/*
 * Each frame sets this object's audio pitch from the car's rigidbody speed, 0.5 plus speed over 30
 * so 15 gives 1.0, leaving it unchanged at speed 1 or below. Under speed 2 both smoke emitters run
 * and the car is lifted 0.015 at most every 0.1 seconds; otherwise smoke stops.
 */
using UnityEngine;

[System.Serializable]
public class WindSound : MonoBehaviour {
	
    public GameObject car;

    //bugfix2.02 NEW smoke emiter
    public ParticleEmitter leftsmoke;
    public ParticleEmitter rightsmoke;
    private float nextrev;

	public virtual void Start () {
	    nextrev = Time.time;
	}//end function	
	
	public virtual void Update () 
	{
		float vel = car.GetComponent<Rigidbody>().velocity.magnitude;
		
		if(vel > 1)
		  GetComponent<AudioSource>().pitch = 0.5f + (vel / 30);//bugfix2.05
		
		if(vel < 2)//bugfix2.05 NEW smoke emiter
		{
		    leftsmoke.emit = true;
		    rightsmoke.emit = true;
		    
		    if((Time.time - nextrev) > 0.1f)
		    {
				Vector3 l_vec = car.transform.position;
				l_vec.y = car.transform.position.y + 0.015f;
				car.transform.position = l_vec;
				nextrev = Time.time;
		    }
	    }
	    else
	    {
		    leftsmoke.emit = false;
		    rightsmoke.emit = false;
	    }
	}//end function
	
	public virtual void Main () {
	}//end function	
}//end class
