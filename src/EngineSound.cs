/*
 * Drives a layered engine sound from the car's motor speed by blending eight sources named for
 * engine rates. Start mutes them all, applies the global effects volume and launches waitStart.
 * Once that delay ends, Update maps Car.motorSpeed on the same GameObject to a rate and finds the
 * band the rate falls in. Exactly one band block runs per frame: it crossfades the two adjacent
 * sources, pitch-shifts them toward the rate and zeroes the rest.
 */
using System;
using UnityEngine;

[Serializable]
public class EngineSound : MonoBehaviour
{
	public AudioSource audioIdle;

	public AudioSource audio1k;

	public AudioSource audio2k;

	public AudioSource audio4k;

	public AudioSource audio6k;

	public AudioSource audio8k;

	public AudioSource audio10k;

	public AudioSource audio12k;

	public float acelerador = 700f;

	/// <summary>
	/// Set by waitStart. Until then Update returns early and every source stays muted.
	/// </summary>
	private bool start;

	public virtual void Start()
	{
		audioIdle.volume = 0f;
		audio1k.volume = 0f;
		audio2k.volume = 0f;
		audio4k.volume = 0f;
		audio6k.volume = 0f;
		audio8k.volume = 0f;
		audio10k.volume = 0f;
		audio12k.volume = 0f;
		StartCoroutine(waitStart());
		acelerador = 700f;
		// AudioListener.volume is global, so this scales every sound in the scene, not just the
		// engine.
		AudioListener.volume = GUISettingss.volumeFX;
	}

	public virtual void Update()
	{
		if (!start)
		{
			return;
		}
		// Linear map from motor speed to rate: at speed 0 it gives 461.5 * 10000 / 7100 = 650, and
		// it reaches 12000 near speed 118. Abs makes reverse sound the same as forward.
		acelerador = (68.125f * Mathf.Abs(transform.GetComponent<Car>().motorSpeed) + 461.5f) * 10000f / 7100f;
		if (!(acelerador >= 1000f))
		{
			// Idle and 1k crossfade over 700–1000: at 850 each gets volume 0.5, with pitches 1.21
			// and 0.85. At 650 the formulas give about 1.17 and -0.17.
			audioIdle.volume = -0.0033333334f * acelerador + 3.3333333f;
			audioIdle.pitch = acelerador / 700f;
			audio1k.volume = 0.0033333334f * acelerador - 2.3333333f;
			audio1k.pitch = acelerador / 1000f;
			audio2k.volume = 0f;
			audio4k.volume = 0f;
			audio6k.volume = 0f;
			audio8k.volume = 0f;
			audio10k.volume = 0f;
			audio12k.volume = 0f;
		}
		// Band bounds are half-open, so only one block matches. In each band, pitch is the rate
		// over the source's own rate and volume splits linearly: at 1500 the 1k and 2k sources
		// each get 0.5, with pitches 1.5 and 0.75.
		if (!(acelerador < 1000f) && !(acelerador >= 2000f))
		{
			audioIdle.volume = 0f;
			audio1k.volume = (2000f - acelerador) / 1000f;
			audio1k.pitch = acelerador / 1000f;
			audio2k.volume = (acelerador - 1000f) / 1000f;
			audio2k.pitch = acelerador / 2000f;
			audio4k.volume = 0f;
			audio6k.volume = 0f;
			audio8k.volume = 0f;
			audio10k.volume = 0f;
			audio12k.volume = 0f;
		}
		if (!(acelerador < 2000f) && !(acelerador >= 4000f))
		{
			audioIdle.volume = 0f;
			audio1k.volume = 0f;
			audio2k.volume = (4000f - acelerador) / 2000f;
			audio2k.pitch = acelerador / 2000f;
			audio4k.volume = (acelerador - 2000f) / 2000f;
			audio4k.pitch = acelerador / 4000f;
			audio6k.volume = 0f;
			audio8k.volume = 0f;
			audio10k.volume = 0f;
			audio12k.volume = 0f;
		}
		if (!(acelerador < 4000f) && !(acelerador >= 6000f))
		{
			audioIdle.volume = 0f;
			audio1k.volume = 0f;
			audio2k.volume = 0f;
			audio4k.volume = (6000f - acelerador) / 2000f;
			audio4k.pitch = acelerador / 4000f;
			audio6k.volume = (acelerador - 4000f) / 2000f;
			audio6k.pitch = acelerador / 6000f;
			audio8k.volume = 0f;
			audio10k.volume = 0f;
			audio12k.volume = 0f;
		}
		if (!(acelerador < 6000f) && !(acelerador >= 8000f))
		{
			audioIdle.volume = 0f;
			audio1k.volume = 0f;
			audio2k.volume = 0f;
			audio4k.volume = 0f;
			audio6k.volume = (8000f - acelerador) / 2000f;
			audio6k.pitch = acelerador / 6000f;
			audio8k.volume = (acelerador - 6000f) / 2000f;
			audio8k.pitch = acelerador / 8000f;
			audio10k.volume = 0f;
			audio12k.volume = 0f;
		}
		if (!(acelerador < 8000f) && !(acelerador >= 10000f))
		{
			audioIdle.volume = 0f;
			audio1k.volume = 0f;
			audio2k.volume = 0f;
			audio4k.volume = 0f;
			audio6k.volume = 0f;
			audio8k.volume = (10000f - acelerador) / 2000f;
			audio8k.pitch = acelerador / 8000f;
			audio10k.volume = (acelerador - 8000f) / 2000f;
			audio10k.pitch = acelerador / 10000f;
			audio12k.volume = 0f;
		}
		if (!(acelerador < 10000f) && !(acelerador >= 12000f))
		{
			audioIdle.volume = 0f;
			audio1k.volume = 0f;
			audio2k.volume = 0f;
			audio4k.volume = 0f;
			audio6k.volume = 0f;
			audio8k.volume = 0f;
			audio10k.volume = (12000f - acelerador) / 2000f;
			audio10k.pitch = acelerador / 10000f;
			audio12k.volume = (acelerador - 10000f) / 2000f;
			audio12k.pitch = acelerador / 12000f;
		}
		if (!(acelerador < 12000f))
		{
			audioIdle.volume = 0f;
			audio1k.volume = 0f;
			audio2k.volume = 0f;
			audio4k.volume = 0f;
			audio6k.volume = 0f;
			audio8k.volume = 0f;
			audio10k.volume = 0f;
			// Keeps the 10000–12000 ramp, so volume is 1 at 12000 and exceeds 1 beyond it.
			audio12k.volume = (acelerador - 10000f) / 2000f;
			audio12k.pitch = acelerador / 12000f;
		}
	}

	public virtual System.Collections.IEnumerator waitStart()
	{
		// Holds the sound muted for 1.28 s after Start.
		yield return new WaitForSeconds(1.28f);
		start = true;
	}
}
