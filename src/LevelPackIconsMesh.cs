using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid of small squares on a pack button, one per level, numCols to a row, read left to right
/// and top to bottom. Completed levels go in one mesh and the others in a second, so each kind
/// draws with its own material. Each square takes one local unit; the grid hangs right and down
/// from the origin.
/// </summary>
public class LevelPackIconsMesh : MonoBehaviour
{
	public int numCols = 5;
	/// <summary>
	/// Space left around each square, in local units.
	/// </summary>
	public float iconGap = 0.1f;
	public MeshFilter completedIcons;
	public MeshFilter incompleteIcons;
	
	public void BuildMeshes(LevelSequence sequence)
	{
		List<int> completed = new List<int>();
		List<int> incomplete = new List<int>();
		for (int i = 0; i < sequence.boardData.Length; i++) {
			if (sequence.HasCompletedLevel(i)) {
				completed.Add(i);
			} else {
				incomplete.Add(i);
			}
		}
		completedIcons.mesh = BuildMesh(completed);
		incompleteIcons.mesh = BuildMesh(incomplete);
	}
	
	private Mesh BuildMesh(List<int> levelIndices)
	{
		Vector3[] vertices = new Vector3[levelIndices.Count * 4];
		Vector2[] uvs = new Vector2[vertices.Length];
		int[] triangles = new int[levelIndices.Count * 6];
		
		for (int n = 0; n < levelIndices.Count; n++) {
			int col = levelIndices[n] % numCols;
			int row = levelIndices[n] / numCols;
			float left = col + iconGap;
			float right = col + 1 - iconGap;
			float top = -row - iconGap;
			float bottom = -row - 1 + iconGap;
			
			int v = n * 4;
			vertices[v] = new Vector3(left, bottom, 0);
			vertices[v + 1] = new Vector3(left, top, 0);
			vertices[v + 2] = new Vector3(right, top, 0);
			vertices[v + 3] = new Vector3(right, bottom, 0);
			uvs[v] = new Vector2(0, 0);
			uvs[v + 1] = new Vector2(0, 1);
			uvs[v + 2] = new Vector2(1, 1);
			uvs[v + 3] = new Vector2(1, 0);
			
			int t = n * 6;
			triangles[t] = v;
			triangles[t + 1] = v + 1;
			triangles[t + 2] = v + 2;
			triangles[t + 3] = v;
			triangles[t + 4] = v + 2;
			triangles[t + 5] = v + 3;
		}
		
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
		return mesh;
	}
}
