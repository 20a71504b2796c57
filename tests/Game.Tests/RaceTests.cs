/*
 * Runs races on the fixed islands through the game's own scripts and checks what the player would
 * see and feel. Each test resets the game's static choices with Defaults, then uses Race to load
 * an island and run it, and drives the car by setting input axes and buttons or by sending Host
 * commands. It checks screen text, component fields and statics, and Pass stands in for driving
 * through a gate. Disposal runs Defaults again before the base class deletes the test's home, so
 * no test inherits another's settings or held inputs.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The race on the example's fixed islands, through the game's scripts.</summary>
public class RaceTests : Play, IDisposable {
	/// <summary>
	/// Every axis the tests hold down; Defaults zeroes each one so a throttle left at 1 cannot move
	/// the next test's car.
	/// </summary>
	static readonly string[] Axes = { "Acceleration", "Steering", "Brake", "GearUp", "GearDown", "Joy1LX" };

	/// <summary>
	/// The base constructor runs first, so the engine is already reset and the scenes registered
	/// when these statics are set.
	/// </summary>
	public RaceTests() => Defaults();

	/// <summary>
	/// Re-implementing IDisposable makes the test runner call this method. The inner Dispose() is
	/// Play's, which deletes the home after the statics are restored.
	/// </summary>
	void IDisposable.Dispose() { Defaults(); Dispose(); }

	// The game keeps its choices in statics: each test starts, and leaves, them as a fresh start has them.
	static void Defaults() {
		GUISettingss.defaultLanguage = 0;
		// LoadLanguage is an iterator. Draining it with MoveNext runs it to its end at once, with
		// no frame in between.
		for (IEnumerator e = LanguageManager.LoadLanguage(0); e.MoveNext();) { }
		RenderSettings.fogDensity = 0;
		(GUISettingss.selectionMode, GUISettingss.selectCar, GUISettingss.selectedColor) = (0, 0, 8);
		GUISettingss.countercourse = GUISettingss.proracer = GUISettingss.manualGear = GUISettingss.noshadows = false;
		GUISettingss.sameCar = GUISettingss.showOverlay = true;
		GUINavegation.gamestate = "RESTART";
		GUINavegation.sameisland = false;
		// The first test fills these with its own textures; clearing them keeps any later race
		// from painting its car with them.
		CarSpawnPrefab.carTextures = CarSpawnPrefab.masks = null;
		foreach (string axis in Axes) Input.SetAxis(axis, 0);
	}

	/// <summary>Loads a fixed island and runs it for the given seconds (the car comes at once, GO after 4 s).</summary>
	static GameObject Race(string island = "Tropical On-Road", float seconds = 4.2f) {
		// The island's index in GUISettingss.Game; a name missing from that list gives -1.
		GUISettingss.selectionGame = Array.IndexOf(GUISettingss.Game, island);
		GUINavegation.gamestate = "RESTART"; // as the game's buttons leave it
		Engine.LoadScene(island);
		Engine.Run(seconds);
		// The default 4.2 s ends just past GO at 4 s, so the returned car can already drive.
		return GameObject.Find("Car");
	}

	/// <summary>
	/// The static method named Host hides the type, hence global::. The command's output is thrown
	/// away.
	/// </summary>
	static void Host(string command) => global::Host.Execute(command, TextWriter.Null);

	static bool Shows(string text) => Screen().Any(l => l.Contains(text));

	static T Of<T>(string name) => GameObject.Find(name).GetComponent<T>();

	/// <summary>
	/// Distance on the ground plane, ignoring height: a=(3,9,4), b=(0,0,0) gives 5.
	/// </summary>
	static float Flat(Vector3 a, Vector3 b) => new Vector2(a.x - b.x, a.z - b.z).magnitude;

	// Puts the car into a checkpoint's gate, as driving through it would.
	static void Pass(GameObject car, int cp) {
		car.transform.position = GameObject.Find("CP" + cp).transform.position;
		// The short run lets the gate's trigger see the car, which is now inside it.
		Engine.Run(0.1f);
	}

	[Fact]
	public void TheChosenCarInItsColourWaitsAtTheSpawnForTheCountdown() {
		// Mode 1, car 3 and colour 2 are set next; the test expects texture 3 and a red pixel.
		CarSpawnPrefab.carTextures = Scenes.Texs("paint", 8);
		CarSpawnPrefab.masks = Scenes.Texs("mask", 8); // all paint, no original
		CarSpawnPrefab.theColors = Enumerable.Repeat(Color.red, 8).ToArray();
		(GUISettingss.selectionMode, GUISettingss.selectCar, GUISettingss.selectedColor) = (1, 3, 2);
		// A tenth of a second: long before GO, so the cars are still where they spawned.
		GameObject car = Race(seconds: 0.1f);
		Transform spawn = GameObject.Find("Spawn").transform;
		Assert.Equal(0, Flat(car.transform.position, spawn.position), 1);
		// TransformPoint measures the four units in the spawn's own frame, so the computer's car
		// stands beside the player whatever way the spawn faces.
		Assert.Equal(0, Flat(GameObject.Find("CarAI").transform.position, spawn.TransformPoint(Vector3.left * 4)), 1);
		Texture2D paint = (Texture2D)car.transform.Find("Carroceria/Body").GetComponent<Renderer>().material.mainTexture;
		Assert.Same(CarSpawnPrefab.carTextures[3], paint);
		Assert.Equal(Color.red.r, paint.GetPixel(1, 1).r);

		// Throttle is held through the whole countdown, and the car still has to stay at the
		// spawn.
		Input.SetAxis("Acceleration", 1);
		foreach (string count in new[] { "count3", "count2", "count1" }) {
			Engine.Run(1);
			Assert.True(Shows("<" + count + ">"), count);
			Assert.Equal(0, Flat(car.transform.position, spawn.position), 1);
		}
		Engine.Run(1);
		Assert.True(Shows("<countGo>"));
		Engine.Run(1);
		// InverseTransformPoint gives the car's position in the spawn's frame; z above 2 means it
		// moved forward after GO.
		Assert.True(spawn.InverseTransformPoint(car.transform.position).z > 2);

		Assert.True(Shows("<desktopoverlay>"));
		// The key is pressed and then released over two frames; after that the overlay is gone.
		Input.SetKey("space", true);
		Engine.Frame();
		Input.SetKey("space", false);
		Engine.Frame();
		Assert.False(Shows("<desktopoverlay>"));
	}

	[Fact]
	public void TheCarDrivesSteersBrakesAndReversesAsTheControlsSay() {
		GameObject car = Race();
		Car drive = car.GetComponent<Car>();
		Rigidbody body = car.GetComponent<Rigidbody>();
		Vector3 start = car.transform.position, ahead = car.transform.forward;
		Input.SetAxis("Acceleration", 1);
		Engine.Run(2.5f);
		Assert.True(body.velocity.magnitude > 8);
		Assert.True(Vector3.Dot(car.transform.position - start, ahead) > 10);
		Assert.Equal("rollroad", car.transform.Find("Wheels/FL").GetComponent<AudioSource>().clip.name);
		EngineSound engine = car.GetComponent<EngineSound>();
		// At over 2000 revs the idle sample is silent, as the crossfade test's bands give.
		Assert.True(engine.acelerador > 2000 && engine.audioIdle.volume == 0);

		float heading = car.transform.eulerAngles.y;
		Input.SetAxis("Joy1LX", -1); // the pad's stick, through InputManager
		Engine.Run(0.7f);
		Input.SetAxis("Joy1LX", 0);
		// DeltaAngle from the old heading is negative for a turn to the left; the car must have
		// turned more than 20 degrees.
		Assert.True(Mathf.DeltaAngle(heading, car.transform.eulerAngles.y) < -20);

		Input.SetAxis("Acceleration", 0);
		Input.SetAxis("Brake", 1);
		Engine.Run(2);
		Assert.True(body.velocity.magnitude < 1);
		Assert.True(car.transform.Find("BrakeLights/BrakeLight0").GetComponent<Light>().enabled);
		Input.SetAxis("Brake", 0);
		Engine.Run(0.1f);
		Assert.False(car.transform.Find("BrakeLights/BrakeLight0").GetComponent<Light>().enabled);

		Input.SetAxis("Acceleration", -1);
		Engine.Run(2);
		// It must be flagged as reversing and also really moving backwards, at more than 2 units
		// per second along its own back.
		Assert.True(drive.reverseMoving && Vector3.Dot(body.velocity, car.transform.forward) < -2);
		Assert.True(Shows("\"R\""));
	}

	[Fact]
	public void SlidingLeavesSkidMarksAndAHardHitSquashesAConeThatRecovers() {
		GameObject car = Race();
		GameObject cone = GameObject.Find("Cone");
		// The cone sits 25 units straight ahead and half a unit up, so three seconds of full
		// throttle runs into it.
		cone.transform.position = car.transform.position + car.transform.forward * 25 + Vector3.up * 0.5f;
		Input.SetAxis("Acceleration", 1);
		Engine.Run(3);
		Assert.True(cone.GetComponent<ConeShrinker>().shrinked);
		Assert.Equal(0.06f, cone.transform.localScale.z, 3);
		Assert.True(car.transform.Find("CrashSound").GetComponent<AudioSource>().isPlaying);
		Assert.True(car.transform.Find("ConeSound").GetComponent<AudioSource>().volume > 0.3f);

		Input.SetAxis("Steering", -1);
		bool skid = false, smoke = false;
		// The flags are ORed over 30 frames, so a skid sound or smoke on any one frame counts.
		for (int f = 0; f < 30; f++) {
			Engine.Frame();
			skid |= car.transform.Find("Wheels/BL").GetComponent<AudioSource>().clip.name == "skidroad";
			smoke |= car.transform.Find("Wheels/BL/Smoke FX").GetComponent<ParticleEmitter>().emit;
		}
		Assert.True(skid && smoke);
		Assert.NotEmpty(Of<MeshFilter>("Skidmarks").mesh.triangles);

		Input.SetAxis("Acceleration", 0);
		// Five seconds without throttle is long enough for the squashed cone to grow back to its
		// full scale.
		Engine.Run(5);
		Assert.False(cone.GetComponent<ConeShrinker>().shrinked);
		Assert.Equal(0.3f, cone.transform.localScale.x);
	}

	[Fact]
	public void TheCameraFollowsTheCarAndChangesViewsOnTheButtons() {
		GameObject car = Race(seconds: 1);
		Transform camera = GameObject.Find("Camera").transform;
		Assert.True((camera.position - car.transform.position).magnitude < 10);
		Assert.True(camera.position.y > car.transform.position.y);
		Assert.InRange(Mathf.DeltaAngle(camera.eulerAngles.y, car.transform.eulerAngles.y), -2f, 2f); // behind it as it settles at the spawn
		// The Camera button steps through the views: Camera2, Camera3, then back to view 1.
		foreach (string view in new[] { "Camera2", "Camera3" }) {
			Host("button Camera");
			Assert.Equal(car.transform.Find(view).position, camera.position);
		}
		Host("button Camera");
		Assert.Equal(1, camera.GetComponent<CameraControl>().cameranumber);

		Input.SetButton("LookBack", true);
		Engine.Frame();
		Assert.Equal(car.transform.Find("Cameraback").position, camera.position);
		Input.SetButton("LookBack", false);
		Engine.Frame();
		// LookBack holds only while the button is down; letting it go clears the temporary view in
		// one frame.
		Assert.False(camera.GetComponent<CameraControl>().temcamera);

		Input.SetButton("TopView", true);
		Engine.Run(1);
		// The top view climbs over time, above 100 within a second, and drops back to height 3 on
		// the frame it is released.
		Assert.True(camera.GetComponent<CameraControl>().height > 100);
		Input.SetButton("TopView", false);
		Engine.Frame();
		Assert.Equal(3, camera.GetComponent<CameraControl>().height);

		Host("button MouseDriving"); // the wheel shows; grabbed, it steers as the mouse moves
		Host("click 640 500");
		Host("mouse Camera/DrivingWheel");
		// The drag moves 200 pixels to the right of the grab point, and the steering input reaches
		// 1.
		Host("click 840 500");
		Assert.Equal(1, DrivingWheelControl.mouseSteeringInput);
		Host("button MouseDriving");
		Assert.Null(GameObject.Find("Camera/DrivingWheel"));
		Assert.Equal(0, DrivingWheelControl.mouseSteeringInput);
	}

	[Fact]
	public void CheckpointsCountInOrderAndAPracticeFinishRatesTheTime() {
		GameObject car = Race();
		// Gate 1 before gate 0 does not count: gates count only in order.
		Pass(car, 1);
		Assert.Equal(0, CheckPointsControl.currentnumber);
		for (int cp = 0; cp <= 5; cp++) {
			Pass(car, cp);
			Assert.Equal(cp + 1, CheckPointsControl.currentnumber);
			// The screen line holds the label's newline written as a backslash and n, so the
			// search string escapes it the same way.
			Assert.True(Shows("Checkpoints\\n" + (cp + 1) + " / 6"));
		}
		Assert.True(Shows("<professional0>")); // well under the island's best time
		Assert.Equal(0, GUICounter.accelcontrol);
		Assert.True(Shows("<tachometer>") && Shows("<speedometer>") && Shows("Lap Time"));
	}

	[Fact]
	public void OnTheCounterCourseTheCheckpointsCountFromTheLast() {
		GUISettingss.countercourse = true;
		GameObject car = Race("Mediterranean Off-Road");
		// On the counter course, gate 0 is not the first to count. Gates 5 and then 4 do count,
		// which gives 2.
		Pass(car, 0);
		Assert.Equal(0, CheckPointsControl.currentnumber);
		Pass(car, 5);
		Pass(car, 4);
		Assert.Equal(2, CheckPointsControl.currentnumber);
	}

	[Fact]
	public void InAMatchThePlaceFollowsWhoLeadsAndDecidesTheResult() {
		GUISettingss.selectionMode = 1;
		// 5.5 s is 1.5 s after GO, long enough for the computer's car to pull ahead of the idle
		// player.
		GameObject car = Race(seconds: 5.5f);
		Assert.Equal("2nd", CheckPointsControl.myposition); // the computer drove off first
		Assert.True(Shows("2nd Place") && Shows("<radar>") && Shows("<radarpoint>"));
		// Five units ahead of the computer's car along its own forward axis.
		car.transform.position = GameObject.Find("CarAI").transform.TransformPoint(Vector3.forward * 5);
		Engine.Frame();
		Assert.Equal("1St", CheckPointsControl.myposition); // level on checkpoints, nearer the next one
		for (int cp = 0; cp <= 5; cp++) Pass(car, cp);
		Assert.True(Shows("<win0>"));
	}

	[Fact]
	public void TheComputerDrivesTheWaypointsHoldsBackWhenAheadAndReversesWhenStuck() {
		GUISettingss.selectionMode = 1;
		Race(seconds: 4);
		GameObject ai = GameObject.Find("CarAI");
		Car driver = ai.GetComponent<Car>();
		float throttle = 0;
		bool far = false;
		// Throttle is recorded only on frames where the player is at least 60 units behind.
		for (int f = 0; f < 360; f++) {
			Engine.Frame();
			if (CheckPointsControl.thedistance < 60) continue;
			far = true;
			throttle = Mathf.Max(throttle, driver.motorInput);
		}
		Assert.True(Car.WPnumber >= 2 && CheckPointsControl.opponentnumber > 0);
		Assert.True(far && throttle < 0.84f); // 50 / 60: the player is far behind

		Rigidbody body = ai.GetComponent<Rigidbody>();
		// Kinematic and with zero velocity, the car cannot move, so its script sees it as stuck.
		// Within 0.3 s it answers with full reverse.
		body.isKinematic = true;
		body.velocity = Vector3.zero;
		Engine.Run(0.3f);
		Assert.Equal(-1, driver.motorInput);
		body.isKinematic = false;
		Engine.Run(1);
		Assert.True(Vector3.Dot(body.velocity, ai.transform.forward) < 0);
		Engine.Run(1.5f);
		// After backing off for a while, it drives forward again.
		Assert.True(driver.motorInput > 0);
	}

	[Fact]
	public void OnTheCounterCourseTheComputerStepsItsWaypointsDown() {
		(GUISettingss.selectionMode, GUISettingss.countercourse) = (1, true);
		Race(seconds: 4.1f);
		// On the counter course its waypoints start at 38 and fall; four seconds later it is still
		// above 29.
		Assert.Equal(38, Car.WPnumber);
		Engine.Run(4);
		Assert.InRange(Car.WPnumber, 30, 37);
		Assert.Equal(1, CheckPointsControl.opponentnumber); // its first gate is CP5
	}

	[Fact]
	public void ManualGearsShiftOneAtATimeWithinTheBox() {
		GUISettingss.manualGear = true;
		Car car = Race().GetComponent<Car>();
		Input.SetAxis("Acceleration", 1);
		Engine.Run(1);
		Input.SetAxis("GearUp", 1);
		Engine.Run(0.1f);
		Assert.Equal(1, car.gear);
		Engine.Run(1);
		Assert.Equal(4, car.gear); // held: one gear each 0.1 s, to the top and no further
		Input.SetAxis("GearUp", 0);
		Input.SetAxis("GearDown", 1);
		Engine.Run(1);
		Assert.Equal(0, car.gear);
		Input.SetAxis("GearDown", 0);
		// No frame runs after GearDown is released, so change is checked as the last down-shift
		// left it.
		Assert.False(car.change);
	}

	[Fact]
	public void TheEngineSoundCrossfadesTheTwoSamplesAroundTheRevs() {
		Car car = Race(seconds: 2).GetComponent<Car>(); // braked before GO: the revs stay as set
		EngineSound sound = car.GetComponent<EngineSound>();
		AudioSource[] all = { sound.audioIdle, sound.audio1k, sound.audio2k, sound.audio4k, sound.audio6k, sound.audio8k, sound.audio10k, sound.audio12k };
		float[] revs = { 0, 1000, 2000, 4000, 6000, 8000, 10000, 12000 };
		foreach (float rpm in new[] { 1500f, 3000f, 7000f, 11000f }) {
			// The band is read back from acelerador itself, so the test does not depend on this
			// formula giving exactly rpm.
			car.motorSpeed = (rpm * 0.71f - 461.5f) / 68.125f;
			Engine.Frame();
			int band = Array.FindLastIndex(revs, r => r <= sound.acelerador);
			// If acelerador were 3000, band 2 (2000) gives up = 1000/2000 = 0.5. So audio2k and
			// audio4k would each play at 0.5, and audio4k's pitch would be 3000/4000 = 0.75.
			float up = (sound.acelerador - revs[band]) / (revs[band + 1] - revs[band]);
			for (int i = 0; i < all.Length; i++)
				Assert.Equal(i == band ? 1 - up : i == band + 1 ? up : 0, all[i].volume, 3);
			Assert.Equal(sound.acelerador / revs[band + 1], all[band + 1].pitch, 3);
		}
	}

	[Fact]
	public void TheLockedTrialEndsTheRaceAndOpensAbout() {
		Race(seconds: 1);
		// Moving the clock on 118 s and then 2 more shows that the trial's limit falls between
		// those two jumps.
		Time.time += 118;
		Engine.Frame();
		Assert.Equal("Tropical On-Road", Engine.ActiveScene);
		Time.time += 2;
		Engine.Run(0.1f);
		Assert.Equal("About", Engine.ActiveScene);

		GUISettingss.newisland = true;
		// With newisland set, the randomized island's trial lets four gates pass and ends the race
		// at the fifth.
		GameObject car = Race("Randomized On-Road", 5); // its trial: four checkpoints
		for (int cp = 0; cp < 4; cp++) Pass(car, cp);
		Assert.NotEqual("About", Engine.ActiveScene);
		Pass(car, 4);
		Assert.Equal("About", Engine.ActiveScene);
	}

	[Fact]
	public void WaterFogReflectionsRenderModeSplatZonesAndDirtColoursFollowTheScene() {
		// Without shadows: a matte road, no sun shadows and no cubemap camera.
		GUISettingss.noshadows = true;
		Race(seconds: 0.1f);
		Assert.Equal("roadMatte", Of<Renderer>("road").sharedMaterial.name);
		Assert.Equal(LightShadows.None, Of<Light>("Sun").shadows);
		Assert.Null(GameObject.Find("CubemapCamera"));

		GUISettingss.noshadows = false;
		GameObject car = Race();
		Assert.Equal("roadReflective", Of<Renderer>("road").sharedMaterial.name);
		Assert.Equal(LightShadows.Soft, Of<Light>("Sun").shadows);
		// Texture scale and offset are read before and after half a second to show the water and
		// waterfall are animated.
		Vector2 scale = Of<Renderer>("Water").material.mainTextureScale, offset = Of<Renderer>("Waterfall").material.mainTextureOffset;
		Engine.Run(0.5f);
		Assert.NotEqual(scale, Of<Renderer>("Water").material.mainTextureScale);
		Assert.NotEqual(offset, Of<Renderer>("Waterfall").material.mainTextureOffset);
		Assert.Equal(MaterialSwap.browncolor, car.transform.Find("Wheels/FL/Dirt FX").GetComponent<ParticleAnimator>().colorAnimation[0]);

		Input.SetAxis("Acceleration", 1); // off the road's bend onto the grass: dark dirt
		Engine.Run(5);
		Assert.Equal(MaterialSwap.darkbrowncolor, car.transform.Find("Wheels/BL/Dirt FX").GetComponent<ParticleAnimator>().colorAnimation[0]);
		// With reflections on, the cubemap camera stays on the car's body as the car moves.
		Assert.Equal(car.transform.Find("Carroceria/Body").position, GameObject.Find("CubemapCamera").transform.position);

		car.transform.position = GameObject.Find("SandZone").transform.position;
		Engine.Run(0.1f);
		// Entering the zone hands its splat map to the shared static that every Wheel reads.
		Assert.Same(Of<AssignSplatMap>("SandZone").splatMap, Wheel.splatMap);

		float fog = RenderSettings.fogDensity;
		car.transform.position = new Vector3(500, 1.5f, 700); // down in the channel, under the water
		Host("button Camera");
		Engine.Frame();
		// Below the water line, the fog switches to 0.1.
		Assert.Equal(0.1f, RenderSettings.fogDensity);
		Assert.NotEqual(fog, RenderSettings.fogDensity);
	}
}
