/*
 * Each frame, shows the car's Rigidbody speed in this object's GUIText, turned into text by adding
 * an empty string.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class SpeedScript : MonoBehaviour
{
	public GameObject car;

	private bool reached;

	public virtual void Update()
	{
		float vel = car.GetComponent<Rigidbody>().velocity.magnitude;
		GetComponent<GUIText>().text = RuntimeServices.op_Addition(vel, string.Empty);
	}
}
