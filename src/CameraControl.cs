/*
 * Drives the main camera for the player's car through three numbered views plus a look-back view.
 * View 1 is a damped chase camera computed in LateUpdate. Views 2 and 3 and look-back copy the
 * pose of child transforms that SetTarget finds on the car. Update reads keyboard, controller and
 * static-flag input to change cameranumber, temcamera and height, and to show or hide the driving
 * wheel. LateUpdate then places the camera from that state, applying look-back last so it wins
 * over any view.
 */
using UnityEngine;
using System;


public class CameraControl : MonoBehaviour 
{
	public Transform target;
	/// <summary>
	/// Height above the target's origin that view 1 aims at and measures its offset from.
	/// </summary>
	public float targetHeight = 1.5f;	
	public float distance = 5.0f;
	public float height = 3.0f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
	/// <summary>
	/// Degrees added to the chase yaw per unit of the Steering axis; at 0, steering does not swing
	/// the camera.
	/// </summary>
	public float turnFromInput = 0.0f;
	/// <summary>
	/// Active view: 1 is the chase camera, 2 and 3 copy camera2 and camera3; Update cycles it 1, 2,
	/// 3, then back to 1.
	/// </summary>
	public int cameranumber = 1;
	public Transform camera2;
	public Transform camera3;
	public Transform cameraback;
	/// <summary>
	/// While true, LateUpdate puts the camera at cameraback whatever cameranumber is.
	/// </summary>
	public bool temcamera = false;
	/// <summary>
	/// Copy of the starting height, restored when the top view ends.
	/// </summary>
	private float tempheight = 3.0f;
	private GameObject drivingwheel;
	private bool mousedriving;
	/// <summary>
	/// View to return to after the top view, which forces view 1.
	/// </summary>
	private int prevcamera;
	private RaycastHit hit;
	private float prevHeight = 0.0f;
	private float wantedRotationAngle = 0.0f;
	private float wantedHeight = 0.0f;
	private float currentRotationAngle = 0.0f;
	private float newHeightDamping = 0.0f;
	private float currentHeight = 0.0f;
	private Quaternion currentRotation;
	private Vector3 pos;
	/// <summary>
	/// One-shot triggers matching the buttons; Update clears each after handling it, except
	/// topviewpressed, which Update never clears.
	/// </summary>
	[NonSerialized]
	public static bool togglecamera = false;
	[NonSerialized]
	public static bool topviewdown = false;
	[NonSerialized]
	public static bool topviewpressed = false;
	[NonSerialized]
	public static bool topviewup = false;
	[NonSerialized]
	public static bool lookbackdown = false;
	[NonSerialized]
	public static bool lookbackup = false;
	
	void Start ()
	{
		// GameObject.Find does not return inactive objects, so the wheel must be active when Start
		// runs; it is hidden right after on non-mobile.
		drivingwheel = GameObject.Find("Camera/DrivingWheel");
		if(!PlayIntroSound.isMobile)
			drivingwheel.SetActive(false);
		mousedriving = false;
		tempheight = height;
		if(PlayIntroSound.isMobile)
			Camera.main.farClipPlane = 1500.0f;
	}
	
    void Update()
    {
		if (Input.GetButtonDown ("Camera") || InputManager.GetButtonDown("B",1) || togglecamera) 
		{
			cameranumber++;
			if (cameranumber > 3) 
				cameranumber = 1;
			togglecamera = false;
		}

		if (Input.GetButtonDown ("LookBack") || InputManager.GetButtonDown("Y",1) || lookbackdown) 
		{
			temcamera = true;
			if(mousedriving)
				drivingwheel.SetActive(false);
			lookbackdown = false;
		}
		
		if (Input.GetButtonUp ("LookBack") || InputManager.GetButtonUp("Y",1) || lookbackup) 
		{
			temcamera = false;
			// LateUpdate replaces this pose in the same frame when view 2 is active or view 1 has
			// a target.
			transform.position = camera3.position;
			transform.rotation = camera3.rotation;
			if(mousedriving)
				drivingwheel.SetActive(true);
			lookbackup = false;
		}

		if (Input.GetButtonDown ("TopView") || InputManager.GetButtonDown("X2",1)  || topviewdown) 
		{
			// The 0.1 nudge makes height differ from tempheight, which the held-button block below
			// needs before it starts rising.
			height+= 0.1f;
			if(mousedriving)
				drivingwheel.SetActive(false);
			prevcamera = cameranumber;
			cameranumber = 1;
			topviewdown = false;
		}
		
		if (Input.GetAxis ("TopView") > 0.5f || InputManager.GetButton("X2",1) || topviewpressed) 
		{
			
			if(height != tempheight)
			{
				// Each frame height moves a deltaTime share of the way toward 250, e.g. from 3 at
				// 60 fps it gains about 4.1; once past 240 the top view ends by itself, restoring
				// height and the previous view.
				height = Mathf.Lerp(height, 250.0f, 1.0f * Time.deltaTime);
				if(height > 240.0f)
				{
					height = tempheight;
					if(mousedriving)
						drivingwheel.SetActive(true);
					cameranumber = prevcamera;
				}
			}
		}
		

		if (Input.GetButtonUp ("TopView") || InputManager.GetButtonUp("X2",1)  || topviewup) 
		{
			height = tempheight;
			if(mousedriving)
				drivingwheel.SetActive(true);
			cameranumber = prevcamera;
			topviewup = false;
		}

		// Toggles only while GUINavegation.showchat is false; turning it off also zeroes
		// DrivingWheelControl.mouseSteeringInput and releases grabbed.
		if (Input.GetButtonDown ("MouseDriving") && GUINavegation.showchat == false) 
		{
			if(mousedriving)
			{
				drivingwheel.SetActive(false);
				mousedriving = false;
				DrivingWheelControl.mouseSteeringInput = 0;
				DrivingWheelControl.grabbed = false;
			}
			else
			{
				drivingwheel.SetActive(true);
				mousedriving = true;
			}
		}

		//Disable mouse driving if a controller button is pressed (X2 excluded for the top view)
		if(InputManager.GetButtonDown("A",1) || InputManager.GetButtonDown("B",1) || InputManager.GetButtonDown("X",1) || InputManager.GetButtonDown("Y",1) ||
		InputManager.GetButtonDown("DPD",1) || InputManager.GetButtonDown("DPU",1) || InputManager.GetButtonDown("DPL",1) || InputManager.GetButtonDown("DPR",1))
		{
			drivingwheel.SetActive(false);
			mousedriving = false;
			DrivingWheelControl.mouseSteeringInput = 0;
			DrivingWheelControl.grabbed = false;
		}
    }
    
    void LateUpdate () 
    {
        if (target && cameranumber == 1) 
        {
			//Adjust distance of camera
			float angx = target.eulerAngles.x - 360;
			// angx is the pitch minus 360, so this range means eulerAngles.x between 180 and 345;
			// the camera eases toward a third of the angle, e.g. x = 300 gives angx -60 and a
			// target distance of 20, clamped to 5..20.
			if(angx < -15 && angx > -180)
			{
				distance = Mathf.Lerp(distance, (-angx)/3.0f, rotationDamping * Time.deltaTime);
				distance = Mathf.Clamp(distance, 5.0f, 20.0f);
			}
			else
				distance = Mathf.Lerp(distance, 5.0f, rotationDamping * Time.deltaTime);
			
            //Calculate the current rotation angles: along the car's way, or behind it while it does not move across the ground
			Vector3 wayOnGround = target.GetComponent<Rigidbody>().velocity;
			// Zeroing y keeps vertical motion out of the yaw; above a horizontal speed of 0.1
			// (sqrMagnitude 0.01) the camera follows the travel direction, so reversing swings it
			// in front of the car, otherwise it uses the car's facing.
			wayOnGround.y = 0;
			wantedRotationAngle = wayOnGround.sqrMagnitude > 0.01f ? Quaternion.LookRotation(wayOnGround).eulerAngles.y : target.eulerAngles.y;
            wantedRotationAngle += Input.GetAxis ("Steering") * turnFromInput;
            
            wantedHeight = target.position.y + height;
            currentRotationAngle = transform.eulerAngles.y;
            currentHeight = transform.position.y;
           
            //Damp the rotation around the y-axis
            currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
    
            //Damp the height based on forward speed of the car
            newHeightDamping = target.GetComponent<Rigidbody>().velocity.magnitude * heightDamping;
            // The damping factor scales with speed, so a stationary car gives 0 and the camera
            // height stays where it is.
            currentHeight = Mathf.Lerp(currentHeight, wantedHeight, newHeightDamping * Time.deltaTime);
			prevHeight = target.position.y;
            
            //Set position with rotation and height
            currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
            pos = target.position;
            pos.y += targetHeight;
            transform.position = pos;
            // Steps back from the aim point by distance along the damped yaw; the height is then
            // replaced by the damped currentHeight.
            transform.position -= currentRotation * Vector3.forward * distance;
            Vector3 temp = transform.position;
            temp.y = currentHeight;
            transform.position = temp;
			
			//Make sure camera does not hit the terrain or a pole when going down a vertical ramp
			int layerMask = 1 << 8;
			// Layer 8 only. The 1-unit downward ray is cast first and short-circuits the 20-unit
			// upward one; either hit lifts the camera to 1 unit above the hit point.
			if (Physics.Raycast(transform.position, -Vector3.up, out hit, 1.0f, layerMask) || Physics.Raycast(transform.position, Vector3.up, out hit, 20.0f, layerMask))
			{
				Vector3 temp2 = transform.position;
            	temp2.y = hit.point.y + 1.0f;
            	transform.position = temp2;
			}
			
            //Always look at the target
            transform.LookAt (pos);
        }
        
        if(cameranumber == 2)
        {
			transform.position = camera2.position;
			transform.rotation = camera2.rotation;
		}
        
        if(cameranumber == 3)
        {
			transform.position = camera3.position;
			transform.rotation = camera3.rotation;
		}
		
		//Look back camera
		if(temcamera)
		{
			// Applied after the numbered views so look-back takes priority.
			transform.position = cameraback.position;
			transform.rotation = cameraback.rotation;
		}

    }
    
    /// <summary>
    /// Views 2, 3 and look-back read the children named Camera2, Camera3 and Cameraback found here;
    /// a missing child leaves its field null.
    /// </summary>
    public void SetTarget (Transform t) 
    {
        target = t;
		camera2 = target.transform.Find("Camera2");
		camera3 = target.transform.Find("Camera3");
		cameraback = target.transform.Find("Cameraback");
    }
    
}
