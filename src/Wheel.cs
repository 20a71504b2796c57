/*
 * Simulates one wheel: each physics step a downward ray gives a spring compression, and
 * suspension, damping, forward and sideways friction forces are applied to the root rigidbody at
 * the contact point. Each frame Update reads that hit to pick friction values by the hit
 * collider's layer and to drive audio, dirt, smoke, splash and skidmark effects. Update writes the
 * friction fields that FixedUpdate consumes, and FixedUpdate writes the hit, collision flag and
 * slips that Update reads. Start needs the rigidbody found in Awake.
 */
using UnityEngine;

[System.Serializable]
public class Wheel : MonoBehaviour {

	public float mass = 1;

	public float wheelRadius;
	
	public float suspensionRange;
	public float suspensionForce;
	public float suspensionDamp;
	public float compressionFrictionFactor;

	/// <summary>
	/// These base friction fields have no initializer, so they stay zero until Update sees a
	/// handled surface layer, and FixedUpdate blends from zero grip until then.
	/// </summary>
	private float sidewaysFriction;
	private float sidewaysFrictionRoad=80;
	private float sidewaysFrictionDirt=15;
	private float sidewaysDamp=2;
	private float sidewaysSlipVelocity=2;
	private float sidewaysSlipForce=15;
	private float sidewaysSlipFriction;
	private float sidewaysSlipFrictionRoad=20;
	private float sidewaysSlipFrictionDirt=5;
	private float sidewaysStiffnessFactor=0.3f;

	private float forwardFriction;
	private float forwardFrictionRoad=80;
	private float forwardFrictionDirt=15;
	private float forwardSlipVelocity=10;
	private float forwardSlipForce=50;
	private float forwardSlipFriction=5;
	private float forwardStiffnessFactor=0.5f;

	/// <summary>
	/// With 1 and a 0.02 s step the used friction moves 2% of the way to its target each step; zero
	/// or less applies the target at once.
	/// </summary>
	private float frictionSmoothing=1;
	
	private RaycastHit hit;

	private Rigidbody parent;

	private Transform graphic;
	private Transform emitter;
	
	private float wheelCircumference;
	
	private float usedSideFriction;
	private float usedForwardFriction;
	private float sideSlip;
	private float forwardSlip;
	
	public Car car;
	public bool driven = false;
	public float speed = 0;

	public AudioClip RollRoad;
	public AudioClip SkidRoad;
	public AudioClip SkidDirt;
	public AudioClip splashFX;
	
	//bugfix2.05 NEW water splash **********************************************
	private string prevCollider = "Road";
	
	public float brakeInput;
	/// <summary>
	/// Static, so every wheel samples the same texture; only driven wheels on layer 8 read it, and
	/// it must be assigned before that happens.
	/// </summary>
	[System.NonSerialized]
	public static Texture2D splatMap;
	private Car carscript;
	public bool collision;
	public Wloop WoodLoop;// for the bridge sound
	private float waterlevel;
	private bool splashing = false;
	private Transform splash;
	private Transform smoke;
	private Skidmarks skidmarks;
	/// <summary>
	/// The index from the previous skidmark call, passed back so marks link; -1 starts a new chain.
	/// </summary>
	private int lastSkidMark = -1;
	
	private Transform dirteffect;
	private Color[] modifiedColors;
	private Vector2 coordenates;
	private Color splatcolor;
	
	
	/// <summary>
	/// Copies all friction tuning from the Car on the root rigidbody over the field defaults and
	/// reads the water level once, so later changes to either are not picked up.
	/// </summary>
	public virtual void Start () 
	{
	    waterlevel = UnderwaterEffects.waterLevel;
        splashing = false;
        
	    carscript = parent.GetComponent<Car>();
	    sidewaysFrictionRoad = carscript.sidewaysFrictionRoad;
		sidewaysFrictionDirt = carscript.sidewaysFrictionDirt;
		sidewaysDamp = carscript.sidewaysDamp;
		sidewaysSlipVelocity = carscript.sidewaysSlipVelocity;
		sidewaysSlipForce = carscript.sidewaysSlipForce;
		sidewaysSlipFrictionRoad = carscript.sidewaysSlipFrictionRoad;
		sidewaysSlipFrictionDirt = carscript.sidewaysSlipFrictionDirt;
		sidewaysStiffnessFactor = carscript.sidewaysStiffnessFactor;
		
		forwardFrictionRoad = carscript.forwardFrictionRoad;
		forwardFrictionDirt = carscript.forwardFrictionDirt;
		forwardSlipVelocity = carscript.forwardSlipVelocity;
		forwardSlipForce = carscript.forwardSlipForce;
		forwardSlipFriction = carscript.forwardSlipFriction;
		forwardStiffnessFactor = carscript.forwardStiffnessFactor;
		
		//invoke the skidmark
		skidmarks = UnityEngine.Object.FindObjectOfType<Skidmarks>();
		
		// The colour array read here is reused by ChangeParticleColor, which fails on a wheel
		// without this child.
		dirteffect = transform.Find("Dirt FX");
		if(dirteffect)
		{
			modifiedColors = dirteffect.GetComponent<ParticleAnimator>().colorAnimation;
			ChangeParticleColor(MaterialSwap.browncolor);
		}
		
		if(splash) splash.GetComponent<ParticleAnimator>().doesAnimateColor = false;
		
	}//end function	

	public virtual void FixedUpdate () 
	{
		brakeInput = carscript.brakeInput;
		
		
		Vector3 spot = transform.position;
		Vector3 down = transform.TransformDirection (Vector3.down);
		
		// The ray reaches suspensionRange plus wheelRadius, and a hit inside the car's own root
		// hierarchy counts as no contact.
		if(Physics.Raycast(spot, down, out hit,suspensionRange + wheelRadius) && hit.collider.transform.root != transform.root)
		{
		    //bugfix2.05 water splash and wood loop
			collision = true;

			Vector3 velocityAtTouch = parent.GetPointVelocity(hit.point);
			// Compression is 1 minus the hit distance as a fraction of the ray length: range 0.5,
			// radius 0.5 and a hit at 0.75 give 0.25, so the spring pushes with 0.25 times
			// suspensionForce; a hit at the ray's end gives 0.
			var compression = hit.distance/(suspensionRange + wheelRadius);
			compression = -compression +1;
			
			Vector3 force = -down * compression * (suspensionForce);
			Vector3 t = transform.InverseTransformDirection(velocityAtTouch);
			t.z=t.x=0;
			// Only the local vertical part of the contact velocity is kept, so this drag damps
			// bouncing without resisting rolling or sliding.
			Vector3 shockDrag = transform.TransformDirection(t) * -suspensionDamp;
			
			// The contact point's forward velocity minus the wheel's own rolling speed; the
			// forward force below opposes it, slowing a car that outruns its wheels.
			var forwardDifference = transform.InverseTransformDirection(velocityAtTouch).z - (speed +0.001f);//add small number to make sure forwardDifference!=0
			
			// Grip falls toward forwardSlipFriction with the square of the previous step's slip;
			// Mathf.Lerp clamps t, so a slip of 1 or more of either sign gives full slip friction.
			float newForwardFriction = Mathf.Lerp(forwardFriction,forwardSlipFriction,forwardSlip*forwardSlip);

			// At compressionFrictionFactor 0 load has no effect; at 1 grip scales with
			// compression, so a barely loaded wheel has almost none.
			newForwardFriction=Mathf.Lerp(newForwardFriction,newForwardFriction*compression,compressionFrictionFactor);
				
			if(frictionSmoothing>0)
				usedForwardFriction=Mathf.Lerp(usedForwardFriction,newForwardFriction,Time.fixedDeltaTime/frictionSmoothing);
			else
				usedForwardFriction=newForwardFriction;
		
			Vector3 forwardForce = transform.TransformDirection(new Vector3(0,0,-forwardDifference)) * usedForwardFriction;
		
			// The new slip blends force over forwardSlipForce with speed difference over
			// forwardSlipVelocity; a stiffness factor of 0.5 averages them, and the result drives
			// next step's grip.
			forwardSlip=Mathf.Lerp((forwardForce.magnitude / forwardSlipForce)
			                       ,forwardDifference/forwardSlipVelocity,forwardStiffnessFactor);
			
			var sidewaysDifference = transform.InverseTransformDirection(velocityAtTouch).x;
			
			float newSideFriction = Mathf.Lerp(sidewaysFriction,sidewaysSlipFriction,sideSlip*sideSlip);

			newSideFriction=Mathf.Lerp(newSideFriction,newSideFriction*compression*1,compressionFrictionFactor);
			
			if(frictionSmoothing>0)
				usedSideFriction=Mathf.Lerp(usedSideFriction,newSideFriction,Time.fixedDeltaTime/frictionSmoothing);
			else
				usedSideFriction=newSideFriction;
				
			//add a penalty if the player is driving slow to allow a low speed race
			if(car.myspeed < 10) usedSideFriction = 100 - ((car.myspeed*(100 - usedSideFriction))*0.1f);
			
			// Below car speed 10 the smoothed side friction was replaced above by a linear blend
			// from 100 at standstill to the computed value at 10: speed 5 with 80 computed gives
			// 100 - 5*20*0.1 = 90, which also seeds next step's smoothing.
			Vector3 sideForce = transform.TransformDirection(new Vector3(-sidewaysDifference,0,0)) * (usedSideFriction);	
			
			sideSlip=Mathf.Lerp((sideForce.magnitude / sidewaysSlipForce), 
			                    sidewaysDifference/sidewaysSlipVelocity,sidewaysStiffnessFactor);
			
			t = transform.InverseTransformDirection(velocityAtTouch);
			t.z=t.y=0;
			Vector3 sideDrag = transform.TransformDirection(t) * -sidewaysDamp;
			
			parent.AddForceAtPosition((force+shockDrag+forwardForce+sideForce+sideDrag),hit.point);
			
			if(driven)
			{
				// Braking zeroes a driven wheel's speed and skips motor feedback; otherwise the
				// difference, scaled by friction, step time and current gear ratio, goes to the
				// car's motor.
				if(brakeInput > 0)
				    speed = 0;
				else
					car.AddForceOnMotor(forwardDifference * usedForwardFriction *Time.fixedDeltaTime * car.gearRatios[car.gear]);
			}
			else
			{
				// An undriven wheel only integrates its speed while either global counter allows
				// it; otherwise the speed keeps its last value.
				if(GUICounter.accelcontrol>0 || CheckPointsControl.currentnumber > 1)
					speed += forwardDifference;
			}
			
			// Puts the visual wheel's lowest point on the hit point; with no contact it hangs at
			// full suspension range.
			graphic.position=spot+down*(hit.distance-wheelRadius);
		}
		else
		{
			collision = false;
			graphic.position = spot + down * suspensionRange;
		}
		// Spin follows speed over circumference: radius 0.5 gives about 3.14, so speed 3.14 turns
		// 360 degrees per second.
		graphic.transform.Rotate(360 * (speed / wheelCircumference) * Time.fixedDeltaTime, 0,0);
	}//end function

	/// <summary>
	/// The water test runs first and returns early, so while a wheel straddles the water level its
	/// friction fields and surface effects stay as they were.
	/// </summary>
	public virtual void Update () 
	{
	    //********** bugfix2.05 water splash **********************
		//******************* simple water splash *******************
		if(transform.position.y - wheelRadius < waterlevel && transform.position.y + wheelRadius > waterlevel)
		{
            //bugfix2.05 NEW water splash *******************************		
			GetComponent<AudioSource>().clip = splashFX;//set the sound for the splah effect
			GetComponent<AudioSource>().volume = car.myspeed * 0.1f;
			if(splash)
			{
				// localVelocity is a struct property, so each axis is changed on a copy and
				// written back; spray grows with car speed.
				var v3 = splash.GetComponent<ParticleEmitter>().localVelocity;
				v3.x = car.myspeed * -0.05f;
				splash.GetComponent<ParticleEmitter>().localVelocity = v3;
			
				var v3y = splash.GetComponent<ParticleEmitter>().localVelocity;
				v3y.y = car.myspeed * 0.1f;
				splash.GetComponent<ParticleEmitter>().localVelocity = v3y;
			}
			
			
			// The flag makes the sound start and emitters switch only once on entering the water,
			// not every frame.
			if(!splashing)
			{
				splashing = true;
				GetComponent<AudioSource>().Play();
				if(driven)
				  emitter.GetComponent<ParticleEmitter>().emit = false;
				if(splash)
				  splash.GetComponent<ParticleEmitter>().emit = true;
			}
			return;
		}
		splashing = false;
		if(splash) splash.GetComponent<ParticleEmitter>().emit = false;
		
		if(collision)
		{
			// The surface checks are separate ifs on the hit layer; this one applies road
			// friction, and its else branch runs for every other layer, stopping smoke and ending
			// the skidmark chain.
			if(hit.collider.gameObject.layer == 10)//bitmask 1024 
			{
				//bugfix2.05 NEW skid sound **************************
				if(sideSlip > 2 || forwardSlip > 2)
				{
					GetComponent<AudioSource>().clip = SkidRoad;
					// Side slip 4 and forward slip 3 give 0.5 + 0.2 + 0.6 = 1.3; the result is
					// capped at 2.
					GetComponent<AudioSource>().pitch = 0.5f + (sideSlip * .05f) + (forwardSlip * 0.2f);//bugfix2.05
					if(GetComponent<AudioSource>().pitch > 2) GetComponent<AudioSource>().pitch = 2;//bugfix2.05
					GetComponent<AudioSource>().volume = (sideSlip * .2f) + (forwardSlip * 2);//bugfix2.05
					if(!GetComponent<AudioSource>().isPlaying) GetComponent<AudioSource>().Play();
					
					if(driven) 
					{
    					smoke.GetComponent<ParticleEmitter>().emit = true;
    					lastSkidMark=skidmarks.AddSkidMark(hit.point, hit.normal, (sideSlip+forwardSlip)/2, lastSkidMark);
					}
				}
				else
				{
				    GetComponent<AudioSource>().clip = RollRoad;
					GetComponent<AudioSource>().pitch = 1;
					GetComponent<AudioSource>().volume = car.myspeed * 0.1f;
					if(!GetComponent<AudioSource>().isPlaying) GetComponent<AudioSource>().Play();

					if(driven) 
					{
    					smoke.GetComponent<ParticleEmitter>().emit = false;
    					lastSkidMark = -1;
					}
				}
				
				// Only driven wheels control particles; undriven wheels report the surface to the
				// car through offRoad.
				if(driven) emitter.GetComponent<ParticleEmitter>().emit = false;
				else car.offRoad = false;
				
				sidewaysFriction = sidewaysFrictionRoad;
				sidewaysSlipFriction = sidewaysSlipFrictionRoad;
				forwardFriction = forwardFrictionRoad;
			}//end road
			else 
			{
				if(driven) 
				{
    				smoke.GetComponent<ParticleEmitter>().emit = false;
    				lastSkidMark = -1;
				}
			}
			 //dirt
			if(hit.collider.gameObject.layer == 8)
			{
				GetComponent<AudioSource>().clip = SkidDirt;
				GetComponent<AudioSource>().volume = (sideSlip * .083f) + (forwardSlip * .333f);
				GetComponent<AudioSource>().pitch = 0.6f;
				if(!GetComponent<AudioSource>().isPlaying) GetComponent<AudioSource>().Play();
				
				if(driven)
				{
					coordenates = hit.textureCoord;
					// Texture coordinates in 0..1 are scaled to pixel indices of the shared splat
					// map.
					splatcolor = splatMap.GetPixel((int)(coordenates.x * splatMap.width), (int)(coordenates.y * splatMap.height));
					// Dirt is thrown only if the channels tested for the current selectionGame
					// exceed 0.5, the car moves faster than 5 or forward slip exceeds 0.1, and
					// wheel speed is positive; the green channel alone picks the other colour.
					if(((GUISettingss.selectionGame < 2 && (splatcolor.g > 0.5f || splatcolor.a > 0.5f))
					    || (GUISettingss.selectionGame > 1 && (splatcolor.b > 0.5f || splatcolor.g > 0.5f)))
					   && (car.GetComponent<Rigidbody>().velocity.magnitude > 5 || forwardSlip > 0.1f)
					   && speed > 0)
					{
						if(GUISettingss.selectionGame < 2)
						{
							if(splatcolor.g > 0.5f) ChangeParticleColor(MaterialSwap.whitecolor);
							else ChangeParticleColor(MaterialSwap.browncolor);
						}
						else
						{
							if(splatcolor.g > 0.5f) ChangeParticleColor(MaterialSwap.darkbrowncolor);
							else ChangeParticleColor(MaterialSwap.browncolor);
						}
						
						emitter.GetComponent<ParticleEmitter>().emit = true;
						// Emission tracks body speed: 12.3 gives round(24.6) = 25, with minimum
						// and maximum kept equal; size grows mostly with forward slip.
						emitter.GetComponent<ParticleEmitter>().minEmission = Mathf.Round(car.GetComponent<Rigidbody>().velocity.magnitude * 2);
						emitter.GetComponent<ParticleEmitter>().maxEmission = emitter.GetComponent<ParticleEmitter>().minEmission;
						emitter.GetComponent<ParticleEmitter>().minSize = 0.5f + forwardSlip * 2 + sideSlip * .05f;
						emitter.GetComponent<ParticleEmitter>().maxSize = emitter.GetComponent<ParticleEmitter>().minSize;
					}
					else
						emitter.GetComponent<ParticleEmitter>().emit = false;
				}
				
				sidewaysFriction = sidewaysFrictionDirt;
				sidewaysSlipFriction = sidewaysSlipFrictionDirt;
				forwardFriction = forwardFrictionDirt;	
			}
			if(hit.collider.gameObject.layer == 11)
			{
				GetComponent<AudioSource>().clip = SkidDirt;
				GetComponent<AudioSource>().volume = (sideSlip * .083f) + (forwardSlip * .333f);
				GetComponent<AudioSource>().pitch = 0.6f;
				if(!GetComponent<AudioSource>().isPlaying) GetComponent<AudioSource>().Play();
				
				if(driven)
				{
					coordenates = hit.textureCoord;
					// Here only a non-negative texture x and positive wheel speed are needed, and
					// the colour is always brown.
					if( coordenates.x >= 0 && speed > 0)
					{
						ChangeParticleColor(MaterialSwap.browncolor);
					  	emitter.GetComponent<ParticleEmitter>().emit = true;
					  	emitter.GetComponent<ParticleEmitter>().minEmission = Mathf.Round(car.GetComponent<Rigidbody>().velocity.magnitude * 2);
					  	emitter.GetComponent<ParticleEmitter>().maxEmission = emitter.GetComponent<ParticleEmitter>().minEmission;
					  	emitter.GetComponent<ParticleEmitter>().minSize = 0.5f + forwardSlip * 2 + sideSlip * .05f;
					  	emitter.GetComponent<ParticleEmitter>().maxSize = emitter.GetComponent<ParticleEmitter>().minSize;
					}
					else
					  	emitter.GetComponent<ParticleEmitter>().emit = false;
				}
				else
					car.offRoad = true;
				
				
				sidewaysFriction = sidewaysFrictionDirt;
				sidewaysSlipFriction = sidewaysSlipFrictionDirt;
				forwardFriction = forwardFrictionDirt;
			}
			// Matched by layer or by exact object name, and handled like the dirt layers except
			// that only positive wheel speed is checked.
			if(hit.collider.gameObject.layer == 15 || hit.collider.gameObject.name == "Sea Floor")
			{	
				GetComponent<AudioSource>().clip = SkidDirt;
				GetComponent<AudioSource>().volume = (sideSlip * .083f) + (forwardSlip * .333f);
				GetComponent<AudioSource>().pitch = 0.6f;
				if(!GetComponent<AudioSource>().isPlaying) GetComponent<AudioSource>().Play();
				
				if(driven)
				{  
				  	if(speed > 0)
				  	{
				  		ChangeParticleColor(MaterialSwap.browncolor);
				  		
				  		emitter.GetComponent<ParticleEmitter>().emit = true;
					  	emitter.GetComponent<ParticleEmitter>().minEmission = Mathf.Round(car.GetComponent<Rigidbody>().velocity.magnitude * 2);
					  	emitter.GetComponent<ParticleEmitter>().maxEmission = emitter.GetComponent<ParticleEmitter>().minEmission;
					  	emitter.GetComponent<ParticleEmitter>().minSize = 0.5f + forwardSlip * 2 + sideSlip * .05f;
					  	emitter.GetComponent<ParticleEmitter>().maxSize = emitter.GetComponent<ParticleEmitter>().minSize;
				  	}
				  	else
				  	  emitter.GetComponent<ParticleEmitter>().emit = false;
				}
				else
					car.offRoad = true;
				
				sidewaysFriction = sidewaysFrictionDirt;
				sidewaysSlipFriction = sidewaysSlipFrictionDirt;
				forwardFriction = forwardFrictionDirt;
			}
			if(hit.collider.gameObject.layer == 14)
			{
				if(WoodLoop)
				{
					WoodLoop.playornot = true;
					// The click interval is 2 over the rounded speed, at least 1: speed 10 gives
					// 0.2 s, speeds under 1.5 give 2 s.
					WoodLoop.loopLength = 2 / Mathf.Max(1, Mathf.Round(car.GetComponent<Rigidbody>().velocity.magnitude));
				}
				
				GetComponent<AudioSource>().volume = 0;//kill the sound for wheels
				if(driven)
				  emitter.GetComponent<ParticleEmitter>().emit = false;
				else
					car.offRoad = false;
				
				sidewaysFriction = sidewaysFrictionRoad;
				sidewaysSlipFriction = sidewaysSlipFrictionRoad;
				forwardFriction = forwardFrictionRoad;
			}
			else
			{
				if(WoodLoop) WoodLoop.playornot = false;
			}
			
			// A collider with a different name restarts the audio, so a newly chosen clip starts
			// at once.
			if(hit.collider.name != prevCollider)
			  GetComponent<AudioSource>().Play();
			  	
			prevCollider = hit.collider.name;
		}//end collision
		else
		{
			// In the air friction fields keep their last surface values.
			GetComponent<AudioSource>().volume = 0;
			if(driven)
			  emitter.GetComponent<ParticleEmitter>().emit = false;
			  
		}
		
	}
	
	/// <summary>
	/// Sets the first five colour keys to one colour and assigns the array back so the animator
	/// takes it; the array needs at least five entries.
	/// </summary>
	public virtual void ChangeParticleColor(Color newcolor)
	{
		modifiedColors[0] = newcolor;
		modifiedColors[1] = newcolor;
		modifiedColors[2] = newcolor;
		modifiedColors[3] = newcolor;
		modifiedColors[4] = newcolor;
		
		dirteffect.GetComponent<ParticleAnimator>().colorAnimation = modifiedColors;
	}
	
	/// <summary>
	/// Four yellow rays of wheelRadius, up, down, forward and back, show the wheel's size in the
	/// editor.
	/// </summary>
	public virtual void OnDrawGizmos () {
		Gizmos.color = Color.yellow;
		Gizmos.DrawRay(transform.position, transform.TransformDirection (Vector3.up) * -wheelRadius);
		Gizmos.DrawRay(transform.position, transform.TransformDirection (Vector3.up) * wheelRadius);
		Gizmos.DrawRay(transform.position, transform.TransformDirection (Vector3.forward)*wheelRadius);
		Gizmos.DrawRay(transform.position, transform.TransformDirection (Vector3.forward)*-wheelRadius);
	}
	
	/// <summary>
	/// Only driven wheels use the Smoke FX and Dirt FX emitters; Water FX may be missing.
	/// </summary>
	public virtual void Awake () {
		parent = transform.root.GetComponent<Rigidbody>();
		graphic = transform.Find("Graphic");
		emitter = transform.Find("Dirt FX");
		// Computed once, so radius changes after Awake do not alter the spin rate.
		wheelCircumference = wheelRadius * Mathf.PI * 2;
		splash = transform.Find("Water FX");
		smoke = transform.Find("Smoke FX");
	}
}//end class
