/*
 * Serializable data record holding positions, a normal, an intensity and an index that starts at
 * -1.
 */
using System;
using UnityEngine;

[Serializable]
public class markSection
{
	public Vector3 pos;

	public Vector3 normal;

	public Vector3 posl;

	public Vector3 posr;

	public float intensity;

	public int lastIndex = -1;
}
