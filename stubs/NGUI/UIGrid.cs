// Stand-in for NGUI's UIGrid: lays its active children out in rows of cells.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	/// <summary>Cells per row; 0 puts every child on one row.</summary>
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>Places the active children in order, left to right from the grid's origin, rows going down.</summary>
	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			int col = maxPerLine > 0 ? i % maxPerLine : i;
			int row = maxPerLine > 0 ? i / maxPerLine : 0;
			child.localPosition = new Vector3(col * cellWidth, -row * cellHeight, child.localPosition.z);
			i++;
		}
	}
}
