using UnityEngine;

/// <summary>
/// The on-screen wheel (Camera/DrivingWheel) for mouse driving. Clicking it grabs it; while
/// grabbed, the mouse's sideways travel from the grab point steers (range pixels to full lock)
/// and turns the wheel, the left button held accelerates and the right one brakes. Letting a
/// button go clears its input; CameraControl lets go of the wheel.
/// </summary>
[System.Serializable]
public class DrivingWheelControl : MonoBehaviour
{
	[System.NonSerialized]
	public static float mouseSteeringInput;
	[System.NonSerialized]
	public static float mouseAccelInput;
	[System.NonSerialized]
	public static float mouseBrakeInput;
	[System.NonSerialized]
	public static bool grabbed;
	public float range = 200;
	public float maxAngle = 90;
	private float grabX;
	private Quaternion startRotation;

	public virtual void Start()
	{
		startRotation = transform.localRotation;
	}

	public virtual void OnMouseDown()
	{
		if (grabbed) return;
		grabbed = true;
		grabX = Input.mousePosition.x;
	}

	public virtual void OnMouseUp()
	{
		mouseAccelInput = 0;
	}

	public virtual void Update()
	{
		if (grabbed)
		{
			mouseSteeringInput = Mathf.Clamp((Input.mousePosition.x - grabX) / range, -1, 1);
			mouseAccelInput = Input.GetMouseButton(0) ? 1 : 0;
			mouseBrakeInput = Input.GetMouseButton(1) ? 1 : 0;
		}
		else
		{
			mouseAccelInput = 0;
			mouseBrakeInput = 0;
		}
		// Right is clockwise as the driver sees the wheel.
		transform.localRotation = startRotation * Quaternion.Euler(0, 0, -mouseSteeringInput * maxAngle);
	}

	public virtual void OnDisable()
	{
		// A hidden wheel (look back, top view, mouse driving off) holds no pedal down.
		mouseAccelInput = 0;
		mouseBrakeInput = 0;
	}
}
