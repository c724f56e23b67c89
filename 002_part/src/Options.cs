/*
 * Holds the game options. It mirrors a UI slider into the saved mouse sensitivity, toggles audio
 * pause with M, and clears all saves on click. The audio state is kept in a static flag so it
 * carries between scenes, and Awake applies it to AudioListener again.
 */
using System;
using Colorful;
using LanleLia.Save;
using UnityEngine;
using UnityEngine.UI;
[Serializable]
public class Options : MonoBehaviour
{
    public Options()
    {
        this.mSensitivity = 1f;
    }
    public virtual void Awake()
    {
        var graphicsDeviceVendor = SystemInfo.graphicsDeviceVendor.ToLower();
        if (Options.audioIsOff)
            AudioListener.pause = true;
        else
            AudioListener.pause = false;
    }
    public virtual void Start()
    {
        // Defaults to 1.0 when no value has been saved.
        this.sensitivitySlider.value = SaveMap.GetFloat("MouseSensitivity", 1.0f);
    }
    public virtual void Update()
    {
        this.mSensitivity = this.sensitivitySlider.value;
        // Saves the slider value every frame, so the stored setting follows the slider without a
        // call to SetOptions.
        SaveMap.SetFloat ("MouseSensitivity", mSensitivity);
        if (Input.GetKeyDown(KeyCode.M))
        {
            // Both values flip together, so the static flag stays in step with the listener for
            // the next Awake.
            AudioListener.pause = !AudioListener.pause;
            Options.audioIsOff = !Options.audioIsOff;
        }
    }
    public virtual void OnClick()
    {
        SaveMap.DeleteAll();
        Debug.Log("Saves deleted");
    }
    public virtual void SetOptions()
    {
        SaveMap.SetFloat("MouseSensitivity", this.mSensitivity);
    }
    public float mSensitivity;
    [System.NonSerialized]
    public static bool audioIsOff = false;
    public Slider sensitivitySlider;
    public Button deleteButton;
    public Kuwahara kuwahara;
    static Options()
    {
        audioIsOff = false;
    }
    public virtual void Main()
    {
    }
}
