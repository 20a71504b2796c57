/*
 * Draws a tachometer and a speedometer, each with a live needle and a peak needle, plus the
 * current gear. It also records how long the car takes to pass fixed speeds after the start
 * signal. findCar polls for the object named Car, and OnGUI draws nothing until it is found. OnGUI
 * copies the car's speed into a field, and Update then uses that field for the timing.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class TachoMeter : MonoBehaviour {
	public Texture2D aguja;
	public Texture2D agujaTop;
	public Texture2D tacometro;
	public Texture2D velocimetro;
	public GUIStyle gearStyle;
	private int offX;
	private int offY;
	private float rpmsAngle;
	private float speedAngle;
	private float rpmsTopAngle;
	private float speedTopAngle;
	private bool carFound;
	private GameObject carGO;
	private Car carScript;
	private int counter;
	private int gear;
	private bool gearBlinking;
	private Color gearLigthColor;
	private Color gearNormalcolor;
	private float speed;
	private float rpms;
	private EngineSound soundScript;
	private float topRPMs;
	private float topSpeed;
	private float t;
	private float xTacho;
	private float yTacho;
	private float xVeloc;
	private float yVeloc;
	private float xSize;
	private float t0;
	private float t60;
	private float t100;
	private float t130;
	private float t150;
	private float speedChrono;
	private bool chronoStarted;
	private bool ok60;
	private bool ok100;
	private bool ok130;
	private bool ok150;
	/// <summary>
	/// offX and offY place the gear label relative to the tachometer's center. t is the delay
	/// between colour changes in blinkGears.
	/// </summary>
	public TachoMeter() {
		offX = 15;
		offY = 55;
		t = 0.1f;
	}
	public virtual void Start() {
		gearNormalcolor = new Color(1f, 0, 0, 1f);
		gearLigthColor = new Color(1f, 1f, 1f, 1f);
		StartCoroutine(findCar());
	}
	public virtual void Update() {
		// Timing starts once, on the first frame GUICounter.accelcontrol equals 1. Each threshold
		// time is taken only the first time that speed is passed.
		if (!chronoStarted && GUICounter.accelcontrol == 1) {
			t0 = Time.time;
			chronoStarted = true;
		}
		if (chronoStarted) {
			// Speed is in metres per second, and 3.6 converts it to km/h.
			speedChrono = speed * 3.6f;
			if (!ok60 && speedChrono > 97) {
				ok60 = true;
				t60 = Time.time - t0;
			}
			if (!ok100 && speedChrono > 161) {
				ok100 = true;
				t100 = Time.time - t0;
			}
			if (!ok130 && speedChrono > 209) {
				ok130 = true;
				t130 = Time.time - t0;
			}
			if (!ok150 && speedChrono > 241) {
				ok150 = true;
				t150 = Time.time - t0;
			}
		}
	}
	public virtual void OnGUI() {
		xTacho = Screen.width * 0.75f;
		yTacho = Screen.height - 15;
		xVeloc = Screen.width * 0.25f;
		yVeloc = Screen.height - 15;
		xSize = Screen.width * 0.125f;
		// On desktop the gauge radius is capped at 160 pixels. Each dial is a square of twice
		// xSize centered on its pivot point.
		if (!PlayIntroSound.isMobile) if (xSize > 160) xSize = 160;
		if (carFound) {
			rpms = soundScript.acelerador;
			speed = carScript.myspeed;
			// The car's gear is zero-based and is shown from 1.
			gear = carScript.gear + 1;
			if (rpms > topRPMs) topRPMs = rpms;
			if (speed > topSpeed) topSpeed = speed;
			// Example: 10000 rpm gives 10000 * 180 / 10000 * 0.8 = 144 degrees. The gear label
			// starts blinking above 162 degrees, which is 11250 rpm, and the needle stops at 180
			// degrees, which is 12500 rpm.
			rpmsAngle = rpms * 180 / 10000 * 0.8f;
			// This starts a coroutine every frame above the limit, but the gearBlinking flag makes
			// the extra ones end at once.
			if (rpmsAngle > 162) StartCoroutine(blinkGears());
			if (rpmsAngle > 180) rpmsAngle = 180;
			if (rpmsAngle > rpmsTopAngle) rpmsTopAngle = rpmsAngle;
			// Each frame above 162 degrees queues another reset, so the peak needle drops to zero
			// one second after it is raised.
			if (rpmsTopAngle > 162) StartCoroutine(resetRPMs());
			// 320 km/h fills the 180-degree dial. Example: 50 m/s is 180 km/h, which gives 101.25
			// degrees.
			speedAngle = speed * 3.6f * 180 / 320;
			if (speedAngle > speedTopAngle) speedTopAngle = speedAngle;
			GUI.DrawTexture(new Rect(xTacho - xSize, yTacho - xSize, 2 * xSize, 2 * xSize), tacometro);
			GUI.DrawTexture(new Rect(xVeloc - xSize, yVeloc - xSize, 2 * xSize, 2 * xSize), velocimetro);
			// RotateAroundPivot changes GUI.matrix, so the matrix is saved and restored around
			// each needle to keep the rotations from adding up.
			Matrix4x4 temp = GUI.matrix;
			GUIUtility.RotateAroundPivot(rpmsAngle, new Vector2(xTacho, yTacho));
			GUI.DrawTexture(new Rect(xTacho - xSize, yTacho - xSize, 2 * xSize, 2 * xSize), aguja);
			GUI.matrix = temp;
			Matrix4x4 temp2 = GUI.matrix;
			GUIUtility.RotateAroundPivot(rpmsTopAngle, new Vector2(xTacho, yTacho));
			GUI.DrawTexture(new Rect(xTacho - xSize, yTacho - xSize, 2 * xSize, 2 * xSize), agujaTop);
			GUI.matrix = temp2;
			Matrix4x4 temp3 = GUI.matrix;
			GUIUtility.RotateAroundPivot(speedAngle, new Vector2(xVeloc, yVeloc));
			GUI.DrawTexture(new Rect(xVeloc - xSize, yVeloc - xSize, 2 * xSize, 2 * xSize), aguja);
			GUI.matrix = temp3;
			Matrix4x4 temp4 = GUI.matrix;
			GUIUtility.RotateAroundPivot(speedTopAngle, new Vector2(xVeloc, yVeloc));
			GUI.DrawTexture(new Rect(xVeloc - xSize, yVeloc - xSize, 2 * xSize, 2 * xSize), agujaTop);
			GUI.matrix = temp4;
			if (!carScript.reverseMoving) 
				GUI.Label(new Rect(xTacho - offX, yTacho - offY, 20, 20), gear.ToString(), gearStyle);
			else 
				GUI.Label(new Rect(xTacho - offX, yTacho - offY, 20, 20), "R", gearStyle);
		}
	}
	public virtual IEnumerator resetRPMs() {
		yield return new WaitForSeconds(1);
		rpmsTopAngle = 0;
	}
	/// <summary>
	/// After three seconds it tries up to 50 times, half a second apart, so it stops looking after
	/// about 25 more seconds.
	/// </summary>
	public virtual IEnumerator findCar() {
		yield return new WaitForSeconds(3);
		while (!carFound && counter < 50) {
			carGO = GameObject.Find("Car");
			if (carGO != null) {
				carFound = true;
				soundScript = carGO.GetComponent<EngineSound>();
				carScript = carGO.GetComponent<Car>();
			}
			counter++;
			yield return new WaitForSeconds(0.5f);
		}
	}
	/// <summary>
	/// The gear colour switches white, red, white, red, with t seconds between each change, and
	/// ends on red.
	/// </summary>
	public virtual IEnumerator blinkGears() {
		if (!gearBlinking) {
			gearBlinking = true;
			gearStyle.normal.textColor = gearLigthColor;
			yield return new WaitForSeconds(t);
			gearStyle.normal.textColor = gearNormalcolor;
			yield return new WaitForSeconds(t);
			gearStyle.normal.textColor = gearLigthColor;
			yield return new WaitForSeconds(t);
			gearStyle.normal.textColor = gearNormalcolor;
			gearBlinking = false;
		}
	}
}
