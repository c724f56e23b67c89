/*
 * Builds gridSize by gridSize quad meshes, each with UVs covering one cell of a single texture
 * grid, then cycles the object's MeshFilter through them every tenth of a second. Start fills
 * allQuads once, and Update relies on that array and on the MeshFilter Start fetched.
 */
using UnityEngine;

[System.Serializable]
public class SingleMaterialQuadsGenerator : MonoBehaviour {
	
	public float width;
	public float height;
	
	
	public Mesh[] allQuads;
	public int gridSize = 6;
	public string[] quadNames = new string[] { "test1", "test2", "test3" };
	public string quadPrefix = "signQuad";
	public string folder = "Assets/quads/adsAndSigns/";
	public int testIndex = 0;
	/// <summary>
	/// When true the quad's pivot is its centre; otherwise its bottom-left corner.
	/// </summary>
	public bool centeredQuads = true;
	
	[HideInInspector]
	public int quadsNumber = 36;
	[HideInInspector]
	public float t = 0;
	[HideInInspector]
	public MeshFilter mf;
	
	public virtual void Start (  ){
		quadsNumber = gridSize * gridSize;
		
		mf = GetComponent<MeshFilter>();
		
		allQuads = new Mesh[quadsNumber];
		for (int i = 0; i < gridSize; i++){
			for (int j = 0; j < gridSize; j++){
		   
				Mesh quad = CreateQuad (j, i);
				string name = 	null;
				// j is the UV column and i the row, so with gridSize 6 the cell at column 1, row 2
				// is stored at 2 + 1 * 6 = 8.
				int index = i + j * gridSize;
				if (index < quadNames.Length) name = folder + quadPrefix + "_" + quadNames[index] + ".asset";
				else name = folder + quadPrefix + "_" + (1 + index).ToString () + ".asset";
			
				allQuads[index] = quad;
			}
		}
	}

	public virtual Mesh CreateQuad ( int  j , int  i  ){
		Mesh mesh = new Mesh();

		Vector3[] quadVertices = new Vector3[4];
		
		if (centeredQuads){
			quadVertices[ 0 ] = new Vector3(- width / 2 , - height / 2 , 0);
			quadVertices[ 1 ] = new Vector3(  width / 2 , - height / 2 , 0);
			quadVertices[ 2 ] = new Vector3(- width / 2 ,  height / 2 , 0);
			quadVertices[ 3 ] = new Vector3(  width / 2 ,  height / 2 , 0);
		}
		else {
			quadVertices[ 0 ] = new Vector3(0 , 0 , 0);
			quadVertices[ 1 ] = new Vector3(width , 0 , 0);
			quadVertices[ 2 ] = new Vector3(0 , height , 0);
			quadVertices[ 3 ] = new Vector3(width , height , 0);
		}
		mesh.vertices = quadVertices;
		
		int[] quadTriangles = new int[6];
		// Both triangles wind clockwise seen from -Z, which Unity treats as the front face,
		// matching the -Z normals below.
		quadTriangles[ 0 ] = 0;
		quadTriangles[ 1 ] = 2;
		quadTriangles[ 2 ] = 1;
		quadTriangles[ 3 ] = 2;
		quadTriangles[ 4 ] = 3;
		quadTriangles[ 5 ] = 1;
		mesh.triangles = quadTriangles;
		
		Vector3[] quadNormals = new Vector3[4];
		quadNormals[ 0 ] = - Vector3.forward;
		quadNormals[ 1 ] = - Vector3.forward;
		quadNormals[ 2 ] = - Vector3.forward;
		quadNormals[ 3 ] = - Vector3.forward;
		mesh.normals = quadNormals;
		
		Vector2[] quadUVs = new Vector2[4];
		// For gridSize 6, column 1 and row 2 give U from 1/6 to 2/6 and V from 2/6 to 3/6.
		quadUVs[ 0 ] = new Vector2 (1f / gridSize * j, 1f / gridSize * i);
		quadUVs[ 1 ] = new Vector2 (1f / gridSize * (j +1f), 1f / gridSize * i);
		quadUVs[ 2 ] = new Vector2 (1f / gridSize * j, 1f / gridSize * (i+1f));
		quadUVs[ 3 ] = new Vector2 (1f / gridSize * (j +1f), 1f / gridSize * (i+1f));
		mesh.uv = quadUVs;
		
		return mesh;
	}
	
	public virtual void Update (  ){
		t += Time.deltaTime;
		if (t > 0.1f) {
			t = 0;
			testIndex ++;
			// Wraps back to the first mesh once the index reaches quadsNumber.
			if (testIndex >= quadsNumber) testIndex = 0;
			mf.mesh = allQuads[testIndex];
		}
	}
	
	public virtual void Main (){}
}
