/*
 * Drives scene lighting and colour. Awake sets up night or day lighting, post effects, the sun
 * angles for the starting level and an optional downscaled render texture. Update then blends
 * three groups of material colours between two location palettes and rotates the sun. The blend
 * fraction is time since level load over dayLength, or, when distanceBased is set, the car's
 * progress along the primary road or the time elapsed on a branch. On the first branch frame, the
 * current material colours are copied into the start location's palette, so the branch blend
 * starts from what is on screen.
 */
using System;
using Colorful;
using OptFX;
using UnityEngine;
using UnityEngine.UI;
[Serializable]
public class LOCATIONSCOLORS
{
    public LOCATIONS locationName ;
    public Color[] mainColors;
    public Color[] secondaryColors;
    public Color[] alternateColors;
    public Material seaMaterial;
    public Material seaMobileMaterial;
}
[Serializable]
public class SUNANGLES
{
    public Vector3 startSunAngle;
    public Vector3 endSunAngle;
}
[Serializable]
public class PaletteManager : MonoBehaviour
{
    public PaletteManager()
    {
        this.dayLength = 120f;
        this.cameraColorIndex = 3;
        this.transparentMaterialIndex = 1;
        this.emittiveMatIndex = 3;
        this.startColor = new UnityScript.Lang.Array();
        this.locationsColors = new LOCATIONSCOLORS[6];
        this.scaleResolutionBy = 2f;
        this.renderTextureAntiAliasing = 8;
        this.paletteChange = true;
        this.rotateSun = true;
        this.firstTimeOnBranch = true;
        this.changePaletteBranchTime = 60f;
    }
    public virtual void Awake()
    {
        Kuwahara kuw = (Kuwahara)Camera.main.GetComponent(typeof(Kuwahara));
        // A value of 0 turns the effect off; any other value is used as its radius.
        if (GameClass.kuwahara == 0)
            kuw.enabled = false;
        else
            kuw.Radius = GameClass.kuwahara;
        MonoBehaviour dof = (MonoBehaviour)Camera.main.GetComponent("DOFBlur");
        // Depth-of-field blur is on only when the setting equals 1.
        dof.enabled = GameClass.dof == 1;


        if (PaletteManager.isNightTime)
        {
            //In night scene change ambient light :)
            RenderSettings.ambientLight = this.nightShadowColor;
            this.bloom.enabled = true;
            sun.color = nightSunColor;
            sun.shadows = LightShadows.None;
            // At night the emissive material glows with the car light colour and the window
            // texture.
            this.mainMaterials[this.emittiveMatIndex].SetColor("_EmissionColor", this.carLightsMaterial.color);
            this.mainMaterials[this.emittiveMatIndex].SetTexture("_EmissionMap", this.nightWindowTexture);
            this.carLightsMaterial.SetColor("_EmissionColor", this.carLightsMaterial.color);
            this.carLightsMaterial.EnableKeyword("_EMISSION");
            this.carStopsMaterial.SetColor("_EmissionColor", this.carStopsColor);
            this.carStopsMaterial.EnableKeyword("_EMISSION");
            this.carWindowsMaterial.SetColor("_EmissionColor", this.carWindowsColor);
            this.carWindowsMaterial.EnableKeyword("_EMISSION");
            SuperFilter superFilter = (SuperFilter)Camera.main.GetComponent(typeof(SuperFilter));
            superFilter.mChromeShift = 0;
            superFilter.mBrightness = 0;
            superFilter.mContrast = 1f;
            // Lowering red and raising blue gives the night image a cooler tint.
            superFilter.mRedBias = -0.1f;
            superFilter.mGreenBias = -0.02f;
            superFilter.mBlueBias = 0.08f;
        }
        else
        {
            RenderSettings.ambientLight = this.dayShadowColor;
            this.sun.enabled = true;
            this.bloom.enabled = false;
            this.mainMaterials[this.emittiveMatIndex].SetColor("_EmissionColor", Color.black);
            this.mainMaterials[this.emittiveMatIndex].SetTexture("_EmissionMap", null);
            this.carLightsMaterial.SetColor("_EmissionColor", Color.black);
            this.carStopsMaterial.SetColor("_EmissionColor", Color.black);
            this.carWindowsMaterial.SetColor("_EmissionColor", Color.black);
        }
        // Rome maps to entry 0, Civitavecchia and Bracciano to 1, and Piombino and Siena to 2; any
        // other location keeps 0. sunAnglesPerLevel therefore needs at least three entries.
        int iLevel = 0;
        if (MissionManager.startLocation == LOCATIONS.Rome_l0)
            iLevel = 0;
        else
        {
            if (MissionManager.startLocation == LOCATIONS.Civitavecchia_l1 ||
                MissionManager.startLocation == LOCATIONS.Bracciano_l2)
                iLevel = 1;
            else
            {
                if (MissionManager.startLocation == LOCATIONS.Piombino_l3 ||
                    MissionManager.startLocation == LOCATIONS.Siena_l4)
                    iLevel = 2;
            }
        }
        this.startSunAngle = this.sunAnglesPerLevel[iLevel].startSunAngle;
        this.endSunAngle = this.sunAnglesPerLevel[iLevel].endSunAngle;
        //Rendertexture
        if (!GameClass.halfRes && !GameClass.superfluid) //workaround se disattivo upscale blocca il sistema
            this.useRenderTexture = false;
        // Reached with useRenderTexture true only when halfRes or superfluid is set.
        if (this.useRenderTexture)
        {
            this.guiRenderTexture.transform.parent.gameObject.SetActive(true);
            int width = Screen.currentResolution.width;
            int height = Screen.currentResolution.height;
            // The divisor is 4 with halfRes and superfluid, 2 with halfRes alone, and 1 otherwise;
            // for example, 1920x1080 divided by 4 gives 480x270.
            if (GameClass.halfRes)
            {
                if (GameClass.superfluid)
                    this.scaleResolutionBy = 4f;
                else
                    this.scaleResolutionBy = 2f;
            }
            else
                this.scaleResolutionBy = 1f;
            // Both orientations use the same size; only the texture name differs.
            if (splash.fixPortrait)
            {
                this.rendertexture = new RenderTexture((int)(width / this.scaleResolutionBy),
                    (int)(height / this.scaleResolutionBy), 24, RenderTextureFormat.ARGB32);
                this.rendertexture.name = "rendertexturePortrait";
            }
            else
            {
                this.rendertexture = new RenderTexture((int)(width / this.scaleResolutionBy),
                    (int)(height / this.scaleResolutionBy), 24, RenderTextureFormat.ARGB32);
                this.rendertexture.name = "rendertextureLandscape";
            }
            this.rendertexture.antiAliasing = this.renderTextureAntiAliasing;
            this.rendertexture.Create();
        }
    }
    public virtual void OnDestroy()
    {
        // Releases the texture only when Awake created it.
        if (this.useRenderTexture)
            this.rendertexture.Release();
    }
    public virtual void Start()
    {
        // Quality level 0 targets 60 fps; every other level targets 30.
        if (GameClass.quality == 0)
            Application.targetFrameRate = 60;
        else
            Application.targetFrameRate = 30;
    }
    public virtual void Update()
    {
        if (this.paletteChange)
        {
            if (this.roadGen.playerCar.onBranch)
            {
                // Copies the current material colours into the start location's arrays once,
                // overwriting that palette, so the branch blend starts from the colours already
                // reached on the main road.
                if (this.firstTimeOnBranch)
                {
                    //set start colors
                    this.SetColorsFromMaterials(this.locationsColors[(int)this.decGen.startLocation].mainColors,
                        this.mainMaterials);
                    this.SetColorsFromMaterials(this.locationsColors[(int)this.decGen.startLocation].secondaryColors,
                        this.secondaryMaterials);
                    this.SetColorsFromMaterials(this.locationsColors[(int)this.decGen.startLocation].alternateColors,
                        this.alternateMaterials);
                    this.firstTimeOnBranch = false;
                }
                // On a branch the blend runs from the start location to the secondary location;
                // otherwise it runs to the end location.
                this.PaletteAssign(this.decGen.startLocation, this.decGen.secondaryLocation);
            }
            else
            {
                this.PaletteAssign(this.decGen.startLocation, this.decGen.endLocation);
            }
        }
        // The transparent material and the camera background follow chosen secondary material
        // colours, so cameraColorIndex and transparentMaterialIndex must be valid indices into
        // secondaryMaterials.
        this.transparentMaterial.color = this.secondaryMaterials[this.transparentMaterialIndex].color;

        //Camera background
        Camera.main.backgroundColor = this.secondaryMaterials[this.cameraColorIndex].color;
        //Emission material
        if (PaletteManager.isNightTime)
            this.mainMaterials[this.emittiveMatIndex].SetColor("_EmissionColor", this.carLightsMaterial.color);
        //Rendertexture
        if (this.useRenderTexture)
        {
            Camera.main.targetTexture = this.rendertexture; // set the cameras target texture
            this.guiRenderTexture.texture = this.rendertexture; //set the raw image texture
            GameObject logoCamera = GameObject.Find("CameraLogo");
            if (logoCamera)
                ((Camera)logoCamera.GetComponent(typeof(Camera))).targetTexture = this.rendertexture;
        }
    }
    public virtual void PaletteAssign(LOCATIONS startLocation, LOCATIONS endLocation)
    {
        // For example, dayLength 120 and 60 s since load gives 0.5. sunPercentage stays 0 unless
        // distanceBased is set, so in time mode the sun holds its start angle.
        float percentage = Time.timeSinceLevelLoad / this.dayLength;
        float sunPercentage = 0;
        if (this.distanceBased)
        {
            if (this.roadGen.playerCar.onBranch)
            {
                // The value is read before it is advanced, so the first branch frame blends at 0.
                // With changePaletteBranchTime 60 it reaches 1 after 60 s; Color.Lerp and
                // Quaternion.Slerp clamp larger values, so the colours then hold at the end
                // palette.
                percentage = this.elapsedTime;
                sunPercentage = percentage;
                this.elapsedTime += Time.deltaTime / this.changePaletteBranchTime;
            }
            else
            {
                // The road generator's traffic position is used directly as both the colour and
                // the sun fraction.
                sunPercentage = this.roadGen.GetTrafficPosition(true, this.roadGen.primary_road_length);
                percentage = sunPercentage;
            }
        }
        this.PaletteAssignFromPercentage(startLocation, endLocation, percentage, sunPercentage);
    }
    public virtual void PaletteAssignFromPercentage(LOCATIONS startLocation, LOCATIONS endLocation, float percentage,
        float sunPercentage)
    {
        // Palettes are picked by casting LOCATIONS to int, so locationsColors needs an entry at
        // each location index used.
        this.UpdateColors(this.mainMaterials, this.locationsColors[(int)startLocation].mainColors,
            this.locationsColors[(int)endLocation].mainColors, percentage);
        this.UpdateColors(this.secondaryMaterials, this.locationsColors[(int)startLocation].secondaryColors,
            this.locationsColors[(int)endLocation].secondaryColors, percentage);
        this.UpdateColors(this.alternateMaterials, this.locationsColors[(int)startLocation].alternateColors,
            this.locationsColors[(int)endLocation].alternateColors, percentage);
        if (this.rotateSun)
            this.sun.transform.rotation = Quaternion.Slerp(Quaternion.Euler(this.startSunAngle),
                Quaternion.Euler(this.endSunAngle), sunPercentage);
    }
    public virtual void UpdateColors(Material[] materials, Color[] startColors, Color[] endColors, float percentage)
    {
        for (int i = 0; i < materials.Length; i++)
        {
            // If the materials outnumber either colour array, the method returns on the first pass
            // with nothing changed, so no colour index can run out of range.
            if (materials.Length > startColors.Length || materials.Length > endColors.Length)
                return;
            // Null material slots are skipped, but their colour entries still take up the index.
            if (materials[i] != null)
                materials[i].color = Color.Lerp(startColors[i], endColors[i], percentage);
        }
    }
    /// <summary>
    /// Writes into the given array in place, which changes the palette stored in locationsColors.
    /// colors must be at least as long as materials.
    /// </summary>
    public virtual void SetColorsFromMaterials(Color[] colors, Material[] materials)
    {
        for (int i = 0; i < materials.Length; i++)
        {
            if (materials[i] != null)
                colors[i] = materials[i].color;
        }
    }
    public DecorationsGenerator decGen;
    public RoadGenerator roadGen;
    public float dayLength;
    public Material[] mainMaterials;
    public Material[] secondaryMaterials;
    public Material[] alternateMaterials;
    public Material transparentMaterial;
    public Material carLightsMaterial;
    public int cameraColorIndex;
    public int transparentMaterialIndex;
    public Material carStopsMaterial;
    public Color carStopsColor;
    public Material carWindowsMaterial;
    public Color carWindowsColor;
    public int emittiveMatIndex;
    public Texture nightWindowTexture;
    public Color nightShadowColor;
    public Color dayShadowColor;
    public Color nightSunColor;
    public Light sun;
    public FastBloom bloom;
    [System.NonSerialized]
    public static bool isNightTime;
    private UnityScript.Lang.Array startColor = new UnityScript.Lang.Array();
    private Material originalSeaMat;
    private GameObject sea;
    /// <summary>
    /// Six slots, one per location index.
    /// </summary>
    public LOCATIONSCOLORS[] locationsColors = new LOCATIONSCOLORS[6];
    /// <summary>
    /// Divisor applied to the screen resolution when the render texture is built in Awake.
    /// </summary>
    private float scaleResolutionBy = 2f;
    //antialiasing
    public int renderTextureAntiAliasing;
    public bool useRenderTexture;
    public RawImage guiRenderTexture;
    public RenderTexture rendertexture;
    public bool paletteChange = true;
    public bool rotateSun = true;
    /// <summary>
    /// Indexed 0 to 2 by the level chosen in Awake.
    /// </summary>
    public SUNANGLES[] sunAnglesPerLevel;
    private Vector3 startSunAngle;
    private Vector3 endSunAngle;
    private bool firstTimeOnBranch = true;
    public PaletteAsset paletteAsset;
    public bool distanceBased;
    /// <summary>
    /// Blend progress on a branch, advanced by deltaTime / changePaletteBranchTime each frame while
    /// the car is on a branch.
    /// </summary>
    private float elapsedTime = 0;
    private float changePaletteBranchTime = 60f;
    public virtual void Main()
    {
    }
}
