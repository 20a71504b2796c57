/*
 * Flies the camera along a four-point iTween spline while it looks at a target until time2
 * seconds, adding new points as it goes. After that it frees the physics of the cubes and games
 * children once, then eases the camera toward a fixed pose and the target toward gameLogo.
 */
using UnityEngine;

public class RandomCamera : MonoBehaviour {
	
	public float speed = 2;
	public Transform _target; 
	public Transform quabetixLogo; 
	public Transform gameLogo;
	/// <summary>
	/// Before time1, RandomPoint returns random points; time2 ends the flight.
	/// </summary>
	float time1 = 2; 
	float time2 = 4; 
	Transform[] markers = new Transform[4]; 
	 Vector3[] path = new Vector3[4]; 
     float fraction; 

     float _speed; 
	float boundary = 2/3.0f; 
	bool godown = false; 
	
	public Transform quabetix; 
	public Transform cubes; 
	public Transform games; 
	
	
	
	void Start () {
		
		for (int i = 0; i < path.Length; i++) { 
			
		
			
			// The path has four points, so each one starts at the same fixed point.
			if(i<10) path[i] = new Vector3(0,1.48f,-1); 
			else path[i] = RandomPoint(); 

		  GameObject g = new GameObject (); 
		  g.transform.localScale = new Vector3(0.2f,0.2f,0.2f); 
		  g.transform.position = path[i]; 
		  markers[i] = g.transform; 
		} 

		_speed = speed / GetPathLength(); 
		
		_target.position = quabetixLogo.position; 
		
		
		
	}
	
	// Update is called once per frame
	void Update () {
	
		
			if(Time.time < time2 ){ 
				transform.position = iTween.PointOnPath(path, fraction); 
				transform.LookAt(  _target); 

				// _speed is speed divided by path length, so speed 2 on a 4-unit path adds 0.5 to
				// fraction per second.
				fraction += Time.deltaTime * _speed; 
				// Past two thirds the window slides: the current position becomes path[1], and
				// fraction 1/3, which PointOnPath maps to path[1], keeps the camera where it is.
				if (fraction > boundary) { 
						path[0] =path[1] ; 
						path[1] = transform.position; 
						path[2] = path[3]; 
						path[3] = RandomPoint();
						fraction = 1/3.0f; 
				 
						_speed = speed / GetPathLength(); 
					
						SetMarkers(); 
				}
			} else{ 
				
				if(!godown){ 
					foreach(Transform c in cubes){
						c.GetComponent<Rigidbody>().isKinematic = false;
						c.GetComponent<Rigidbody>().WakeUp();
						c.GetComponent<Rigidbody>().angularVelocity = Random.onUnitSphere * 1;	
						
					}
					
					foreach(Transform c in games){
						c.GetComponent<Rigidbody>().isKinematic = false;
						c.GetComponent<Rigidbody>().WakeUp();
						c.GetComponent<Rigidbody>().angularVelocity = Random.onUnitSphere * 1;	
						
					}
					
					godown  = true;
					
					 
		
				}
				
			}
			
			if(godown){ 
		
				// Lerping by deltaTime*2 each frame closes part of the remaining gap, so the
				// motion eases in rather than moving at a fixed speed.
				_target.position = Vector3.Lerp(_target.position, gameLogo.position, Time.deltaTime*2 );

			
				transform.position = Vector3.Lerp(transform.position,new Vector3(0,0.48f,-1.5f), Time.deltaTime*2);
				transform.LookAt( _target);
				
			}
		
	}
	
	
	public void SetMarkers() { 
	for (int i = 0; i < markers.Length; i++) { 
	  markers[i].position = path[i]; 
	} 

}

public float GetPathLength() { 
	float _length = 0; 
	for (int i = 1; i < path.Length; i++) { 
	  _length += Vector3.Distance(path[i-1], path[i]); 
	} 
	return _length; 
}

	public Vector3 RandomPoint(){ 
		
		
		if(Time.time < time1 ){ 
			 float xx =    Random.Range (-0.5f, 0.5f); 
         	 float yy =  1.48f +     Random.Range (-0.3f, 0.3f); 
        	 float z =     Random.Range (-0.3f, -1);  
			

			return new Vector3(xx,yy,z);
		} 
		else{ 
			
			return new Vector3(0,0,-1);
			
			
		} 
	}
}
