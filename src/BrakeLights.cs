/*
 * Turns four lights on when the parent Car's brake input rises and off when it falls, by comparing
 * each frame's value with the one stored last frame. Start must find a Car component on the parent
 * transform before Update reads it.
 */
using UnityEngine;

[System.Serializable]
public class BrakeLights : MonoBehaviour
{
    private Car carscript;
    private float prevbrake;
		
    public Light brakelight1;
    public Light brakelight2;	
    public Light brakelight3;		
    public Light brakelight4;
	
    public float brakeInput;
	
	public void  Start (){
		carscript = transform.parent.GetComponent<Car>();
        brakelight1.enabled = false;
        brakelight2.enabled = false;
        brakelight3.enabled = false;
        brakelight4.enabled = false;
	}
	
	public void  Update (){
        // Check for braking
        brakeInput = carscript.brakeInput;
        // Only a change in the brake value switches the lights. For example, 0 to 1 turns them on,
        // and they stay on while the input holds at 1.
        if (prevbrake < brakeInput)
        {
            brakelight1.enabled = true;
            brakelight2.enabled = true;
            brakelight3.enabled = true;
            brakelight4.enabled = true;
        }
        if (prevbrake > brakeInput)
        {
            brakelight1.enabled = false;
            brakelight2.enabled = false;
            brakelight3.enabled = false;
            brakelight4.enabled = false;
        }
        prevbrake = brakeInput;

	}

	public void  Main (){}
}
