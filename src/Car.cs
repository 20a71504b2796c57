/*
 * Drives a rigidbody car from player input or by following scene objects named "WP" plus a number,
 * and turns the result into wheel rotations and wheel speeds for four Wheel components.
 * FixedUpdate reads player input, handles manual shifts and integrates an internal motor speed.
 * Update runs the AI throttle and steering, automatic shifting and the gear-based friction. Awake
 * links each Wheel back to this car before Start and the update loops use those wheels. WPnumber
 * and waypoints are static, so every Car shares one waypoint index.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Car : MonoBehaviour
{
	[System.NonSerialized]
	public static int WPnumber ;
	public bool AIDriven = false;
	public float myspeed ;
	public bool frontWheelDrive = false;
	public bool frontWheelSteering = false;
	public bool rearWheelDrive = false;
	public bool rearWheelSteering = false;
	public float brakeInput = 0;
	public Vector3 centerOfMass ;
	public float highSpeed;
	public float maxAcceleration;
	public float maxMotorSpeed;
	public float maxTorque;
	public float minTorque;
	public float motorInput = 0;
	public float motorDrag;
	public float motorMass = 1.0f;
	public float motorSpeed = 0;
	public float forwardFrictionRoad = 80;
	public float forwardFrictionDirt = 40;
	public float forwardSlipForce = 50;
	public float forwardSlipFriction = 20;
	public float forwardSlipVelocity = 10;
	public float forwardStiffnessFactor = 0.5f;
	public float frictionSmoothing = 1;
	public float maxSteeringAngle; 
	public float minSteeringAngleOffRoad;
	public float minSteeringAngleRoad; 
	public float sidewaysDamp = 2;
	public float sidewaysFrictionRoad = 80;
	public float sidewaysFrictionDirt = 40;
	public float sidewaysSlipForce = 30;
	public float sidewaysSlipFrictionDirt = 10;
	public float sidewaysSlipFrictionRoad = 20;
	public float sidewaysSlipVelocity = 10;
	public float sidewaysStiffnessFactor = 0.3f;
	public Transform wheelFL;
	public Transform wheelFR;
	public Transform wheelBL;
	public Transform wheelBR;
	public bool change = false;
    public int gear = 0;
	/// <summary>
	/// Indexed by gear. Wheel speed is motorSpeed divided by the ratio, so a higher gear gives more
	/// wheel speed for the same motor speed. massRatios is indexed by an RPM bucket and scales
	/// acceleration.
	/// </summary>
	public float[] gearRatios = new float[]{3.6f, 2.8f, 2.3f, 2.1f, 2f};
	public float[] massRatios = new float[]{0.5f, 0.75f, 0.9f, 1.0f, 1.0f};
	public bool offRoad = false;
	public bool reverseMoving = false;
    
	private Transform activeWayPoint ;
	private float anglelimit ;
	[System.NonSerialized]
	public static int waypoints ;
	private float brakeValue ;
	private float curvecut ;
	private bool frontdriving = true;
	private float highSpeedInverse ;
	private RaycastHit hit ;
	private float maxMotorSpeedInverse ;
	private float minSteeringAngle ;
	private float motorAccel ;
	private float motorTorque ;
	private Vector3 myposition ;
	private Transform nextWayPoint ;
	private Vector3 prevposition ;
	private bool queryUserInput = true;
	private Wheel scriptWheelBL ;
	private Wheel scriptWheelBR ;
	private Wheel scriptWheelFL ;
	private Wheel scriptWheelFR ;
	private float steeringInput ;
	private float steeringAngle ;
	private int stopedcounter ;
	private float tmpAxis ;
	private int wpincrement = 10;
	private bool changingGears ;
	private float tmpMotorSpeed;
	private float tmpRPM;
	private int tmpMassRatio;
    private Rigidbody myrigidbody;
    private Vector3 initPos;

	public void  SetEnableUserInput ( bool enableInput  ){
		queryUserInput = enableInput;
	}
	
	public void  Start (){
        initPos = transform.localPosition;
        myrigidbody = GetComponent<Rigidbody>();
		// These reciprocals are used later as Lerp fractions, for example speed times
		// highSpeedInverse.
		maxMotorSpeedInverse = 1 / maxMotorSpeed;
		highSpeedInverse = 1 / highSpeed;
		
        if (AIDriven)
        {
            // With countercourse set, the AI walks the waypoints in descending order.
            if (GUISettingss.countercourse) wpincrement = -1;
            else wpincrement = 1;
            // The scene needs objects named WP plus the current index and WP plus the next index
            // in the direction of travel.
            activeWayPoint = GameObject.Find("WP" + WPnumber).transform;
            nextWayPoint = GameObject.Find("WP" + (WPnumber + wpincrement)).transform;
        }

		prevposition = transform.position;

        // Later checks override earlier ones. selectionGame 0–1 gives curvecut 0.5 and anglelimit
        // 15; 2–3 gives 0.5 and 30; 4–5 gives 0 and 30; 6 or more leaves both at 0.
        if (GUISettingss.selectionGame < 6) curvecut = 0;
        if (GUISettingss.selectionGame < 4) curvecut = 0.5f;
        if (GUISettingss.selectionGame < 2) curvecut = 0.5f;
        if (GUISettingss.selectionGame < 6) anglelimit = 30;
        if (GUISettingss.selectionGame < 4) anglelimit = 30;
        if (GUISettingss.selectionGame < 2) anglelimit = 15;

	}
	
	public void  FixedUpdate (){
	 

		if (offRoad == true) minSteeringAngle = minSteeringAngleOffRoad;
		else minSteeringAngle = minSteeringAngleRoad;
		myspeed  = myrigidbody.velocity.magnitude;
		myposition  = transform.position;


		if (!AIDriven){
			
			// Inputs from player or external script
			if(queryUserInput)if(!(GUINavegation.showchat && (Input.GetKey("space") || Input.GetKey("w") || Input.GetKey("s") || Input.GetKey("a") || Input.GetKey("d")))){
				if(DrivingWheelControl.mouseSteeringInput != 0) steeringInput = DrivingWheelControl.mouseSteeringInput;
                else
                {
                    // This local hides the tmpAxis field only inside this block; the throttle code
                    // after it writes the field.
                    float tmpAxis;
                    tmpAxis = 0;
                    // The stick has a 0.2 dead zone, and the D-pad overrides it. Lerp by deltaTime
                    // × 10 moves steering 20% of the gap per 0.02 s step.
                    if (!(Mathf.Abs(InputManager.GetAxis("LX", 1)) <= 0.2f)) tmpAxis = InputManager.GetAxis("LX", 1);
                    if (InputManager.GetButton("DPL", 1)) tmpAxis = -1; 
                    if (InputManager.GetButton("DPR", 1)) tmpAxis = 1;
                    tmpAxis += Input.GetAxis("Steering");
                    tmpAxis = Mathf.Clamp(tmpAxis, -1, 1);
                    steeringInput = Mathf.Lerp(steeringInput, tmpAxis, Time.deltaTime * 10); 
                }
					
				tmpAxis = 0;
				if (!(Mathf.Abs(InputManager.GetAxis("RY", 1)) <= 0.2f)) tmpAxis = InputManager.GetAxis("RY", 1);
				// Checks run in order, so the reverse buttons win over the accelerate buttons.
				// Keyboard and mouse input are then added and the sum is clamped to −1..1.
				if (InputManager.GetButton("DPU", 1) || InputManager.GetButton("SRB", 1) || InputManager.GetButton("A", 1)) tmpAxis = 1 ;
				if (InputManager.GetButton("DPD", 1) || InputManager.GetButton("SLB", 1)) tmpAxis = -1;
                tmpAxis = tmpAxis + Input.GetAxis("Acceleration")  + DrivingWheelControl.mouseAccelInput;
				tmpAxis = Mathf.Clamp(tmpAxis, -1, 1);
				motorInput = tmpAxis * GUICounter.accelcontrol;
				// While a shift's clutch delay runs, throttle is fixed at 0.3.
				if(change)motorInput = 0.3f;
				brakeInput = 0;
				if (InputManager.GetButton("X", 1)) brakeInput = 1 ;
                // Button, axis, mouse and GUI brake sources add up and are clamped, so any single
                // source at 1 gives full braking.
                brakeInput = brakeInput + Input.GetAxis("Brake") + DrivingWheelControl.mouseBrakeInput + GUICounter.brakecontrol;
				brakeInput = Mathf.Clamp(brakeInput, 0, 1 );
				 
			}
			
			// Gear changing
			if (!changingGears) if(queryUserInput)if ((Input.GetAxis("GearUp") != 0 || InputManager.GetButtonUp("SRT", 1))) if(GUICounter.accelcontrol == 1 && GUISettingss.manualGear){
				changingGears = true;
				gear += 1;
				if (gear > gearRatios.Length - 1){
					gear = gearRatios.Length - 1;
					changingGears = false;
				}
				else{
					change = true;
					StartCoroutine (manualGearsDelay ());
				}
			}
			
			if (!changingGears) if(queryUserInput)if ((Input.GetAxis("GearDown") != 0 || InputManager.GetButtonUp("SLT", 1)) ) if(GUICounter.accelcontrol == 1 && GUISettingss.manualGear) {
				changingGears = true;
				gear -= 1;
				if (gear < 0){
					gear = 0;
					changingGears = false;
				}
				else{
					change = true;
					StartCoroutine (manualGearsDelay ());
				}
			}
			
			
			// Check if it's rolling backwards
            if (Vector3.Dot(myrigidbody.velocity, myrigidbody.transform.forward) < 0)
            {
				reverseMoving = true;
				gear = 0;
			}
			else
	        {
	        	reverseMoving = false;
	        }
		}
		
		// Calculate steering
		if(frontWheelSteering)wheelFL.localRotation = wheelFR.localRotation = Quaternion.LookRotation(new Vector3(steeringInput*(steeringAngle* 0.011111111f),	0,	1 + -1 * Mathf.Abs(steeringInput*(steeringAngle* 0.011111111f))));
		// Rear wheels turn opposite to the front.
		if(rearWheelSteering)wheelBL.localRotation = wheelBR.localRotation  = Quaternion.LookRotation(new Vector3(-steeringInput*(steeringAngle * 0.011111111f),	0,	1 + -1 * Mathf.Abs(steeringInput *(steeringAngle* 0.011111111f))));
		
		// Calculate motor speed and set forces to wheels
		if(frontWheelDrive || rearWheelDrive)
        {
			
			// Steering narrows with speed and reaches minSteeringAngle at highSpeed or above.
			steeringAngle = Mathf.Lerp(maxSteeringAngle,	minSteeringAngle, 	myspeed  * highSpeedInverse);
			// Torque falls from the gear-scaled maximum to the minimum as motorSpeed nears
			// maxMotorSpeed, and scales with throttle. It is floored at 1 so the divisions by
			// motorTorque never use less than 1.
			motorTorque 	= Mathf.Lerp(gearRatios[gear] * maxTorque * 0.03333f,	minTorque * 0.03333f, 	motorSpeed  * maxMotorSpeedInverse) * Mathf.Abs(motorInput);
			if (motorTorque < 1) motorTorque = 1;
			// Acceleration drops linearly to 0 when |motorSpeed| reaches maxMotorSpeed.
			motorAccel 	= Mathf.Lerp(maxAcceleration, 	0,				Mathf.Abs(motorSpeed )  * maxMotorSpeedInverse);
			// Uses the mass-ratio index from the previous step, computed below.
			motorSpeed  = motorSpeed  + motorInput * motorAccel * massRatios[tmpMassRatio] * Time.deltaTime ;
			
			// Calculate RPM
			tmpMotorSpeed = motorSpeed ;
			tmpRPM = Mathf.Abs(tmpMotorSpeed * 0.16f);
			// The index is the whole part of |motorSpeed| × 0.16. For example, motorSpeed 20 gives
			// 3.2, which becomes index 3; past the array's end the last ratio holds.
			tmpMassRatio = Mathf.FloorToInt(tmpRPM);
			if(tmpMassRatio > massRatios.Length - 1)tmpMassRatio = massRatios.Length - 1;
				
			brakeValue = brakeInput;
		
			// For example, motorSpeed 72 in gear 0 (ratio 3.6) gives wheel speed 20. Full brake
			// gives 0.
			if (frontWheelDrive) scriptWheelFL.speed = scriptWheelFR.speed = motorSpeed  * (1-brakeValue) / gearRatios[gear];
			if (rearWheelDrive) scriptWheelBL.speed = scriptWheelBR.speed = motorSpeed  * (1-brakeValue) / gearRatios[gear];
	

			// Drag removes a fraction drag/torque × dt per step. For example, drag 1, torque 10
			// and dt 0.02 give 0.2% per step.
			motorSpeed  = motorSpeed  + - motorSpeed  * motorDrag / motorTorque * Time.fixedDeltaTime;
		}   
	}
	
	/// <summary>
	/// change is already true when this starts, so ClutchDelay always runs too. change clears after
	/// 0.05 s and changingGears after 0.1 s.
	/// </summary>
	public IEnumerator  manualGearsDelay (){
		if(change)StartCoroutine(ClutchDelay());
		yield return new WaitForSeconds (0.1f);
		changingGears = false;
	}
	
	/// <summary>
	/// Uses motorTorque as last set in FixedUpdate, so the same force moves the motor less at
	/// higher torque.
	/// </summary>
	public void  AddForceOnMotor ( float force  ){
		motorSpeed  = motorSpeed  + force / motorTorque;
	}
	
	public void  Update (){
        // Before the start, x and z stay at the starting local position while y still follows
        // physics.
        if (GUICounter.accelcontrol == 0 && CheckPointsControl.currentnumber == 0)
        {
            transform.localPosition = new Vector3(initPos.x, transform.localPosition.y, initPos.z);
        }
		if(AIDriven)brakeInput = GUICounter.brakecontrol;
		// AI driving	
		if(AIDriven && frontdriving)
        {
            if ((GUICounter.accelcontrol == 1 || CheckPointsControl.currentnumber > 0))
            {
                float throttle = 1;
                // The AI in second place eases off beyond the hold-back distance: 50/distance
                // clamped to 0.7..1. A distance of 60 gives 0.83, and 100 gives 0.7. Below 50 the
                // result is still 1.
                if (CheckPointsControl.myposition == "2nd")
                {
                    int holdBackDistance = 0;
                    if (GUISettingss.proracer)
                        holdBackDistance = 50;
                    else
                        holdBackDistance = 10;
                    if (CheckPointsControl.thedistance > holdBackDistance)
                    {
                        throttle = Mathf.Clamp(50/CheckPointsControl.thedistance,0.7f,1);
                    }
                }
                motorInput = throttle * GUICounter.accelcontrol;

                // Increase waypoint
                float distancetowp = Vector2.Distance(new Vector2(myposition.x, myposition.z), new Vector2(activeWayPoint.position.x, activeWayPoint.position.z));
                if ((GUISettingss.selectionGame < 2 && distancetowp < 15) || (GUISettingss.selectionGame > 1 && distancetowp < 30))
                {
                    Car.WPnumber += wpincrement;
                    // The index advances even past the range, but the waypoint transforms only
                    // change while it stays within 0..waypoints.
                    if (Car.WPnumber >= 0 && Car.WPnumber <= Car.waypoints) activeWayPoint = GameObject.Find("WP" + WPnumber).transform;

                    // Nextpoint
                    int tempwpincrement;
                    // At the last index in the travel direction, the next waypoint is the active
                    // one.
                    if ((!GUISettingss.countercourse && WPnumber == waypoints) || (GUISettingss.countercourse && WPnumber == 0)) tempwpincrement = 0;
                    else tempwpincrement = wpincrement;
                    int nextpointint = WPnumber + tempwpincrement;
                    if (nextpointint >= 0 && nextpointint <= waypoints) nextWayPoint = GameObject.Find("WP" + nextpointint).transform;
                }

                // Calculate the difference
                Vector3 prevposrelative = -transform.InverseTransformPoint(prevposition); // this is the previous position relative to the current position of the car
                // The target is lifted to the car's height so the angle is pure yaw.
                Vector3 activepointrelative = transform.InverseTransformPoint(new Vector3(activeWayPoint.position.x, transform.position.y, activeWayPoint.position.z));
                // Atan2(x, z) is measured from the car's forward axis, positive to the right, and
                // 57.29578 converts radians to degrees.
                float activepointangle = Mathf.Atan2(activepointrelative.x, activepointrelative.z) * 57.29578f;
                float prevangle = Mathf.Atan2(prevposrelative.x, prevposrelative.z) * 57.29578f;

                // Take the average angle between the two point (prev and active) with some curve cut parameter
                activepointangle = activepointangle - (prevangle * curvecut);

                // Steer
                steeringInput = Mathf.Sign(activepointangle) * Mathf.Lerp(0, 1, Mathf.Abs(activepointangle) / steeringAngle);
                
                // Check sharp bends
                Vector3 nextpointrelative = transform.InverseTransformPoint(nextWayPoint.position);
                float nextpointangle = Mathf.Atan2(nextpointrelative.x, nextpointrelative.z) * 57.29578f;
                float sharpbend;
                // For selectionGame below 4, a sharp turn toward the following waypoint also
                // counts as a bend.
                if (GUISettingss.selectionGame < 4)  sharpbend = Mathf.Max(Mathf.Abs(activepointangle), Mathf.Abs(nextpointangle));
                else sharpbend = Mathf.Abs(activepointangle);
                if (sharpbend > anglelimit)
                {
                    // 0.0166666 is 1/60. A 30° bend gives 0.5 × 0.4 = 0.2 throttle, capped at 0.4
                    // from 60° on.
                    motorInput = Mathf.Lerp(0, 1, sharpbend * 0.0166666f) * GUICounter.accelcontrol * 0.4f;
                    // Skips ahead when the active waypoint is turned further than the next one and
                    // is within 50 units. Unlike the normal advance, this wraps the index around
                    // the circuit.
                    if (Mathf.Abs(activepointangle) > Mathf.Abs(nextpointangle) && distancetowp < 50 && GUISettingss.selectionGame < 4)
                    {
                        Car.WPnumber += wpincrement;

                        if (!GUISettingss.countercourse && Car.WPnumber > Car.waypoints) Car.WPnumber = 0;
                        if (GUISettingss.countercourse && Car.WPnumber < 0) Car.WPnumber = Car.waypoints;

                        activeWayPoint = GameObject.Find("WP" + WPnumber).transform;

                        // Nextpoint
                        int tempwpincrement;
                        if ((!GUISettingss.countercourse && WPnumber == waypoints) || (GUISettingss.countercourse && WPnumber == 0)) tempwpincrement = 0;
                        else tempwpincrement = wpincrement;
                        nextWayPoint = GameObject.Find("WP" + (WPnumber + tempwpincrement)).transform;
                    }
                }

                // Check if AI is stuck
                if ((motorInput > 0.2f) && (Mathf.Abs(Vector3.Dot(gameObject.GetComponent<Rigidbody>().velocity, gameObject.GetComponent<Rigidbody>().transform.forward)) < 0.1f))
                {
                    stopedcounter += 1;
                    if (stopedcounter > 10)
                    {
                        frontdriving = false;
                        StartCoroutine(TimedReverse());
                        motorInput = -1 * GUICounter.accelcontrol;
                        if (Mathf.Abs(steeringInput) < 0.9f)
                            steeringInput = Mathf.Sign(steeringInput) * -1;
                        else
                            steeringInput = 0;
                        stopedcounter = 0;
                    }
                }
                else stopedcounter = 0;
                
            }
		}

		// Kept for the next frame's previous-position angle.
		prevposition = myposition;

		if(queryUserInput) if (AIDriven || !GUISettingss.manualGear){
			// The automatic gearbox moves one gear at a time: up above motorSpeed 102.41, down
			// below 50. It is blocked while change is still set.
			if (motorSpeed > 102.41f && !change && gear < gearRatios.Length - 1){
				gear += 1;
				change = true;
			}
			if (motorSpeed < 50 && !change && gear > 0 ){
				gear -= 1;
				change = true;
			}
            if(change)StartCoroutine(ClutchDelay());
			
			// Dynamic friction according to gear
			if(gear < 2)    
            {
				forwardFrictionRoad = 100;
				forwardFrictionDirt = 90;
			}
			else
	        {
				forwardFrictionRoad = 80;
				forwardFrictionDirt = 40;
			}
		}
		
		// Check if car is flying (used by underwater effects)
		if(!AIDriven && !scriptWheelFL.collision && !scriptWheelFR.collision && !scriptWheelBL.collision && !scriptWheelBR.collision)
			UnderwaterEffects.carflying = true;
		else if(!AIDriven)
			UnderwaterEffects.carflying = false;
		

	}
	
	/// <summary>
	/// Ends the stuck reverse after 2 seconds and hands control back to the AI block.
	/// </summary>
	public IEnumerator  TimedReverse (){
		yield return new WaitForSeconds (2);
		steeringInput = 0;
        frontdriving = true;
	}
	
	/// <summary>
	/// Clears change 0.05 s after a shift, which ends the forced 0.3 throttle and allows the next
	/// automatic shift.
	/// </summary>
	public IEnumerator  ClutchDelay (){
		yield return new WaitForSeconds (0.05f);
		change = false;
	}

	/// <summary>
	/// Runs before Start. It sets the rigidbody's centre of mass, caches the four Wheel scripts,
	/// marks the driven axles and gives each wheel this car.
	/// </summary>
	public void  Awake (){
		GetComponent<Rigidbody>().centerOfMass = centerOfMass;
		scriptWheelFL = wheelFL.GetComponent<Wheel>();
		scriptWheelFR = wheelFR.GetComponent<Wheel>();
		scriptWheelBL = wheelBL.GetComponent<Wheel>();
		scriptWheelBR = wheelBR.GetComponent<Wheel>();
		if(frontWheelDrive)scriptWheelFL.driven  = scriptWheelFR.driven  = true;
		if(rearWheelDrive)scriptWheelBL.driven  = scriptWheelBR.driven  = true;
		scriptWheelFL.car  = this;
		scriptWheelFR.car  = this;
		scriptWheelBL.car  = this;
		scriptWheelBR.car  = this;
	}
}
