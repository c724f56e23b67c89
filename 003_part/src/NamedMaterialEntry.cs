using UnityEngine;

/// <summary>
/// One preloaded MaterialPool entry: the material to use for a texture of this name.
/// </summary>
[System.Serializable]
public class NamedMaterialEntry
{
    public string TextureName;
    public Material TextureMat;
}
