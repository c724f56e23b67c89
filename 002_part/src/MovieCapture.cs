/*
 * Captures screen images from keyboard input. C saves a single desktop screenshot, R toggles
 * frame-by-frame recording into a numbered take folder, and K renders the assigned cameras
 * offscreen at a scaled resolution and writes a timestamped PNG. Update runs a three-state value
 * in startRecoring (0 idle, 1 start requested, 2 recording), so the folder is created and the
 * capture frame rate is set once per take. The take counter is kept across sessions in
 * PlayerPrefs, and the object survives scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
[Serializable]
public class MovieCapture : MonoBehaviour
{
    public virtual void Awake()
    {
        // Keeps this object across scene loads, so the recording state and counters are kept when
        // scenes change.
        DontDestroyOnLoad(transform.gameObject);
        // Restores the last take number, so new takes continue the numbering after a restart.
        take = PlayerPrefs.GetInt("take", 0);
    }
    public virtual void Update()
    {
        if (Input.GetKeyDown("c"))
        {
            var saveFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/";
            var screenShotName = string.Format("{0}/WoA" + this.count + ".png", saveFolder);
            ScreenCapture.CaptureScreenshot(screenShotName, scaleFactor);
            this.count++;
        }
        if (Input.GetKeyDown("r"))
        {
            this.recording = !this.recording;
            if (this.recording)
            {
                // Only switching on increments the take. It is saved before state 1 builds the
                // folder name from PlayerPrefs, so the folder and file names agree.
                this.take++;
                PlayerPrefs.SetInt("take", this.take);
            }
        }
        if (this.recording && this.startRecoring == 0)
            this.startRecoring = 1;
        if (!this.recording && this.startRecoring == 2)
        {
            this.startRecoring = 0;
            // Zero returns game time to normal real-time stepping.
            Time.captureFramerate = 0;
        }
        if (this.startRecoring == 1)
        {
            // captureFramerate makes game time advance 1/60 s per rendered frame, whatever the
            // real time, so each captured image is one movie frame.
            Time.captureFramerate = this.frameRate;
            this.realFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/" + this.folderName + PlayerPrefs.GetInt("take", 0);
            Directory.CreateDirectory(this.realFolder);
            this.startRecoring = 2;
        }
        if (this.recording)
        {
            // The frame count is padded to four digits; for example, frame 37 in take 2 gives
            // "0037 shotWoA_take2.png" in the take folder.
            var screen = string.Format("{0}/{1:D04} shotWoA" + "_take" + this.take.ToString() + ".png", this.realFolder, Time.frameCount );
            ScreenCapture.CaptureScreenshot(screen);
        }
    }
    public static string ScreenShotName(int width, int height)
    {
        return string.Format("{0}/WOAscreen_{1}x{2}_{3}.png", Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
            width, height,
            System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }
    public virtual void LateUpdate()
    {
        if (Input.GetKeyDown("k"))
            StartCoroutine(SaveScreenshot());
    }
    public virtual IEnumerator SaveScreenshot()
    {
        int resWidth = Screen.width * this.scaleFactor;
        int resHeight = Screen.height * this.scaleFactor;
        // Waits until the frame has finished rendering before any pixels are read.
        yield return new WaitForEndOfFrame();
        RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
        // Every camera renders into the same texture, and ReadPixels copies the full area into the
        // same region of screenShot after each one.
        for (int i = 0; i < this.cameras.Length; i++)
        {
            this.cameras[i].targetTexture = rt;
            this.cameras[i].Render();
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            this.cameras[i].targetTexture = null;
        }
        RenderTexture.active = null;
        Destroy(rt);
        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);
        string filename = ScreenShotName(resWidth, resHeight);
        File.WriteAllBytes(filename, bytes);
        Debug.Log(string.Format("Took screenshot to: {0}", filename));
    }
    public int scaleFactor = 1;
    private string folderName = "WoA_TRAILER";
    private string realFolder = string.Empty;
    private int frameRate = 60;
    public bool recording = false;
    public UnityEngine.Camera[] cameras;
    private int startRecoring = 0;
    private int take = 0;
    private int count = 1;
    public virtual void Main()
    {
    }
}
