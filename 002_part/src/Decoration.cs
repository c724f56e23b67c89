using UnityEngine;

[System.Serializable]
public class Decoration : MonoBehaviour
{
    public DECORATIONTYPES decorationType;
    public TERRAINTYPES terrainType;
    public bool unique = false;  //assigns to a single roadblock
    public Vector2 distanceFromStart = new Vector2(0, 0.75f);   //this may be a range
    public float distanceFromRoadCenter = 0;
    public Renderer[] decorationMeshes;  //0 for 2D textures, 1 for Billboards
    public Texture2D[] decorationTextures;
    public int alternateColorMeshIndex = 0;
    public Material[] alternateColorMaterials;  //material that could change on decoration
    public bool randomRotation = false;
    public float randomSize;
    public float rarity;
    public int series;  //a limit on how many times this decoration can appear in a series
    public Decoration[] serieVariant;
    public int rowSpawnMin = 0;  //if greated than 0, you'll start randomly on a group of spawns
    public float rowSpawnMax = Mathf.Infinity;  //maximum decorations per street, to avoid rainbow road landscape, in a infinite game the decorations will be recycled
    public bool avoidGrid = false; //if the decoration is going to be spawned with a noise variance or normally
    public float noiseVariance = 0.3f;
    public RoadBlock assignedToRoadblock = null;
    public string pointOfInterest = string.Empty;  //use this to avoid tricking player about PointOfInterest distance to player

    private Transform billTransform;  //billboard transform to always face camera



    //initialize when performance is not an issue, since it will initialize all decorations with textures
    public virtual void Initialize(bool firstTime, float randomValue)
    {
        // Both ends of the distance range must lie in [0, 0.75]; out-of-range values are only
        // logged, not clamped.
        if (distanceFromStart.x > 0.75f || distanceFromStart.x < 0 || distanceFromStart.y > 0.75f || distanceFromStart.y < 0) Debug.LogError(gameObject.name + " road distance needs to be between 0 and 0.75");
        if (rarity > 1 || rarity < 0) Debug.LogError(gameObject.name + " rarity needs to be between 0 and 1");

        Texture2D tex2D;
        Renderer renderer;

        //CHANGE TEXTURE
        if (decorationType == DECORATIONTYPES.is2D)
        {
            // The first call picks randomly; later calls map randomValue in [0,1) onto an index,
            // e.g. 0.6 with 5 textures gives index 3. A randomValue of exactly 1 would index past
            // the end.
            if (firstTime)
                tex2D = decorationTextures[UnityEngine.Random.Range(0, decorationTextures.Length)];
            else
                tex2D = decorationTextures[Mathf.FloorToInt(randomValue * decorationTextures.Length)];

            renderer = decorationMeshes[0].GetComponent<Renderer>();
            // The pooled material is built from the texture and the renderer's material, and
            // assigned as shared so renderers can reuse it.
            renderer.sharedMaterial = MaterialPool.Instance.getMaterial(tex2D, renderer.sharedMaterial);


        }

        //CHANGE TEXTURE
        if (decorationType == DECORATIONTYPES.isBillboard)
        {
            if (firstTime)
                tex2D = decorationTextures[UnityEngine.Random.Range(0, decorationTextures.Length)];
            else
                tex2D = decorationTextures[Mathf.FloorToInt(randomValue * decorationTextures.Length)];

            renderer = decorationMeshes[1].GetComponent<Renderer>();
            renderer.sharedMaterial = MaterialPool.Instance.getMaterial(tex2D, renderer.sharedMaterial);

            // The billboard's parent, not the mesh itself, is the transform that gets rotated.
            billTransform = decorationMeshes[1].transform.parent;
            // The rotation is copied from the camera once, at initialization.
            billTransform.rotation = Camera.main.transform.rotation;
        }



        //CHANGE MATERIAL COLOR
        if (alternateColorMaterials.Length > 0)
        {
            // Same index mapping as the textures, e.g. 0.5 with 4 materials gives index 2.
            if (firstTime)
                decorationMeshes[alternateColorMeshIndex].material = alternateColorMaterials[UnityEngine.Random.Range(0, alternateColorMaterials.Length)];
            else
                decorationMeshes[alternateColorMeshIndex].material = alternateColorMaterials[Mathf.FloorToInt(randomValue * alternateColorMaterials.Length)];

        }

        //TURN ON LIGHTS IF IT'S NIGHTTIME
        if(PaletteManager.isNightTime)
        {
            // Only the first Light among this object and its children is switched on; nothing here
            // switches it off when it is not night.
            var light = this.GetComponentInChildren<Light>();

            if (light != null)
                light.enabled = true;

        }

    }



}
