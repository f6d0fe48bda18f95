/*
 * Builds a flat water surface as a grid of unit squares, sized from the level object's width and
 * height, centered on the object and colored through vertex colors.
 */
using Hull.Unity.Types;
using UnityEngine;


namespace World
{
	[ExecuteInEditMode, RequireComponent(typeof(MeshFilter)), RequireComponent(typeof(LevelObject))]
	public class WaterObject : CachedComponentsBehaviour
	{

		[SerializeField, CacheComponent, HideInInspector]
		private MeshFilter _meshFilter;
		
		[SerializeField, CacheComponent, HideInInspector]
		private LevelObject _levelObject;

		[SerializeField]
		private Color _color = new Color(0.3272059f, 0.57317436f, 0.6544118f, 1f);

		public void Build(string metaData)
		{
			int width = _levelObject.Parameters.Width;
			int height = _levelObject.Parameters.Height;
			Mesh mesh = _meshFilter.sharedMesh;
			// An existing shared mesh is reused; a new one is made only when none is set.
			if (!mesh)
			{
				_meshFilter.mesh = mesh = new Mesh();
			}
			int step = 1;
			// metaData is parsed as an HTML color string, and anything unparsable falls back to
			// the serialized default; alpha is forced to 1 either way.
			if (!ColorUtility.TryParseHtmlString(metaData, out var color))
			{
				color = _color;
			}
			color.a = 1f;
			// A grid of width 4 and height 3 has 5 × 4 = 20 vertices and 4 × 3 × 6 = 72 triangle
			// indices.
			Vector3[] vertices = new Vector3[(width + 1) / step * (height + 1) / step];
			Color[] colors = new Color[vertices.Length];
			int[] triangles = new int[width / step * height / step * 3 * 2];
			int v = 0;
			int t = 0;
			for (float y = 0; y <= height; y += step)
			{
				for (float x = 0; x <= width; x += step)
				{
					colors[v] = color;
					vertices[v] = new Vector3((float)x - (float)width * 0.5f, 0, (float)y - (float)height * 0.5f);
					if (x < width && y < height)
					{
						int a = v;
						int b = v + 1;
						// Vertices are laid out row by row, with width + 1 per row, so c and d sit
						// directly above a and b.
						int c = a + width / step + 1;
						int d = b + width / step + 1;
						triangles[t++] = a;
						triangles[t++] = c;
						triangles[t++] = b;
						triangles[t++] = b;
						triangles[t++] = c;
						triangles[t++] = d;
					}
					v++;
				}
			}
			mesh.Clear();
			mesh.vertices = vertices;
			mesh.colors = colors;
			mesh.triangles = triangles;
			_meshFilter.sharedMesh = mesh;
		}
	}
}
