using UnityEngine;

/// <summary>
/// The race scene's water level and its one-shot sounds: the passing clip when the player takes
/// the lead (GUIRadar raises passing), and the splash when the player's car comes down into the
/// water after flying (Car raises carflying while no wheel touches the ground).
/// </summary>
[System.Serializable]
public class UnderwaterEffects : MonoBehaviour
{
	[System.NonSerialized]
	public static float waterLevel;
	[System.NonSerialized]
	public static bool passing;
	[System.NonSerialized]
	public static bool carflying;
	public float sceneWaterLevel;
	public AudioClip passingClip;
	public AudioClip splashClip;
	private bool wasflying;

	public virtual void Awake()
	{
		// Wheels and the car spawner read the level in their Start.
		waterLevel = sceneWaterLevel;
		passing = false;
		carflying = false;
	}

	public virtual void Update()
	{
		if (passing)
		{
			passing = false;
			GetComponent<AudioSource>().PlayOneShot(passingClip);
		}
		if (carflying) wasflying = true;
		if (wasflying && GUIRadar.mycar)
		{
			if (GUIRadar.mycar.position.y < waterLevel)
			{
				wasflying = false;
				GetComponent<AudioSource>().PlayOneShot(splashClip);
			}
			else if (!carflying) wasflying = false;
		}
	}
}
