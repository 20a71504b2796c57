/*
 * Endless coroutine that waits loopLength each pass and, while playornot is set, plays the
 * source's clip once at random volume 0.1 to 0.3 and pitch 0.8 to 1.2; Wheel sets both fields.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Wloop : MonoBehaviour {
    public bool playornot;
    public float loopLength = 0.2f;

	public virtual IEnumerator Start () {
		while(true)
		{
		    if(playornot)
		    {
				yield return new WaitForSeconds(loopLength);
				GetComponent<AudioSource>().volume = Random.Range(0.1f,0.3f);
				GetComponent<AudioSource>().pitch = Random.Range(0.8f,1.2f);
				GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
	        }
	        else
			  yield return new WaitForSeconds(loopLength);
		}
	}//end function
}//end class
