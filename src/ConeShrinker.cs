/*
 * Flattens a cone when an object on layer 9 hits it and spins it while flattened. Once that object
 * is destroyed or more than 10 units away, the cone grows back to a 0.3 scale on x and z.
 */
using UnityEngine;

public class ConeShrinker : MonoBehaviour 
{
	private float thetime;
	public bool shrinked = false;
	private GameObject thecar;
	
	void OnCollisionEnter (Collision collision) {
		if (collision.gameObject.layer == 9)
		{
			this.transform.localScale = new Vector3(this.transform.localScale.x, this.transform.localScale.y, 0.06f);
			this.transform.localScale = new Vector3(0.4f, this.transform.localScale.y, this.transform.localScale.z);
			shrinked = true;
			thecar = collision.gameObject;
		}
	}
	
	void Update()
	{
		if(shrinked == true)
		{
			// Forces the x angular velocity to 0.5 each frame while flattened, keeping y and z.
			this.GetComponent<Rigidbody>().angularVelocity = new Vector3(0.5f, this.GetComponent<Rigidbody>().angularVelocity.y, this.GetComponent<Rigidbody>().angularVelocity.z);
		}

		if (shrinked && (!thecar || (thecar.transform.position - this.transform.position).magnitude > 10.0f))
		{
			this.transform.localScale = new Vector3(this.transform.localScale.x, this.transform.localScale.y, Mathf.Lerp(this.transform.localScale.z, 0.3f, Time.deltaTime));
			this.transform.localScale = new Vector3(Mathf.Lerp(this.transform.localScale.x, 0.3f, Time.deltaTime), this.transform.localScale.y, this.transform.localScale.z);
			// Lerp only approaches 0.3, so the 0.295 threshold ends the restore with a snap; from
			// z 0.06 at a steady frame rate this takes about four seconds.
			if(this.transform.localScale.z > 0.295f)
			{
				this.transform.localScale = new Vector3(this.transform.localScale.x, this.transform.localScale.y, 0.3f);
				this.transform.localScale = new Vector3(0.3f, this.transform.localScale.y, this.transform.localScale.z);
				shrinked = false;
			}
		}
	}
	
}
