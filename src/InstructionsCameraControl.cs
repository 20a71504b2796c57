/*
 * Orbits the camera around target at the distance it starts at, driven by mouse drag with the
 * right button or left Alt and by the arrow keys. The public static x and y hold yaw and pitch and
 * are clamped each frame. The pose is rebuilt only when they change.
 */
using UnityEngine;
using System;

public class InstructionsCameraControl : MonoBehaviour 
{
	public Transform target;
	private float distance;
	[NonSerialized]
	public static float x = 0.0f;
	[NonSerialized]
	public static float y = 0.0f;
	private float prevx;
	private float prevy;
	private float prevd;

	void Start ()
	{
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		distance = Vector3.Distance(transform.position, target.position);
		prevd = distance;
		transform.LookAt(target);
	}

	void LateUpdate () 
	{
		// Mouse motion is scaled by 6 for yaw and 4 for pitch, while arrow keys add 1 degree per
		// frame.
		if (Input.GetMouseButton(1) || Input.GetKey("left alt")) 
		{
			x -= Input.GetAxis("Mouse X") * 6;
			y += Input.GetAxis("Mouse Y") * 4;
		}

		if(Input.GetKey("up")) 
			y += 1;
		if(Input.GetKey("down")) 
			y -= 1;
		if(Input.GetKey("left")) 
			x += 1;
		if(Input.GetKey("right")) 
			x -= 1;

		y = ClampAngle(y, -15, 20);
		x = ClampAngle(x, -20, 20);

		// On the first frame, x = y = 0 matches the default prev values, so this is skipped and
		// the pose set in Start remains.
		if(distance != prevd || x != prevx || y != prevy)
		{
			Quaternion rotation = Quaternion.Euler(y, x, 0);
			
			// Places the camera distance behind the target along its view direction, e.g. x = y =
			// 0 with distance 5 puts it at the target minus 5 on z.
			Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
			
			transform.rotation = rotation;
			transform.position = position;
		}

		prevx = x;
		prevy = y;
		prevd = distance;
	}
	
	static public float ClampAngle(float angle, float min, float max)
	{
		// Wraps into -180..180 before clamping, e.g. 370 becomes 10 and 350 becomes -10.
		if (angle < -180)
			angle += 360;
		// Only one wrap is applied, e.g. 550 becomes 190 and then clamps to max.
		if (angle > 180)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
}
