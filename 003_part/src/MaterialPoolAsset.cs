/*
 * Serialized list of named materials that MaterialPool loads to seed its cache.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MaterialPoolAsset : ScriptableObject
{
    [SerializeField]
    List<NamedMaterialEntry> materialCacheList;
    public List<NamedMaterialEntry> getMaterialCacheList()
    {
        return materialCacheList;
    }
}
