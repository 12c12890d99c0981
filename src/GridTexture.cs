using UnityEngine;

/// <summary>
/// Builds a grid mesh whose cells have independent sizes and UV ranges. RowHeights and ColumnWidths
/// hold cell sizes; UVy needs RowHeights.Length+1 entries and UVx needs ColumnWidths.Length+1, or
/// index errors follow.
/// </summary>
public class GridTexture : MonoBehaviour {
	//Serialized fields
	public bool AutoResizeInEditor = false;
	
	public float[] RowHeights = new float[] { 0.5f, 0.5f };
	public float[] ColumnWidths = new float[] { 1.0f };
	
	public float[] UVx = new float[] { 0.0f, 1.0f };
	/// <summary>
	/// UVy runs top to bottom from 1 to 0, so row i maps to UVy[i]..UVy[i+1].
	/// </summary>
	public float[] UVy = new float[] { 1.0f, 0.5f, 0.0f };
	//Public methods
	public void Awake() {
		Recreate();
	}
	
	/// <summary>
	/// Vertices go in before triangles so the triangle indices point at existing vertices.
	/// </summary>
	public void Recreate() {
		Mesh mesh = GetMesh();
		mesh.Clear();
		mesh.vertices = CreateVertices();
		mesh.SetTriangles(CreateTriangles(), 0);
		mesh.uv = CreateUV();
		mesh.RecalculateBounds();
	}
	
	/// <summary>
	/// Only positions change; triangles and UVs stay valid because the grid dimensions are
	/// unchanged.
	/// </summary>
	public void Resize() {
		Mesh mesh = GetMesh();
		mesh.vertices = CreateVertices();
		mesh.RecalculateBounds();
	}
	
	public void ChangeUV() {
		Mesh mesh = GetMesh();
		mesh.uv = CreateUV();
	}
	
	//Helpers
	public void MakeEqualUVs() {
		CalculateEqualUVs();
		Mesh mesh = GetMesh();
		mesh.uv = CreateUV();
	}
	
	public void CalculateRowHeightsFromUVs() {
		float height = GetHeight();
		for (int i = 0; i<RowHeights.Length; i++) {
			// Each row's height is its UV share of the total; e.g. UVy 1, 0.5, 0 with total height
			// 1 gives 0.5 and 0.5.
			RowHeights[i] = (UVy[i]-UVy[i+1])*height;
		}
	}
	
	public void CalculateUVsFromRowHeights() {
		float height = GetHeight();
		// The ends are pinned to 1 and 0 so float rounding in the running sum cannot leave a gap
		// at the texture edge.
		UVy[0] = 1.0f;
		for (int i = 0; i<UVy.Length-1; i++) {
			UVy[i+1] = UVy[i] - RowHeights[i]/height;
		}
		UVy[UVy.Length-1] = 0;
	}
	
	public void CalculateColumnWidthsFromUVs() {
		float width = GetWidth();
		for (int i = 0; i<ColumnWidths.Length; i++) {
			ColumnWidths[i] = (UVx[i+1]-UVx[i])*width;
		}
	}
	
	public void CalculateUVsFromColumnWidths() {
		float width = GetWidth();
		UVx[0] = 0.0f;
		for (int i = 0; i<UVx.Length-1; i++) {
			UVx[i+1] = UVx[i] + ColumnWidths[i]/width;
		}
		UVx[UVx.Length-1] = 1;
	}
	
	public void ScaleToTextureAspect() {
		// Width is set from height times the texture's width/height ratio, e.g. a 256x128 texture
		// with y scale 1 gives x scale 2.
		float textureAspect = ((float)renderer.sharedMaterial.mainTexture.width/renderer.sharedMaterial.mainTexture.height);
		Vector3 newScale = transform.localScale;
		newScale.x = newScale.y*textureAspect;
		transform.localScale = newScale;
		GetMesh().RecalculateBounds(); //So bounds are updated immmediately, if we do it lateraly donothing if outside the window!
	}
	
	public float GetWidth() {
		float width = 0;
		for (int i = 0; i<ColumnWidths.Length; i++) {
			width += ColumnWidths[i];
		}
		return width;
	}
	
	public float GetHeight() {
		float height = 0;
		for (int i = 0; i<RowHeights.Length; i++) {
			height += RowHeights[i];
		}
		return height;
	}
	//Private
	
	void CalculateEqualUVs() {
		// Equal split: with 4 columns the step is 0.25, giving UVx 0, 0.25, 0.5, 0.75, 1.
		float xUVstep = 1.0f/ColumnWidths.Length; //So many columns -> so many steps
		float yUVstep = 1.0f/RowHeights.Length; //So many rows -> so many steps
		
		int columnsCount = ColumnWidths.Length+1;
		int rowsCount = RowHeights.Length+1;
		
		UVy = new float[rowsCount];
		UVx = new float[columnsCount];
		
		for (int i = 0; i<rowsCount; i++) {
			if (i == rowsCount-1) {
				UVy[i] = 0.0f;
			} else if (i == 0) {
				UVy[i] = 1.0f;
			} else {
				UVy[i] = 1.0f-yUVstep*i;
			}
		}
		
		for (int j = 0; j<columnsCount; j++) {
			if (j == columnsCount-1) {
				UVx[j] = 1.0f;
			} else if (j == 0) {
				UVx[j] = 0.0f;
			} else {
				UVx[j] = xUVstep*j;
			}
		}
	}
	
	/// <summary>
	/// Creates any missing MeshFilter, Mesh or MeshRenderer, so the calls above work on a bare
	/// GameObject.
	/// </summary>
	Mesh GetMesh() {
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null) {
			meshFilter = gameObject.AddComponent<MeshFilter>();
		}
		Mesh mesh = meshFilter.sharedMesh;
		if (mesh == null) {
			meshFilter.mesh = new Mesh();
			mesh = meshFilter.sharedMesh;
		}
		if (renderer == null) {
			gameObject.AddComponent<MeshRenderer>();
		}
		return mesh;
	}
	
	Vector3[] CreateVertices() {
		// The grid is centred on the object's origin, starting from the top-left corner.
		float xPosition = -GetWidth()*0.5f; //Start at the topleft corner, scale down to 0
		float yPosition = GetHeight()*0.5f; //Start at the left top corner, scale downto 0
		
		Vector3[] vertices = new Vector3[(ColumnWidths.Length+1)*(RowHeights.Length+1)];
		
		int columnsCount = ColumnWidths.Length+1;
		int rowsCount = RowHeights.Length+1;
		
		int index;
		int lastIndex;
		int topIndex;
		
		for (int row = 0; row<rowsCount; row++) {
			for (int column = 0; column<columnsCount; column++) {
				// Vertices are stored row by row, with columnsCount entries per row.
				index = column + row*columnsCount; //xSize+1 widths in xSize rows
				lastIndex = index-1;
				topIndex = index-columnsCount;
				
				vertices[index] = new Vector3(xPosition, yPosition, 0);
				if (column > 0) { //except the first column (which starts at offset)
					vertices[index].x = vertices[lastIndex].x + ColumnWidths[column-1];
				}
				if (row > 0) { //except the first row (which starts at offset)
					vertices[index].y = vertices[topIndex].y - RowHeights[row-1];
				}
			}
		}
		return vertices;
	}
	
	int[] CreateTriangles() {
		// Each cell is drawn as two triangles, so six indices per cell.
		int[] triangles = new int[ColumnWidths.Length*RowHeights.Length*6]; //Create two triangles for every rect, so six indices for each rect
		int index;
		
		int columnsCount = ColumnWidths.Length+1;
		for (int row = 0; row<RowHeights.Length; row++) {
			for (int column = 0; column<ColumnWidths.Length; column++) { //Generate six indices for each rect
				index = (column+row*ColumnWidths.Length)*6; //Start index, 6 for each rect
				triangles[index] = column+row*columnsCount; //so the first vertex, top left corner
				triangles[index+1] = triangles[index]+1; //right top corner
				triangles[index+2] = triangles[index]+columnsCount; //left bottom corner
				triangles[index+3] = triangles[index+1]+columnsCount; //right bottom corner

				// The second triangle reuses the bottom-left and top-right corners, sharing the
				// diagonal with the first.
				triangles[index+4] = triangles[index+2]; //Make second triangle
				triangles[index+5] = triangles[index+1]; //Make second triangle
			}
		}
		return triangles;
	}
	
	Vector2[] CreateUV() {
		int columnsCount = ColumnWidths.Length+1;
		int rowsCount = RowHeights.Length+1;
		
		Vector2[] UV = new Vector2[columnsCount*rowsCount];
		
		int index;
		
		for (int row = 0; row<rowsCount; row++) {
			for (int column = 0; column<columnsCount; column++) {
				index = column + row*columnsCount;
				UV[index] = new Vector2(UVx[column], UVy[row]);
			}
		}
		return UV;
	}
}
