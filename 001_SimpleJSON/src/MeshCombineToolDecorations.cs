/*
 * Combines, in the editor, the MeshRenderers under a transform into a few static meshes, grouped
 * by spatial block and material, with each material's _Color baked into vertex colors. Each pass
 * undoes the previous one and fills InstanceGroups. A group that reaches 65000 vertices is packed
 * by _repackageMeshes, and the rest are flushed at the end. Each pass then creates one "Render
 * Mesh" object per packed mesh under combinedData and disables the originals listed in
 * CombinedList. The decoration pass also tints shared palette materials by distance along the
 * road, and the car pass moves its result onto each car's car_body.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class MeshCombineToolDecorations : MonoBehaviour {
    /// <summary>
    /// Holds everything a pass creates; UncombineChildren destroys it, so a pass's output lasts
    /// only until the next pass.
    /// </summary>
    [HideInInspector] public GameObject combinedData;
    public Material VertexColorMaterial;
    public int BlockSize = 5;
    /// <summary>
    /// When true, only materials without a _MainTex are combined; textured ones are skipped and
    /// their renderers stay enabled.
    /// </summary>
    public bool ConvertToVertexOnly;
    /// <summary>
    /// Renderers disabled by a pass and re-enabled by UncombineChildren; CombineChildren adds a
    /// renderer once per combined submesh, so entries can repeat.
    /// </summary>
    [HideInInspector] public List<MeshRenderer> CombinedList = new List<MeshRenderer>();

    /// <summary>
    /// Packed meshes from _repackageMeshes, each turned into a Render Mesh object at the end of a
    /// pass.
    /// </summary>
    public List<RenderedMesh> _renderCombinedMeshes = new List<RenderedMesh>();

    /// <summary>
    /// Values are cast to int and used as indexes into paletteAsset.locationsColors, so their order
    /// must match that array.
    /// </summary>
    public enum Locations
    {
        Rome_l0,
        Civitavecchia_l1,
        Bracciano_l2,
        Piombino_l3,
        Siena_l4,
        Viareggio_l5,
        All_l6
    }

    [Header("Decorations")] 
    public PaletteAsset paletteAsset;
    public Locations startLocation;
    public Locations endLocation;
    public Locations secondaryLocation;
    public bool isBranch;
    public Transform branchRoadBlock;
    public bool excludeWindows;
    public bool excludeBody;
    public bool generateUV2;

    /// <summary>
    /// Maps a decoration's distance to a blend factor: 141 units gives 0.5, and past 282 Color.Lerp
    /// clamps it to the end colors.
    /// </summary>
    public float roadDistance = 282F;
    public float roadBranchDistance = 50F;
    
    /// <summary>
    /// Built for a branch as the colors 75 percent of the way from startLocation to endLocation.
    /// </summary>
    public PaletteAsset.LocationColors startBranchColors;
    
    /// <summary>
    /// Largest distance seen, only logged; it is never reset, so it carries over between passes.
    /// </summary>
    private float maxDistance = 0;
    
    public void CombineCarChildren()
    {
        string[] carNames = new string[] {"Alfa1800"
            ,"Citroen2cv"
            ,"CitroenSM"
            ,"Datsun240z"
            ,"Fiat127"
            ,"FordCapriMKIII"
            ,"InnocentiMini"
            ,"LanciaAurelia"
            ,"LanciaStratos"
            ,"LotusEsprit"
            ,"PiaggioApe"
            ,"Renault4Gtl"
            ,"VolkswagenTranspT1"}; 
                
        // Each named child must exist with car_body and wheels children, or Find returns null and
        // the loop throws.
        for (int i = 0; i < carNames.Length; i++)
        {
            var car = transform.Find(carNames[i] );
            var isActive         = car.gameObject.activeSelf;
            // Activated first because GetComponentsInChildren skips inactive objects; the saved
            // state is restored at the end.
            car.gameObject.SetActive(true);
            CombineChildren(car);
            
            var body = car.Find("car_body");
            var combinedChild = car.Find("CombinedMeshs");

            // If the first mesh uses all10_CarBody, the second is moved, otherwise the first is.
            // Either way the mesh left at GetChild(0) is copied onto car_body below. The moved one
            // becomes car_body's child at its local origin, which assumes car_body had no children
            // before.
            if (combinedChild.childCount > 1)
            {
                var firstMaterialName = combinedChild.GetChild(0).gameObject.GetComponent<MeshRenderer>().sharedMaterial.name;
                if (firstMaterialName == "all10_CarBody")
                {
                    combinedChild.GetChild(1).parent = body;
                    body.GetChild(0).localPosition = Vector3.zero;
                }
                else
                {
                    combinedChild.GetChild(0).parent = body;
                    body.GetChild(0).localPosition = Vector3.zero;
                }
            }

            // change visibility
            body.gameObject.GetComponent<MeshFilter>().sharedMesh = combinedChild.GetChild(0).gameObject.GetComponent<MeshFilter>().sharedMesh;
            body.gameObject.GetComponent<MeshRenderer>().sharedMaterials = combinedChild.GetChild(0).gameObject.GetComponent<MeshRenderer>().sharedMaterials;
            body.gameObject.GetComponent<MeshRenderer>().enabled = true;

            // The wheel renderers are already baked into the combined mesh, so the wheel objects
            // are removed.
            var wheels = car.Find("wheels");
            DestroyImmediate(wheels.gameObject);
            
            // The holder and any mesh still in it are destroyed, since the result now lives on
            // car_body.
            DestroyImmediate(car.Find("CombinedMeshs").gameObject);
            car.gameObject.SetActive(isActive);
        }
    }
    
	public void CombineChildren() {
		CombineChildren( transform);
	}
    
    /// <summary>
    /// Collects the renderers under tr and parents the combined output to it.
    /// </summary>
    void CombineChildren(Transform tr) {
        // Undoing the previous pass first keeps combined objects and disabled originals from
        // piling up on repeated runs.
        UncombineChildren();

        _renderCombinedMeshes.Clear();

        CombinedList.Clear();
        // A new GameObject starts at the world origin and keeps that world pose when parented, so
        // the world-space vertices built from localToWorldMatrix render in place.
        combinedData = new GameObject("CombinedMeshs");
        combinedData.transform.parent = tr;
        var renderGroups = new RenderGroups(BlockSize, ConvertToVertexOnly);

        var children = tr.GetComponentsInChildren<MeshRenderer>();

        for (int i = 0; i < children.Length; i++) {
            try {
                var mesh = children[i].GetComponent<MeshFilter>();
                if (mesh != null && mesh.sharedMesh != null) {
                    if (mesh.sharedMesh.isReadable) {
                        // Submesh j is drawn with sharedMaterials[j]; fewer materials than
                        // submeshes throws, and the catch below logs it and skips the renderer's
                        // remaining submeshes.
                        for (int j = 0; j < mesh.sharedMesh.subMeshCount; j++) {
                            var subMesh = mesh.sharedMesh.GetSubmesh(j);
                            var material = children[i].sharedMaterials[j];
                            var materialColor = material.GetColor("_Color");

                            bool hasTexture = true;
                            // Untextured materials, except the car body when excludeBody is set,
                            // become VertexColorMaterial so they share one group per block, with
                            // their own color kept as vertex color.
                            if (material.GetTexture("_MainTex") == null && !(excludeBody && material.name == "all10_CarBody")) {
                                material = VertexColorMaterial;
                            }
                            else if (ConvertToVertexOnly)
                                hasTexture = false;
                            if (hasTexture) {
                                // get the RenderGroup for the given position
                                var renderGroup = renderGroups.Get(Point3.FromVector(children[i].transform.position));
                                var instanceGroup = renderGroup.Get(material);

                                // preserve the transform as a CombineInstance
                                CombinedList.Add(children[i]);
                                _combineMesh(subMesh, null, children[i].transform.localToWorldMatrix, instanceGroup, _renderCombinedMeshes, renderGroup.MyBlock,materialColor);

                                // hide the old mesh
                                children[i].enabled = false;
                            }
                        }
                    }
                    else {
						UnityEngine.Debug.LogWarning("Could not combine " + mesh.sharedMesh + ", Mark as readable in import settings");
                    }
                }
            }
            catch (System.Exception ex) {
                Debug.LogError(ex.ToString());
            }
        }

        // _combineMesh packs a group only when it fills, so each group's last instances are packed
        // here; no group is empty, since an instance is always added after any packing.
        foreach (var renderGroup in renderGroups) {
            foreach (KeyValuePair<Material, InstanceGroup> materialEntry in renderGroup.Value) {
                _repackageMeshes(materialEntry.Value, _renderCombinedMeshes, renderGroup.Key, false);
            }
        }
             
        
        // assign the meshes
        for (int i = 0; i < _renderCombinedMeshes.Count; i++) {
            GameObject target = new GameObject("Render Mesh " + _renderCombinedMeshes[i].Center.ToVector3());
            target.transform.parent = combinedData.transform;
            target.isStatic = true;
            MeshFilter meshFilter = target.AddComponent<MeshFilter>();
            meshFilter.mesh = _renderCombinedMeshes[i].Mesh;
            Material material = _renderCombinedMeshes[i].Material;

            MeshRenderer meshRenderer = target.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = material;
            meshRenderer.castShadows = true;
            meshRenderer.receiveShadows = true;
        }
	}
    
    public void CombineDecorationChildren() {
        UncombineChildren();
        _renderCombinedMeshes.Clear();
        CombinedList.Clear();
        combinedData = new GameObject(gameObject.name + "_combined");
        combinedData.transform.parent = transform.parent;

        var renderGroups = new RenderGroups(BlockSize, ConvertToVertexOnly);

        var children = gameObject.GetComponentsInChildren<MeshRenderer>();
        var lightChildren = gameObject.GetComponentsInChildren<Light>();
        
        // Enabled lights are copied as static clones into the holder and the originals are left as
        // they are, so UncombineChildren removes only the copies.
        for (int i = 0; i < lightChildren.Length; i++) {
	        if (lightChildren[i].enabled)
	        {
		        var original = lightChildren[i].gameObject;
	            
		        var clone = Instantiate(original, original.transform.position, original.transform.rotation, combinedData.transform);
		        clone.isStatic = true;
	        }
        }

        // On a branch, the first four colors of each palette list are blended 75 percent toward
        // endLocation: start red and end blue give (0.25, 0, 0.75).
        if (isBranch) {
            startBranchColors = new PaletteAsset.LocationColors();
            startBranchColors.mainColors = new Color[4];
            startBranchColors.secondaryColors = new Color[4];
            startBranchColors.alternateColors = new Color[4];
            var midBranch = 0.75F;
            UpdateColorsArray(startBranchColors.mainColors, paletteAsset.locationsColors[(int)startLocation].mainColors , paletteAsset.locationsColors[(int)endLocation].mainColors, midBranch);
            UpdateColorsArray(startBranchColors.secondaryColors, paletteAsset.locationsColors[(int)startLocation].secondaryColors , paletteAsset.locationsColors[(int)endLocation].secondaryColors, midBranch);
            UpdateColorsArray(startBranchColors.alternateColors, paletteAsset.locationsColors[(int)startLocation].alternateColors , paletteAsset.locationsColors[(int)endLocation].alternateColors, midBranch);
        }
        
        for (int i = 0; i < children.Length; i++) {
             var mesh = children[i].GetComponent<MeshFilter>();
         
             // A Gabbiano mesh is not combined; its great-grandparent is cloned whole into the
             // holder, which needs three ancestors above the mesh.
             if (mesh != null && mesh.gameObject.name == "Gabbiano")
             {
                 var original = mesh.transform.parent.parent.parent.gameObject;
                 var clone = Instantiate(original, original.transform.position, original.transform.rotation, combinedData.transform);
             }
             
             if (mesh != null && mesh.sharedMesh != null && mesh.gameObject.name != "Gabbiano") {
                if (mesh.sharedMesh.isReadable) {
                    var material = children[i].sharedMaterial;

                    var hasTexture = true;
                    if (material.GetTexture("_MainTex") == null && !(excludeWindows && material.name == "all2_window")) {
                        material = VertexColorMaterial;
                    }
                    else if (ConvertToVertexOnly)
                        hasTexture = false;
                    if (hasTexture) {
                        // get the RenderGroup for the given position
                        var renderGroup = renderGroups.Get(Point3.FromVector(children[i].transform.position));
                        var instanceGroup = renderGroup.Get(material);

                        // Distance from the world origin, or from branchRoadBlock on a branch.
                        var distance = children[i].transform.position.magnitude;
                        if (isBranch)
                        {
                            distance = (children[i].transform.position - branchRoadBlock.position).magnitude;
                        }
                        if (maxDistance < distance)
                        {
                            maxDistance = distance;
                        }
                        
                        // On a branch, a decoration 25 units from branchRoadBlock gets 25 / 50 =
                        // 0.5.
                        var percentage = distance / roadDistance;
                        if (isBranch) {
                            percentage = distance / roadBranchDistance;
                        }
                        // Recolors the shared palette materials, then the next line reads the
                        // renderer's own material color, so a palette-material object bakes its
                        // distance tint into its vertex colors; the materials keep the last
                        // object's tint.
                        PaletteAssignFromPercentage((int) startLocation, (int) endLocation,(int)secondaryLocation, percentage);
                        var materialColor = children[i].sharedMaterial.GetColor("_Color");

                        CombinedList.Add(children[i]);
                        _combineMesh(mesh.sharedMesh, null, children[i].transform.localToWorldMatrix, instanceGroup, _renderCombinedMeshes, renderGroup.MyBlock,materialColor);

                        // hide the old mesh
                        children[i].enabled = false;
                    }
                }
                else {
                    UnityEngine.Debug.LogWarning("Could not combine " + mesh.sharedMesh + ", Mark as readable in import settings");
                }
            }
        }
        UnityEngine.Debug.Log("maxDistance: " + maxDistance);

        foreach (var renderGroup in renderGroups) {
            foreach (KeyValuePair<Material, InstanceGroup> materialEntry in renderGroup.Value) {
                _repackageMeshes(materialEntry.Value, _renderCombinedMeshes, renderGroup.Key, false);
            }
        }
        
        // assign the meshes
        for (int i = 0; i < _renderCombinedMeshes.Count; i++) {
            GameObject target = new GameObject("Render Mesh " + _renderCombinedMeshes[i].Center.ToVector3());
            target.transform.parent = combinedData.transform;
            target.isStatic = true;
            MeshFilter meshFilter = target.AddComponent<MeshFilter>();
            meshFilter.mesh = _renderCombinedMeshes[i].Mesh;
            Material material = _renderCombinedMeshes[i].Material;

            MeshRenderer meshRenderer = target.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = material;
            meshRenderer.castShadows = true;
            meshRenderer.receiveShadows = true;
        }
    }

    /// <summary>
    /// The int parameters shadow the fields of the same name; a branch blends from
    /// startBranchColors to secondaryLocation, otherwise from startLocation to endLocation.
    /// </summary>
    void PaletteAssignFromPercentage(int startLocation, int endLocation, int secondaryLocation, float percentage)
    {
        if (isBranch)
        {
            UpdateColors(paletteAsset.mainMaterials,startBranchColors.mainColors , paletteAsset.locationsColors[secondaryLocation].mainColors, percentage);
            UpdateColors(paletteAsset.secondaryMaterials,startBranchColors.secondaryColors,  paletteAsset.locationsColors[secondaryLocation].secondaryColors, percentage);
            UpdateColors(paletteAsset.alternateMaterials, startBranchColors.alternateColors,paletteAsset.locationsColors[secondaryLocation].alternateColors, percentage);
        }
        else
        {
            UpdateColors(paletteAsset.mainMaterials, paletteAsset.locationsColors[startLocation].mainColors , paletteAsset.locationsColors[endLocation].mainColors, percentage);
            UpdateColors(paletteAsset.secondaryMaterials, paletteAsset.locationsColors[startLocation].secondaryColors , paletteAsset.locationsColors[endLocation].secondaryColors, percentage);
            UpdateColors(paletteAsset.alternateMaterials, paletteAsset.locationsColors[startLocation].alternateColors , paletteAsset.locationsColors[endLocation].alternateColors, percentage);
        }
    }
    
    void UpdateColors(Material[]  materials, Color[] startColors, Color[] endColors, float percentage)
    {
        for (int i = 0; i < materials.Length; i++)
        {
            // The length check does not depend on i, so if either color list is shorter than the
            // material list nothing changes.
            if (materials.Length > startColors.Length ||materials.Length > endColors.Length)
            {
                break;
            }
            // Null slots are skipped; setting color changes the material for every renderer that
            // shares it.
            if (materials[i] != null)
                materials[i].color = Color.Lerp(startColors[i], endColors[i], percentage);
        }
    }
    
    void UpdateColorsArray(Color[]  mergedColor, Color[] startColors, Color[] endColors, float percentage)
    {
        for (int i = 0; i < mergedColor.Length; i++)
        {
            if (mergedColor.Length > startColors.Length ||mergedColor.Length > endColors.Length)
            {
                break;
            }
            mergedColor[i] = Color.Lerp(startColors[i], endColors[i], percentage);
        }
    }
    
    public void UncombineChildren() {
        // Destroying the holder also removes cloned lights and Gabbiano copies.
        if (null != combinedData)
            DestroyImmediate(combinedData);
        
        // Unity's null comparison skips renderers already destroyed, such as the deleted wheels.
        for (int i = 0; i < CombinedList.Count; i++) {
            if (null != CombinedList[i])
                CombinedList[i].enabled = true;
        }
        
        CombinedList.Clear();
    }
    
    /// <summary>
    /// Mesh.triangles returns the indices of every submesh together, so writing them back after
    /// setting subMeshCount to 1 gives a one-submesh copy.
    /// </summary>
    public static Mesh mergedMesh(Mesh mesh)
    {
        Mesh merged = Instantiate<Mesh>(mesh);
        int[] triangles = merged.triangles;
        merged.triangles = null;
        merged.subMeshCount = 1;
        merged.triangles = triangles;
        return merged;
    }
    
    private void _combineMesh(Mesh mesh, Mesh lodMesh, Matrix4x4 matrix, InstanceGroup instanceGroup, List<RenderedMesh> combineMeshes, Point3 center, Color c, bool merge = false) {
        CombineInstance ci;
        ci = new CombineInstance();
        if (merge)
            ci.mesh = mergedMesh(mesh);
        else
            ci.mesh = mesh;
        
        ci.transform = matrix;
        

        CombineInstance lodci;
        lodci = new CombineInstance();

        // Without a lodMesh the LOD instance stays empty, and useLod false keeps _repackageMeshes
        // from combining LOD meshes.
        bool useLod = lodMesh != null;

        if (useLod)
        {
            lodci = new CombineInstance();
            lodci.mesh = lodMesh;
            lodci.transform = matrix;
        }
            
        // Take a group at 60000 vertices and add an 8000-vertex mesh: the count reaches 68000, so
        // the 60000 are packed, the count restarts at 8000, and the new instance goes into the
        // emptied group.
        instanceGroup.VertexCount += mesh.vertexCount;

        // finalize the group and repackage if we reached the maximum amount of vertices
        if (instanceGroup.IsFull) {
            instanceGroup.VertexCount = mesh.vertexCount;
            _repackageMeshes(instanceGroup, combineMeshes, center, useLod);
        }
        instanceGroup.Add(ci, lodci, c);
    }

    private void _repackageMeshes(InstanceGroup instanceGroup, List<RenderedMesh> meshes, Point3 center, bool combineLOD = true) {
        Mesh combinedMesh = new Mesh();
        // CombineMeshes merges all instances into one submesh using their world transforms, so one
        // material draws the result.
        combinedMesh.CombineMeshes(instanceGroup.ToArray());
        
        if (instanceGroup.ColorList.Count > 0)
        {
            // ColorList holds one color per added vertex in add order, matching CombineMeshes'
            // vertex order; extras are trimmed because SetColors needs exactly one color per
            // vertex.
            if (combinedMesh.vertices.Length < instanceGroup.ColorList.Count)
            {
                instanceGroup.ColorList.RemoveRange( combinedMesh.vertices.Length,instanceGroup.ColorList.Count -  combinedMesh.vertices.Length);
            }

            combinedMesh.SetColors(instanceGroup.ColorList);            
        }

        combinedMesh.RecalculateBounds();
        
        Mesh combinedLODMesh = null;

        if (combineLOD) {
            combinedLODMesh = new Mesh();
            combinedLODMesh.CombineMeshes(instanceGroup.LODInstances.ToArray(),true);
            combinedLODMesh.RecalculateBounds();
        }
        
        // Resets instances, LOD instances and colors; VertexCount is set by the caller, not here.
        instanceGroup.Clear();
        meshes.Add(new RenderedMesh(combinedMesh, combinedLODMesh, instanceGroup.Material, center));
    }

    public void TestPalette()
    {
    }

    /// <summary>
    /// Result of one pack: the mesh, optional LOD mesh, material, and the block center used in the
    /// object name.
    /// </summary>
    public class RenderedMesh
    {
        public Mesh Mesh;
        public Mesh LODMesh;
        public Material Material;
        public Bounds MeshBounds;
        public Point3 Center;

        public RenderedMesh(Mesh mesh, Mesh lodMesh, Material material, Point3 center)
        {
            Center = center;
            Mesh = mesh;
            LODMesh = lodMesh;
            Material = material;
        }

    }
}

/// <summary>
/// CombineInstances sharing one material, with a parallel LOD list and one color per added vertex.
/// </summary>
public class InstanceGroup : List<CombineInstance> {
    public List<CombineInstance> LODInstances;
    public Material Material;
    /// <summary>
    /// Packing starts at 65000 vertices, under the 65535 limit of 16-bit mesh indices.
    /// </summary>
    public const long MaxVertices = 65000;
    public long VertexCount;
    bool _useLOD = true;
    public List<Color> ColorList = new List<Color>();
    
    public InstanceGroup (Material material, bool useLOD = true) : base() {
        Material = material;
        LODInstances = new List<CombineInstance>();
        _useLOD = useLOD;
    }

    public bool UseLOD {
        get { return _useLOD; }
    }

    public bool IsFull {
        get { return VertexCount >= MaxVertices; }
    }

    public void Add(CombineInstance instance, CombineInstance lodInstance, Color c) {
        base.Add(instance);
        if (_useLOD) {
            LODInstances.Add(lodInstance);
        }

        // The color repeats once per vertex: a 24-vertex mesh with a red _Color adds 24 reds.
        for (int i = 0; i < instance.mesh.vertexCount; i++)
        {
            ColorList.Add(c);   
        }
    }

    /// <summary>
    /// Hides List.Clear; callers using the base List type skip clearing the LOD and colour lists.
    /// </summary>
    public new void Clear() {
        base.Clear();
        LODInstances.Clear();
        ColorList.Clear();
    }

}
