using UnityEngine;

/// <summary>
/// Shoreline foam for water decorations: a flat band round the footprint of each mesh that
/// crosses the water line, at waterHeight, under one object named "FOAM" (which
/// DecorationsGenerator.AddFoam looks for to know the foam is there).
/// </summary>
[System.Serializable]
public class FoamGenerator : MonoBehaviour {

public float waterHeight;
const float foamWidth=0.1f;

public void AddFoam(Renderer[] decorationMeshes){
    GameObject foamParent=GameObject.Find("FOAM");
    if(foamParent==null) foamParent=new GameObject("FOAM");
    for(int i=0; i<decorationMeshes.Length; i++){
        // Slots a decoration does not use stay empty (0 for 2D textures, 1 for billboards).
        if(decorationMeshes[i]==null) continue;
        Bounds bounds=decorationMeshes[i].bounds;
        Vector3 half=bounds.size*0.5f;
        if(bounds.center.y-half.y>waterHeight || bounds.center.y+half.y<waterHeight) continue;
        Vector3 center=new Vector3(bounds.center.x, waterHeight, bounds.center.z);
        Vector3 inner=new Vector3(half.x, 0, half.z);
        Vector3 outer=inner+new Vector3(foamWidth, 0, foamWidth);
        // Corners go clockwise seen from above; 0-3 on the footprint, 4-7 on the outer edge.
        Vector3[] corners={new Vector3(-1,0,-1), new Vector3(-1,0,1), new Vector3(1,0,1), new Vector3(1,0,-1)};
        Vector3[] vertices=new Vector3[8];
        int[] triangles=new int[24];
        for(int c=0; c<4; c++){
            vertices[c]=Vector3.Scale(corners[c], inner);
            vertices[c+4]=Vector3.Scale(corners[c], outer);
            int n=(c+1)%4;
            int[] quad={c+4, n+4, n, c+4, n, c};
            for(int t=0; t<6; t++) triangles[c*6+t]=quad[t];
        }
        Mesh mesh=new Mesh();
        mesh.vertices=vertices;
        mesh.triangles=triangles;
        mesh.RecalculateNormals();
        GameObject foam=new GameObject(decorationMeshes[i].name+" foam");
        foam.transform.position=center;
        foam.transform.parent=foamParent.transform;
        foam.AddComponent<MeshFilter>().mesh=mesh;
        foam.AddComponent<MeshRenderer>();
    }
}
}
