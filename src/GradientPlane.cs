using UnityEngine;

/// <summary>
/// Unit plane in the XY plane whose colour runs from Colors[0] at the top to the last colour at
/// the bottom, in even bands.
/// </summary>
public class GradientPlane : MonoBehaviour
{
	#region Fields

	private Color[] colors = new Color[] { Color.white, Color.black };

	private Mesh mesh;

	#endregion

	#region Properties

	/// <summary>
	/// The colours from top to bottom; UpdateColors applies a change.
	/// </summary>
	public Color[] Colors
	{
		get { return (Color[])colors.Clone(); }
		set { colors = value; }
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Builds the plane's mesh: a pair of vertices for each colour, from top to bottom.
	/// </summary>
	public void RecreatePlane()
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null)
		{
			filter = gameObject.AddComponent<MeshFilter>();
		}
		if (GetComponent<MeshRenderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}

		int rows = Mathf.Max(2, colors.Length);
		Vector3[] vertices = new Vector3[2 * rows];
		Vector2[] uv = new Vector2[2 * rows];
		for (int row = 0; row < rows; row++)
		{
			float v = 1f - (float)row / (rows - 1);
			vertices[2 * row] = new Vector3(-0.5f, v - 0.5f, 0f);
			vertices[2 * row + 1] = new Vector3(0.5f, v - 0.5f, 0f);
			uv[2 * row] = new Vector2(0f, v);
			uv[2 * row + 1] = new Vector2(1f, v);
		}

		int[] triangles = new int[6 * (rows - 1)];
		for (int row = 0; row < rows - 1; row++)
		{
			int first = 2 * row;
			triangles[6 * row] = first;
			triangles[6 * row + 1] = first + 1;
			triangles[6 * row + 2] = first + 2;
			triangles[6 * row + 3] = first + 1;
			triangles[6 * row + 4] = first + 3;
			triangles[6 * row + 5] = first + 2;
		}

		mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.SetTriangles(triangles, 0);
		mesh.RecalculateBounds();
		filter.mesh = mesh;

		UpdateColors();
	}

	/// <summary>
	/// Gives the mesh's vertices the current colours.
	/// </summary>
	public void UpdateColors()
	{
		if (mesh == null)
		{
			return;
		}

		int rows = mesh.vertices.Length / 2;
		Color[] vertexColors = new Color[2 * rows];
		for (int row = 0; row < rows; row++)
		{
			Color color = colors[Mathf.Min(row, colors.Length - 1)];
			vertexColors[2 * row] = color;
			vertexColors[2 * row + 1] = color;
		}
		mesh.colors = vertexColors;
	}

	#endregion
}
