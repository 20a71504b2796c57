/*
 * Orbits the camera around a target at a fixed distance. Right-mouse or left-Alt drags and the
 * arrow keys change the angles, which are kept within small limits. Start takes the starting
 * angles and distance from the current pose. LateUpdate clamps the static angles and rebuilds the
 * rotation and position only when an angle or the distance has changed.
 */
using System;
using UnityEngine;

[Serializable]
public class SettingsCameraControl : MonoBehaviour
{
    public Transform target;
    float distance;
    [NonSerialized]
    public static float  x;
    [NonSerialized]
    public static float  y;
    float prevx;
    float prevy;
    float prevd;
	
	public virtual void Start()
	{
        Vector3 vector = this.transform.eulerAngles;
        x = vector.y;
        y = vector.x;
        this.distance = Vector3.Distance(this.transform.position, this.target.position);
        this.prevd = this.distance;
        this.transform.LookAt(target);
    }

    public virtual void LateUpdate()
    {
        if (Input.GetMouseButton(1) || Input.GetKey("left alt"))
        {
            x -= (Input.GetAxis("Mouse X") * 6);
            y += (Input.GetAxis("Mouse Y") * 4);
        }

        if (Input.GetKey("up")) y += 1;
        if (Input.GetKey("down")) y -= 1;
        if (Input.GetKey("left")) x += 1;
        if (Input.GetKey("right")) x -= 1;
       

        y = SettingsCameraControl.ClampAngle(y, -12, 20);
        x = SettingsCameraControl.ClampAngle(x, -20, 20);

        if (this.distance != this.prevd || x != prevx || y != prevy)
        {
            Quaternion quaternion = Quaternion.Euler(y, x, 0);
            // Target position plus the rotated backward offset; with both angles 0 and distance
            // 10, the camera sits 10 units behind the target along -Z.
            Vector3 vector = quaternion * new Vector3(0, 0, -distance) + this.target.position;
            this.transform.rotation = quaternion;
            this.transform.position = vector;
        }

        prevx = x;
        prevy = y;
        prevd = this.distance;
    }
    
    public static float ClampAngle(float angle, float min, float max)
    {
        // Wraps by one turn only beyond ±360, then clamps; for example, 370 becomes 10 and stays
        // 10 within -20..20.
        if (!(angle >= -360)) angle += 360;
        if (!(angle <= 360)) angle -= 360;       
        return Mathf.Clamp(angle, min, max);
    }
}
