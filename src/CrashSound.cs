/*
 * Plays the car crash sound once per collision when the relative speed exceeds 10 and that sound
 * isn't already playing. Volume scales with impact speed and pitch is random. The multiplier
 * depends on what was hit, and the final car volume is capped at 0.5.
 */
using UnityEngine;

[System.Serializable]
public class CrashSound : MonoBehaviour
{
	public GameObject carsound ;
	public GameObject conesound ;

	public void  OnCollisionEnter ( Collision collision  ){
		if(!carsound.GetComponent<AudioSource>().isPlaying){
			if(collision.relativeVelocity.magnitude > 10){
				// normal
				carsound.GetComponent<AudioSource>().volume = collision.relativeVelocity.magnitude * 0.02f;
				carsound.GetComponent<AudioSource>().pitch = Random.Range(0.5f,1.5f);

				// terrain
				if(collision.gameObject.name == "Terrain"){
					 // For terrain, a 10-unit downward raycast from the first contact keeps the
					 // 0.02 factor only if terrain lies below. Otherwise the quieter 0.005 factor
					 // applies. For example, speed 40 gives 0.8, capped to 0.5, or 0.2.
					 ContactPoint Ctemp = collision.contacts[0];
                     RaycastHit hit = new RaycastHit();
					if (Physics.Raycast( Ctemp.point, Vector3.down, out hit, 10) && hit.collider.gameObject.name == "Terrain"){
						carsound.GetComponent<AudioSource>().volume = collision.relativeVelocity.magnitude * 0.02f;
					}
					else{
						carsound.GetComponent<AudioSource>().volume = collision.relativeVelocity.magnitude * 0.005f;
						carsound.GetComponent<AudioSource>().pitch = Random.Range(0.4f,1.0f);
					}
				}
                // Hitting the road always uses the quiet factor and lower pitch range.
                if (collision.gameObject.name == "road")
                {
                    carsound.GetComponent<AudioSource>().volume = collision.relativeVelocity.magnitude * 0.005f;
                    carsound.GetComponent<AudioSource>().pitch = Random.Range(0.4f, 1.0f);
                }

				// cone
				if(collision.gameObject.name == "Cone")conesound.GetComponent<AudioSource>().volume = collision.relativeVelocity.magnitude * 0.03f;
				
				// maxvolume
				if(carsound.GetComponent<AudioSource>().volume > 0.5f)carsound.GetComponent<AudioSource>().volume = 0.5f;
				
				carsound.GetComponent<AudioSource>().Play();
			}
		}
	}
	
	public void  Main (){}
}
