/*
 * Stays alive across scene loads. Only while running in the editor, it saves a numbered PNG
 * screenshot to the working directory each time C is pressed.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class CaptureScreenshots : MonoBehaviour
{
	private int scaleFactor;

	private string folderName;

	private int count;

	public CaptureScreenshots()
	{
		scaleFactor = 1;
		folderName = "WOA_SCREENS";
		count = 1;
	}

	public virtual void Awake()
	{
		DontDestroyOnLoad(transform.gameObject);
	}

	public virtual void Update()
	{
		if (Application.isEditor && Input.GetKeyDown("c"))
		{
			string path = Directory.GetCurrentDirectory() + "/";
			string filename = string.Format("{0}/WOA" + count + ".png", path);
			// A scale factor of 1 captures at the current screen resolution.
			ScreenCapture.CaptureScreenshot(filename, scaleFactor);
			// Each capture gets the next number, for example WOA1.png, then WOA2.png.
			count++;
		}
	}

	public virtual void Main()
	{
	}
}
