/*
 * Keeps game settings in static fields shared across scenes; LoadParameters fills them from
 * SaveMap with per-key defaults, and SaveParameters writes them back and asks the SaveManager to
 * persist them. A quality of -1, meaning nothing saved, triggers a hardware check that picks
 * quality and halfRes.
 */
using UnityEngine;
using LanleLia.Save;

public static class GameClass
{
    public static Resolution resolution;
    public static string language;
    public static int musicVolume;
    public static int sfxVolume;
    public static bool vsync;
    public static int quality;
    public static bool fullscreen;
    public static int textSize;
    public static int overscan;
    public static int controls;
    public static int lastUsedCar;
    public static int rumble;
    public static int textSpeed;
    public static bool halfRes;
    public static bool superfluid;
    public static bool showQualityOption;
    public static int kuwahara;
    public static int dof;
    /// <summary>
    /// Neither LoadParameters nor SaveParameters touches startFrom, so it keeps 1 unless other code
    /// sets it.
    /// </summary>
    public static int startFrom = 1;

    public static void LoadParameters()
    {
        resolution = new Resolution();

        resolution.width = SaveMap.GetInt("ResolutionWidth");
        resolution.height = SaveMap.GetInt("ResolutionHeight");

        language = SaveMap.GetString("currLang", "");
        musicVolume = SaveMap.GetInt("MusicVolume", 5);
        sfxVolume = SaveMap.GetInt("SFXVolume", 5);
        vsync = SaveMap.GetBool("VSync", true);

        fullscreen = SaveMap.GetBool("Fullscreen", Screen.fullScreen);
        overscan = SaveMap.GetInt("Overscan", 0);
        controls = SaveMap.GetInt("Controls", 0);
        lastUsedCar = SaveMap.GetInt("LastUsedCar", 0);
        textSize = SaveMap.GetInt("bigText", 1);
        rumble = SaveMap.GetInt("Rumble", 1);
        textSpeed = SaveMap.GetInt("TextSpeed", 4);
        kuwahara = SaveMap.GetInt("Kuwahara", 0);
        dof = SaveMap.GetInt("Dof", 0);

        // -1 marks that no choice is saved; the detection below replaces it.
        quality = SaveMap.GetInt("Quality", -1);

        showQualityOption = SaveMap.GetBool("showQualityOption", true);
        superfluid = SaveMap.GetBool("superfluid", false);

        // halfRes is derived here, not loaded: any stored quality other than 0 means half
        // resolution, and the detection below overrides this when quality is -1.
        halfRes = quality != 0;

        // SystemInfo gives memory in megabytes and CPU speed in megahertz. Only a device with more
        // than 3500 MB, at least 8 cores, over 2300 MHz and a model name without LITE gets quality
        // 0 at full resolution; every other case gets quality 1 with halfRes.
        if (quality == -1)
        {
            Debug.Log("ram " + SystemInfo.systemMemorySize + " gfx " + SystemInfo.graphicsMemorySize + " cpu " + SystemInfo.processorCount + " cpu speed " + SystemInfo.processorFrequency + " gpu " + SystemInfo.graphicsDeviceName);
            if (SystemInfo.systemMemorySize > 3500)
                if (SystemInfo.processorCount >= 8)
                    if (SystemInfo.processorFrequency > 2300)
                        if (!SystemInfo.deviceModel.ToUpper().Contains("LITE"))
                        {
                            quality = 0;
                            halfRes = false;
                        }
                        else
                        {
                            quality = 1;
                            halfRes = true;
                        }
                    else
                    {
                        quality = 1;
                        halfRes = true;
                    }
                else
                {
                    quality = 1;
                    halfRes = true;
                }
            else if (SystemInfo.systemMemorySize < 2500)
            {
                // Below 2500 MB the superfluid flag is also forced on, while from 2500 to 3500 MB
                // the loaded value is kept; for example, 3072 MB lands in the last branch with
                // quality 1 and halfRes true.
                quality = 1;
                superfluid = true;
                halfRes = true;
            }
            else
            {
                quality = 1;
                halfRes = true;
            }
        }
    }

    /// <summary>
    /// Only stores the values. The disk write happens through the SaveManager on the
    /// "LanleLiaManager" object, which has to be in the scene or the lookup fails.
    /// </summary>
    public static void SaveParameters()
    {
        SaveMap.SetInt("ResolutionWidth", resolution.width);
        SaveMap.SetInt("ResolutionHeight", resolution.height);

        SaveMap.SetString("currLang", language);
        SaveMap.SetInt("MusicVolume", musicVolume);
        SaveMap.SetInt("SFXVolume", sfxVolume);
        SaveMap.SetBool("VSync", vsync);
        SaveMap.SetInt("Quality", quality);
        SaveMap.SetBool("Fullscreen", fullscreen);
        SaveMap.SetInt("bigText", textSize);
        SaveMap.SetInt("Overscan", overscan);
        SaveMap.SetInt("Controls", controls);
        SaveMap.SetInt("LastUsedCar", lastUsedCar);
        SaveMap.SetInt("Rumble", rumble);
        SaveMap.SetInt("TextSpeed", textSpeed);
        // HalfRes is stored, but LoadParameters recomputes halfRes from quality instead of reading
        // this key.
        SaveMap.SetBool("HalfRes", halfRes);
        SaveMap.SetInt("Kuwahara", kuwahara);
        SaveMap.SetInt("Dof", dof);

        SaveMap.SetBool("showQualityOption", showQualityOption);
        SaveMap.SetBool("superfluid", superfluid);

        ((SaveManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(SaveManager))).Save();
    }
}
