/*
 * Hands out materials by texture name from a static cache. The cache is seeded from the
 * MaterialPool resource asset the first time Instance is read and grows in getMaterial on misses.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialPool {

    private static Dictionary<string, Material> cachedMaterials;
    private static MaterialPoolAsset asset;
    private static MaterialPool _instance;

    public static MaterialPool Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MaterialPool();
                _instance.Initialize();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Add throws if the asset lists two entries with the same TextureName.
    /// </summary>
    void Initialize()
    {
        asset = Resources.Load<MaterialPoolAsset>("MaterialPool");
        cachedMaterials = new Dictionary<string, Material>{};
        foreach(NamedMaterialEntry mat in asset.getMaterialCacheList())
        {
            cachedMaterials.Add(mat.TextureName, mat.TextureMat);
        }
    }

    bool debugLog = true;
    
    /// <summary>
    /// Keyed by texture name only, so textures sharing a name share a material. A miss clones
    /// currentMaterial with the texture and caches the clone.
    /// </summary>
    public Material getMaterial(Texture texture, Material currentMaterial)
    {
        if(cachedMaterials.ContainsKey(texture.name))
        {
           return cachedMaterials[texture.name];
        }
        else
        {
            var newMat = new Material(currentMaterial);
            newMat.mainTexture = texture;
            cachedMaterials.Add(texture.name, newMat);
            if (debugLog) Debug.Log("MaterialPool: created new material "+texture.name);
            return newMat;
        }

    }

}
