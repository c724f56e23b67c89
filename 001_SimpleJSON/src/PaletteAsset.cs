using UnityEngine;

/// <summary>
/// The palette as an asset: each location's colours, and the shared materials they are written to
/// (MeshCombineToolDecorations bakes decorations with them; PaletteManager holds one).
/// </summary>
public class PaletteAsset : ScriptableObject {

    [System.Serializable]
    public class LocationColors {
        public Color[] mainColors;
        public Color[] secondaryColors;
        public Color[] alternateColors;
    }

    /// <summary>
    /// Indexed by location, as MeshCombineToolDecorations.Locations.
    /// </summary>
    public LocationColors[] locationsColors;
    public Material[] mainMaterials;
    public Material[] secondaryMaterials;
    public Material[] alternateMaterials;
}
