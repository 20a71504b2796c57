/*
 * Keeps a live reflection cubemap for this object. A hidden camera at the object's position
 * renders into a cube RenderTexture that is bound to the shared material's _Cube slot. Start sets
 * this up only when GUISettingss.noshadows and PlayIntroSound.isMobile are both false, then runs
 * CubemapLoop. Each frame, that loop either rebuilds the texture at a speed-dependent size or
 * refreshes some of its faces.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class OneFaceReflection : MonoBehaviour
{
	private int cubemapSize = 128;

	private Camera cam;

	private RenderTexture rtex;

	public Material skyMaterial;

	private Skybox tbox;

	[NonSerialized]
	public static bool updatecm;

	private bool secvar;

	private int facecount;

	public virtual void Start()
	{
		if (!GUISettingss.noshadows && !PlayIntroSound.isMobile)
		{
			InitCubemap();
			StartCoroutine(CubemapLoop());
		}
		updatecm = false;
		secvar = false;
	}

	public virtual IEnumerator CubemapLoop()
	{
		while (true)
		{
			bool switchsize = false;
			float mySpeed = transform.parent.parent.GetComponent<Rigidbody>().velocity.magnitude;
			// The speed here is the grandparent Rigidbody's. Drops to 64 above 40 and returns to
			// 128 only below 30, so between 30 and 40 the size holds instead of flipping every
			// frame.
			if (!(mySpeed <= 40f) && cubemapSize == 128)
			{
				cubemapSize = 64;
				switchsize = true;
			}
			if (!(mySpeed >= 30f) && cubemapSize == 64)
			{
				cubemapSize = 128;
				switchsize = true;
			}
			if (switchsize)
			{
				UnityEngine.Object.DestroyImmediate(rtex);
				rtex = new RenderTexture(cubemapSize, cubemapSize, 16);
				rtex.isPowerOfTwo = true;
				rtex.isCubemap = true;
				rtex.hideFlags = HideFlags.HideAndDontSave;
				GetComponent<Renderer>().sharedMaterial.SetTexture("_Cube", rtex);
				// Mask 63 sets all six face bits, so the new texture is filled at once.
				cam.RenderToCubemap(rtex, 63);
			}
			else
			{
				cam.transform.position = transform.position;
				// Two faces render every frame, and facecount rotates through four others, so the
				// whole cube refreshes every four frames.
				cam.RenderToCubemap(rtex, 4);
				cam.RenderToCubemap(rtex, 2);
				if (facecount == 1)
				{
					cam.RenderToCubemap(rtex, 16);
				}
				if (facecount == 2)
				{
					cam.RenderToCubemap(rtex, 8);
				}
				if (facecount == 3)
				{
					cam.RenderToCubemap(rtex, 32);
				}
				if (facecount == 4)
				{
					cam.RenderToCubemap(rtex, 1);
				}
				facecount++;
				if (facecount > 4)
				{
					facecount = 1;
				}
			}
			yield return null;
		}
	}

	public virtual void InitCubemap()
	{
		// The camera stays disabled so it renders only through RenderToCubemap. The Car layer is
		// masked out so the car is not reflected in itself.
		if (!cam)
		{
			GameObject camGo = new GameObject("CubemapCamera", typeof(Camera));
			camGo.hideFlags = HideFlags.HideAndDontSave;
			camGo.transform.position = transform.position;
			camGo.transform.rotation = Quaternion.identity;
			cam = camGo.GetComponent<Camera>();
			cam.renderingPath = RenderingPath.VertexLit;
			cam.clearFlags = CameraClearFlags.Skybox;
			cam.farClipPlane = 100f;
			cam.cullingMask = cam.cullingMask & ~(1 << LayerMask.NameToLayer("Car"));
			cam.enabled = false;
		}
		if (!rtex)
		{
			rtex = new RenderTexture(cubemapSize, cubemapSize, 16);
			rtex.isPowerOfTwo = true;
			rtex.isCubemap = true;
			rtex.hideFlags = HideFlags.HideAndDontSave;
			GetComponent<Renderer>().sharedMaterial.SetTexture("_Cube", rtex);
		}
		cam.transform.position = transform.position;
		cam.RenderToCubemap(rtex, 63);
	}

	public virtual void OnDisable()
	{
		UnityEngine.Object.DestroyImmediate(tbox);
		if (cam) UnityEngine.Object.DestroyImmediate(cam.gameObject);
		UnityEngine.Object.DestroyImmediate(rtex);
	}
}
