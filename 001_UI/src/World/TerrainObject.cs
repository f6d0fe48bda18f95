/*
 * Builds the mesh for one rectangular chunk of the terrain grid and hands it to the mesh filter
 * and the collider. Rebuild reads each cell's four corner levels and texture indices from the
 * model. It splits the cell into four quadrants of two triangles each, and writes every triangle
 * with its own three vertices, a flat normal and one texture-atlas point into arrays that are
 * reused between rebuilds. Diagonal and texture choices come from a randomizer reseeded from the
 * model at every rebuild. Cells on the map's outer rows and columns are stretched outward.
 */
using UnityEngine;
using Utilities;
using Hull.Unity.Types;

namespace World
{
	[RequireComponent(typeof(MeshCollider))]
	[RequireComponent(typeof(MeshFilter))]
	[RequireComponent(typeof(MeshRenderer))]
	public class TerrainObject : CachedComponentsBehaviour
	{
		/// <summary>
		/// The texture atlas is an 8 by 8 grid of tiles, addressed by the model's texture index row
		/// by row.
		/// </summary>
		public static readonly int TexturesCountX = 8;
		public static readonly int TexturesCountY = 8;
		public static readonly float MaxHeight = 10000;

		/// <summary>
		/// These give the chunk's origin and size in cells. One cell spans one world unit, so
		/// ChunkX and ChunkY are also the chunk's world position.
		/// </summary>
		public int ChunkX;
		public int ChunkY;
		public int ChunkWidth;
		public int ChunkHeigh;

		private readonly Randomizer _rnd = new Randomizer();
		
		[SerializeField, HideInInspector, CacheComponent]
		private MeshCollider _meshCollider;
		
		[SerializeField, HideInInspector, CacheComponent]
		private MeshFilter _meshFilter;
		
		[SerializeField, HideInInspector, CacheComponent]
		private MeshRenderer _meshRenderer;

		/// <summary>
		/// The layer is looked up once and cached, with -1 meaning not yet looked up; NameToLayer
		/// also returns -1 for an unknown layer.
		/// </summary>
		private static int _layer = -1;
		public static int Layer
		{
			get
			{
				if (_layer == -1)
				{
					_layer = UnityEngine.LayerMask.NameToLayer("Terrain");
				}
				return _layer;
			}
		}
		
		private static int _layerMask = -1;
		public static int LayerMask
		{
			get
			{
				if (_layerMask == -1)
				{
					_layerMask = UnityEngine.LayerMask.GetMask("Terrain");
				}
				return _layerMask;
			}
		}

		private Mesh _mesh;

		public Material Material
		{
			get
			{
				return _meshRenderer.sharedMaterial;
			}
		}

		private Vector3[] _verticesCache;
		private Vector3[] _normalsCache;
		private Vector2[] _uvsCache;
		private Vector2[] _uvs1Cache;
		private int[] _trianglesCache;

		protected override void Awake()
		{
			base.Awake();
			gameObject.layer = Layer;
			// The filter's own mesh instance is the one Rebuild later fills and the collider
			// shares.
			_mesh = _meshFilter.mesh;
			if (_meshCollider)
			{
				_meshCollider.sharedMesh = _mesh;
			}
		}

		private void ValidateCaches(int cellsCount)
		{
			// Each cell yields four quadrants of two triangles with three unshared vertices each,
			// which is 24 vertices; a 16 by 16 chunk needs 256 × 24 = 6144. The arrays are
			// reallocated only when that count changes, and the index array is simply 0, 1, 2, and
			// so on, because no vertex is shared.
			int count = cellsCount * 8 * 3;
			if (_verticesCache == null || _verticesCache.Length != count)
			{
				_verticesCache = new Vector3[count];
			}
			if (_normalsCache == null || _normalsCache.Length != count)
			{
				_normalsCache = new Vector3[count];
			}
			if (_uvsCache == null || _uvsCache.Length != count)
			{
				_uvsCache = new Vector2[count];
			}
			if (_uvs1Cache == null || _uvs1Cache.Length != count)
			{
				_uvs1Cache = new Vector2[count];
			}
			if (_trianglesCache == null || _trianglesCache.Length != count)
			{
				_trianglesCache = new int[count];
				for (int i = 0; i < count; i++)
				{
					_trianglesCache[i] = i;
				}
			}
		}

		private void BuildTriangle(int index, Vector3 va, Vector3 vb, Vector3 vc, Vector2 uv, Vector3 p)
		{
			// Vertices are stored relative to p, the chunk origin where the transform sits, so the
			// mesh lands back at world coordinates.
			_verticesCache[index] = (va - p);
			_verticesCache[index + 1] = (vb - p);
			_verticesCache[index + 2] = (vc - p);
			// All three vertices get one normal, which gives flat shading per triangle.
			Vector3 normal = Vector3.Cross(vb - va, vc - va).normalized;
			_normalsCache[index] = normal;
			_normalsCache[index + 1] = normal;
			_normalsCache[index + 2] = normal;
			// uv points at one atlas tile for the whole triangle, while uv2 carries the world x
			// and z of each vertex.
			_uvsCache[index] = uv;
			_uvsCache[index + 1] = uv;
			_uvsCache[index + 2] = uv;
			_uvs1Cache[index] = new Vector2(va.x, va.z);
			_uvs1Cache[index + 1] = new Vector2(vb.x, vb.z);
			_uvs1Cache[index + 2] = new Vector2(vc.x, vc.z);
		}

		public void Rebuild(Shared.Model.TerrainModel terrainModel)
		{
			Transform transform = base.transform;
			Vector3 position = new Vector3(ChunkX, 0f, ChunkY);
			transform.position = position;
			Vector3 origin = position;
			// Reseeding here restarts the draw sequence at every rebuild. Each cell draws exactly
			// 10 values: one split choice in the first quadrant, and a split plus two texture
			// choices in each of the other three. Changing any draw therefore shifts every later
			// cell.
			_rnd.Seed = terrainModel.RandomSeed.V;
			ValidateCaches(ChunkWidth * ChunkHeigh);
			float texStepX = 1f / TexturesCountX;
			float texStepY = 1f / TexturesCountY;
			Vector2[] textureUvs = new Vector2[TexturesCountX * TexturesCountY];
			for (int i = 0; i < TexturesCountY; i++)
			{
				for (int j = 0; j < TexturesCountX; j++)
				{
					// Each entry is the center of its tile; with steps of 0.125, column 2 of row 1
					// gives (0.3125, 0.1875).
					textureUvs[i * TexturesCountX + j] = new Vector2(texStepX * (j + 0.5f), texStepY * (i + 0.5f));
				}
			}
			int heightMap = terrainModel.Height.V;
			int widthMap = terrainModel.Width.V;
			int vertexIndex = 0;
			for (int cellY = ChunkY; cellY < ChunkY + ChunkHeigh; cellY++)
			{
				bool isFirstRow = cellY == 0;
				bool isLastRow = cellY == heightMap - 1;
				for (int cellX = ChunkX; cellX < ChunkX + ChunkWidth; cellX++)
				{
					bool isFirstColumn = cellX == 0;
					bool isLastColumn = cellX == widthMap - 1;
					// Levels are read for the cell and for its right, top and top-right
					// neighbours, which may lie outside this chunk.
					int level = Shared.Model.Utils.TerrainModelUtils.GetLevel(terrainModel, cellX, cellY);
					int levelRight = Shared.Model.Utils.TerrainModelUtils.GetLevel(terrainModel, cellX + 1, cellY);
					int levelTop = Shared.Model.Utils.TerrainModelUtils.GetLevel(terrainModel, cellX, cellY + 1);
					int levelTopRight = Shared.Model.Utils.TerrainModelUtils.GetLevel(terrainModel, cellX + 1, cellY + 1);
					int minLevel = Mathf.Min(new int[]
					{
						level,
						levelRight,
						levelTop,
						levelTopRight
					});
					int maxLevel = Mathf.Max(new int[]
					{
						level,
						levelRight,
						levelTop,
						levelTopRight
					});
					// The center height is the mean of the lowest and highest corner: levels 2, 4,
					// 4 and 6 give 4, placed at y = 2 because each level is half a unit.
					float averageLevel = (minLevel + maxLevel) * 0.5f;
					int textureIndex = Shared.Model.Utils.TerrainModelUtils.GetTextureIndex(terrainModel, cellX, cellY);
					int textureIndexRight = Shared.Model.Utils.TerrainModelUtils.GetTextureIndex(terrainModel, cellX + 1, cellY);
					int textureIndexTop = Shared.Model.Utils.TerrainModelUtils.GetTextureIndex(terrainModel, cellX, cellY + 1);
					int textureIndexTopRight = Shared.Model.Utils.TerrainModelUtils.GetTextureIndex(terrainModel, cellX + 1, cellY + 1);
					Vector3 corner = new Vector3(cellX, level * 0.5f, cellY);
					Vector3 cornerRight = new Vector3(cellX + 1, levelRight * 0.5f, cellY);
					Vector3 cornerTop = new Vector3(cellX, levelTop * 0.5f, cellY + 1);
					Vector3 cornerTopRight = new Vector3(cellX + 1, levelTopRight * 0.5f, cellY + 1);
					Vector3 center = new Vector3(cellX + 0.5f, averageLevel * 0.5f, cellY + 0.5f);
					// Each edge midpoint takes the mean height of the two corners it joins.
					Vector3 edgeBottom = new Vector3(cellX + 0.5f, (level * 0.5f + levelRight * 0.5f) * 0.5f, cellY);
					Vector3 edgeTop = new Vector3(cellX + 0.5f, (levelTop * 0.5f + levelTopRight * 0.5f) * 0.5f, cellY + 1);
					Vector3 edgeLeft = new Vector3(cellX, (level * 0.5f + levelTop * 0.5f) * 0.5f, cellY + 0.5f);
					Vector3 edgeRight = new Vector3(cellX + 1, (levelRight * 0.5f + levelTopRight * 0.5f) * 0.5f, cellY + 0.5f);
					// On the map's first column, the left-side points move outward in x by their z
					// distance to the nearer end of the side. With heightMap 10, a corner at z = 2
					// moves to x = -2, and one at z = 7 moves by 10 - 7 = 3, so the border widens
					// toward the middle of the side.
					if (isFirstColumn)
					{
						if (cellY * 2 < heightMap)
						{
							corner.x -= corner.z;
							edgeLeft.x -= edgeLeft.z;
							cornerTop.x -= cornerTop.z;
						}
						else
						{
							corner.x -= heightMap - corner.z;
							edgeLeft.x -= heightMap - edgeLeft.z;
							cornerTop.x -= heightMap - cornerTop.z;
						}
					}
					// The last column mirrors this to the right, taking its offsets from the z
					// values of the left-side points, which match the right side's z.
					if (isLastColumn)
					{
						if (cellY * 2 < heightMap)
						{
							cornerRight.x += corner.z;
							edgeRight.x += edgeLeft.z;
							cornerTopRight.x += cornerTop.z;
						}
						else
						{
							cornerRight.x += heightMap - corner.z;
							edgeRight.x += heightMap - edgeLeft.z;
							cornerTopRight.x += heightMap - cornerTop.z;
						}
					}
					// Row stretching runs after the column pass, so in corner cells it uses the x
					// values already shifted.
					if (isFirstRow)
					{
						if (cellX * 2 < widthMap)
						{
							corner.z -= corner.x;
							edgeBottom.z -= edgeBottom.x;
							cornerRight.z -= cornerRight.x;
						}
						else
						{
							corner.z -= widthMap - corner.x;
							edgeBottom.z -= widthMap - edgeBottom.x;
							cornerRight.z -= widthMap - cornerRight.x;
						}
					}
					if (isLastRow)
					{
						if (cellX * 2 < widthMap)
						{
							cornerTop.z += cornerTop.x;
							edgeTop.z += edgeTop.x;
							cornerTopRight.z += cornerTopRight.x;
						}
						else
						{
							cornerTop.z += widthMap - cornerTop.x;
							edgeTop.z += widthMap - edgeTop.x;
							cornerTopRight.z += widthMap - cornerTopRight.x;
						}
					}
					// In the bottom-left quadrant a coin flip picks the diagonal, and both
					// triangles use the cell's own texture.
					if (this._rnd.NextInt(2) == 0)
					{
						this.BuildTriangle(vertexIndex, corner, center, edgeBottom, textureUvs[textureIndex], origin);
						vertexIndex += 3;
						this.BuildTriangle(vertexIndex, corner, edgeLeft, center, textureUvs[textureIndex], origin);
						vertexIndex += 3;
					}
					else
					{
						this.BuildTriangle(vertexIndex, corner, edgeLeft, edgeBottom, textureUvs[textureIndex], origin);
						vertexIndex += 3;
						this.BuildTriangle(vertexIndex, edgeBottom, edgeLeft, center, textureUvs[textureIndex], origin);
						vertexIndex += 3;
					}
					// In the other three quadrants, each triangle takes either the texture of the
					// neighbour toward that quadrant or the cell's own.
					if (this._rnd.NextInt(2) == 0)
					{
						this.BuildTriangle(vertexIndex, edgeBottom, edgeRight, cornerRight, textureUvs[(this._rnd.NextInt(2) == 0) ? textureIndexRight : textureIndex], origin);
						vertexIndex += 3;
						this.BuildTriangle(vertexIndex, edgeBottom, center, edgeRight, textureUvs[(this._rnd.NextInt(2) == 0) ? textureIndexRight : textureIndex], origin);
						vertexIndex += 3;
					}
					else
					{
						this.BuildTriangle(vertexIndex, edgeBottom, center, cornerRight, textureUvs[(this._rnd.NextInt(2) == 0) ? textureIndexRight : textureIndex], origin);
						vertexIndex += 3;
						this.BuildTriangle(vertexIndex, cornerRight, center, edgeRight, textureUvs[(this._rnd.NextInt(2) == 0) ? textureIndexRight : textureIndex], origin);
						vertexIndex += 3;
					}
					if (this._rnd.NextInt(2) == 0)
					{
						this.BuildTriangle(vertexIndex, edgeLeft, edgeTop, center, textureUvs[(this._rnd.NextInt(2) == 0) ? textureIndexTop : textureIndex], origin);
						vertexIndex += 3;
						this.BuildTriangle(vertexIndex, edgeLeft, cornerTop, edgeTop, textureUvs[(this._rnd.NextInt(2) == 0) ? textureIndexTop : textureIndex], origin);
						vertexIndex += 3;
					}
					else
					{
						this.BuildTriangle(vertexIndex, edgeLeft, cornerTop, center, textureUvs[(this._rnd.NextInt(2) == 0) ? textureIndexTop : textureIndex], origin);
						vertexIndex += 3;
						this.BuildTriangle(vertexIndex, center, cornerTop, edgeTop, textureUvs[(this._rnd.NextInt(2) == 0) ? textureIndexTop : textureIndex], origin);
						vertexIndex += 3;
					}
					if (this._rnd.NextInt(2) == 0)
					{
						this.BuildTriangle(vertexIndex, center, cornerTopRight, edgeRight, textureUvs[(this._rnd.NextInt(2) == 0) ? textureIndexTopRight : textureIndex], origin);
						vertexIndex += 3;
						this.BuildTriangle(vertexIndex, center, edgeTop, cornerTopRight, textureUvs[(this._rnd.NextInt(2) == 0) ? textureIndexTopRight : textureIndex], origin);
						vertexIndex += 3;
					}
					else
					{
						this.BuildTriangle(vertexIndex, center, edgeTop, edgeRight, textureUvs[(this._rnd.NextInt(2) == 0) ? textureIndexTopRight : textureIndex], origin);
						vertexIndex += 3;
						this.BuildTriangle(vertexIndex, edgeRight, edgeTop, cornerTopRight, textureUvs[(this._rnd.NextInt(2) == 0) ? textureIndexTopRight : textureIndex], origin);
						vertexIndex += 3;
					}
				}
			}
			// Clearing first keeps the old triangles from referring past a vertex array of a
			// different size.
			this._mesh.Clear();
			this._mesh.vertices = this._verticesCache;
			this._mesh.normals = this._normalsCache;
			this._mesh.uv = this._uvsCache;
			this._mesh.uv2 = this._uvs1Cache;
			this._mesh.triangles = this._trianglesCache;
			this._mesh.RecalculateBounds();
			// Assigning null first makes the collider take up the rebuilt mesh, even though it is
			// the same object.
			this._meshCollider.sharedMesh = null;
			this._meshCollider.sharedMesh = this._mesh;
			this._meshCollider.inflateMesh = false;
		}
	}
}
