using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cell triangles are written to the MeshFilter's shared mesh, so the mesh asset must already hold
/// every vertex the stored index data refers to.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class CellBackgrounds: MonoBehaviour {
	private readonly List<GameObject> childLevelHighlightRows = new List<GameObject>();
	private const string HIGHLIGHT = "Highlight";
	private const string BEVEL = "BEVEL";

	/// <summary>
	/// Slots in backgroundTriData, filled by the SetCellTriangles methods; InitCellTriangles sizes
	/// the array to 5 to match these five indices.
	/// </summary>
	const int CELL_BG = 0;
	const int CELL_TOPLEFT = CELL_BG + 1;
	const int CELL_TOPRIGHT = CELL_TOPLEFT + 1;
	
	const int CELL_BOTTOMLEFT = CELL_TOPRIGHT + 1;
	const int CELL_BOTTOMRIGHT = CELL_BOTTOMLEFT + 1;
	    #region Bevel Indices
    /// <summary>
    /// Slots in borderTriData and borderHighlightTriDataForRow; both arrays must have at least 12
    /// entries in this order.
    /// </summary>
    public const int BEVEL_TL_HORZ = 0;
    public const int BEVEL_TL_VERT = BEVEL_TL_HORZ + 1;
    public const int BEVEL_TL_BEND_UP = BEVEL_TL_VERT + 1;
    public const int BEVEL_TL_BEND_DOWN = BEVEL_TL_BEND_UP + 1;
    public const int BEVEL_TR_BEND_UP = BEVEL_TL_BEND_DOWN + 1;
    public const int BEVEL_TR_BEND_DOWN = BEVEL_TR_BEND_UP + 1;
    public const int BEVEL_BR_HORZ = BEVEL_TR_BEND_DOWN + 1;
    public const int BEVEL_BR_VERT = BEVEL_BR_HORZ + 1;
    public const int BEVEL_BR_BEND_UP = BEVEL_BR_VERT + 1;
    public const int BEVEL_BR_BEND_DOWN = BEVEL_BR_BEND_UP + 1;
    public const int BEVEL_BL_BEND_UP = BEVEL_BR_BEND_DOWN + 1;
    public const int BEVEL_BL_BEND_DOWN = BEVEL_BL_BEND_UP + 1;

    #endregion
	
	[SerializeField, HideInInspector] private int totalCellCount;
	[HideInInspector, SerializeField] private int columnCount;

	[SerializeField, HideInInspector] public Vector3 cellZeroZeroOriginalOrigin = Vector3.zero;
	/// <summary>
	/// Vertex offset between neighbouring cells in the background mesh: cell i's triangles are
	/// shifted by i * verticesPerCell.
	/// </summary>
	[SerializeField, HideInInspector] private int verticesPerCell = 20;
	[SerializeField, HideInInspector] private int cellBevelStride;
	[SerializeField, HideInInspector] private int cellBevelHighlightStride;
	
	[SerializeField, HideInInspector] private TriangleDatas[] backgroundTriData;
	[SerializeField, HideInInspector] private TriangleDatas[] borderTriData;
	[SerializeField, HideInInspector] private TriangleDatas[] borderHighlightTriDataForRow;

	public float bevelOffset = 5;
	public float wallHeight = 5;
	public float bevelInnerRadius = 5;
	public float bevelOuterRadius = 10;
	public float wallSize = 4;	

	public Material wallBevelMaterial;
	public Material wallHighlightMaterial;
	
	[SerializeField] private bool showBevelEdges = true;
	[SerializeField] private bool showCompletionEdges = true;

	public Color wallColour = Color.black;
	
	[HideInInspector] public Color[] bevelColours = new Color[8];
		
	/// <summary>
	/// One highlight mesh per difficulty, picked by GetDifficultyIndexInArray; every row object
	/// shares the same chosen mesh.
	/// </summary>
	[SerializeField, HideInInspector] private Mesh[] wallHighlightMeshForOneRow;	

	public AnimationClip[] edgeHighlightAnimationForDifficulty;
	public LevelSequenceColors sequenceColours;
	
	/// <summary>
	/// Row names carry the row number plus the skipped offset rows, so the index is shifted by one
	/// here to match. The name must end with the number, so row 1 does not match row 10.
	/// </summary>
	public GameObject GetChildLevelHighlightRow(int rowIndex)
	{
		if (Board.board == null) return null;
		rowIndex += 1;
		if (childLevelHighlightRows == null) return null;
		foreach(GameObject go in childLevelHighlightRows) {
			if(go.name.EndsWith(string.Format("_{0}", rowIndex.ToString()))) {
				return go;
			}
		}
		return null;
	}
	#region Cell Building
	/// <summary>
	/// Must be called before any SetCellTriangles method, which index into this array.
	/// </summary>
	public void InitCellTriangles()
	{
		backgroundTriData = new TriangleDatas[5];
	}

	public void SetCellTrianglesBG(int[] indicies, int offset)
	{
		backgroundTriData[CELL_BG] = new TriangleDatas(indicies, offset);
	}

	public void SetCellTrianglesTopLeft(int[] indicies, int offset)
	{
		backgroundTriData[CELL_TOPLEFT] = new TriangleDatas(indicies, offset);
	}

	public void SetCellTrianglesTopRight(int[] indicies, int offset)
	{
		backgroundTriData[CELL_TOPRIGHT] = new TriangleDatas(indicies, offset);
	}

	public void SetCellTrianglesBottomLeft(int[] indicies, int offset)
	{
		backgroundTriData[CELL_BOTTOMLEFT] = new TriangleDatas(indicies, offset);
	}

	public void SetCellTrianglesBottomRight(int[] indicies, int offset)
	{
		backgroundTriData[CELL_BOTTOMRIGHT] = new TriangleDatas(indicies, offset);
	}

	/// <summary>
	/// Records cell (0,0)'s position at build time; CreateCellBackground later moves this object by
	/// how far the centred cell has moved from it.
	/// </summary>
	public void FinishTriangleDetails(int cellCount, int columnCount, int vertsPerCell)
	{
		totalCellCount = cellCount;
		this.columnCount = columnCount;
		verticesPerCell = vertsPerCell;

		cellZeroZeroOriginalOrigin = Board.board.GetCellPosition(0, 0);
	}
	#endregion

	private static CellBackgrounds instance;

	public static CellBackgrounds Instance()
	{
		return instance;
	}

	protected void Awake()
	{
		// The first instance stays registered; later ones still subscribe to the events but are
		// never returned by Instance().
		if (instance == null) instance = this;
		LevelBuilder.boardLoadedEvent += LevelLoaded;
		LevelProgressMonitor.levelBeganCompleting += LevelCompleted;
		LevelSequenceController.sequenceLoadedEvent += HandleLevelSequenceControllersequenceLoadedEvent;
	}

	protected void OnDestroy()
	{
		LevelBuilder.boardLoadedEvent -= LevelLoaded;
		LevelProgressMonitor.levelBeganCompleting -= LevelCompleted;
		LevelSequenceController.sequenceLoadedEvent -= HandleLevelSequenceControllersequenceLoadedEvent;	
	}

	/// <summary>
	/// Order matters: the background and bevels are rebuilt first, then highlight rows left over
	/// from the previous level are destroyed.
	/// </summary>
	public void LevelLoaded()
	{
		CreateCellBackground();
		if (showBevelEdges) DoCornices();
		KillEdgeHighlights();
	}

	public void LevelCompleted()
	{
		if (showCompletionEdges)
		{
			DoEdgeHighlights();
		}
	}

	private void HandleLevelSequenceControllersequenceLoadedEvent(LevelSequence sequence)
	{
		Texture2D sequenceTexture = sequenceColours.GetEdgeHighlightTextureForSequence(sequence);
		if (sequenceTexture != null)
			wallHighlightMaterial.mainTexture = sequenceTexture;
	}
	
	/// <summary>
	/// Two passes: the first counts vertices so TriangleData can be sized exactly, the second fills
	/// it. Both passes must apply the same conditions or the buffer size will not match.
	/// </summary>
	public void CreateCellBackground()
	{
		int row = 0, col = 0;
		int totalTriCount = 0;
		// Centres an 8-row by 6-column window on the board; e.g. a 10x8 board gives offsets (1,1).
		// A board smaller than the window gives negative offsets. Both passes read the same cells.
		int rowOffset = (Board.board.Rows - 8) / 2;
		int colOffset = (Board.board.Cols - 6) / 2;
		for (int i = 0; i < totalCellCount; ++i)
		{
			ICell cell = Board.board.GetCell(row + rowOffset, col + colOffset);

			if (cell.Useable)
			{
				totalTriCount += backgroundTriData[CELL_BG].NumVerts;
			}
			else
			{
				totalTriCount += (cell.up.Useable && cell.left.Useable) ? backgroundTriData[CELL_TOPLEFT].NumVerts: 0;
				totalTriCount += (cell.up.Useable && cell.right.Useable) ? backgroundTriData[CELL_TOPRIGHT].NumVerts : 0;
				totalTriCount += (cell.down.Useable && cell.left.Useable) ? backgroundTriData[CELL_BOTTOMLEFT].NumVerts : 0;
				totalTriCount += (cell.down.Useable && cell.right.Useable) ? backgroundTriData[CELL_BOTTOMRIGHT].NumVerts : 0;
			}

			col++;
			if (col >= columnCount)
			{
				col = 0;
				row++;
			}
		}

		Vector3 newCellZeroOrigin = Board.board.GetCellPosition(rowOffset, colOffset);
		// Moves this object so the prebuilt mesh's cell 0 lines up with the board cell at the
		// offset.
		transform.localPosition = newCellZeroOrigin - cellZeroZeroOriginalOrigin;
		TriangleData triangleData = new TriangleData(totalTriCount);
		row = col = 0;

		for (int i = 0; i < totalCellCount; ++i)
		{
			ICell cell = Board.board.GetCell(row + rowOffset, col + colOffset);
			if (cell.Useable)
			{
				backgroundTriData[CELL_BG].PushTriangleData(ref triangleData, i * verticesPerCell);
			}
			else
			{
				//top left
				if (cell.up.Useable && cell.left.Useable)
				{
					backgroundTriData[CELL_TOPLEFT].PushTriangleData(ref triangleData, i * verticesPerCell);
				}

				//top right
				if (cell.up.Useable && cell.right.Useable)
				{
					backgroundTriData[CELL_TOPRIGHT].PushTriangleData(ref triangleData, i * verticesPerCell);
				}
			
				//bottom left
				if (cell.down.Useable && cell.left.Useable)
				{
					backgroundTriData[CELL_BOTTOMLEFT].PushTriangleData(ref triangleData, i * verticesPerCell);
				}
			
				//bottom right
				if (cell.down.Useable && cell.right.Useable)
				{
					backgroundTriData[CELL_BOTTOMRIGHT].PushTriangleData(ref triangleData, i * verticesPerCell);
				}
			}

			col++;
			if (col >= columnCount)
			{
				col = 0;
				row++;
			}

		}

		// Replaces only the index list; the vertices stay as they were authored in the mesh.
		GetComponent<MeshFilter>().sharedMesh.triangles = triangleData.tris;
	}

	
	/// <summary>
	/// i * cellBevelStride offsets the index data into cell i's block of bevel vertices.
	/// </summary>
	public void BuildUsableCellTop (ICell cell, TriangleDatas[] triDatas, int cellBevelStride, ref TriangleData triData, int i)
	{
		//-
		// |
		//---- This is the top left corner we are talking about here!
		//

		//If the cell to the north west (up / left) is not useable
		//  If cell to the north (up) is also not useable, or the west (left) is not useable
		//    If cell to the north (up) is also not useable, but the west (left) is
		//--
		// |
		//---- Concave version of above
		//      If the cell to the west (left) is not useable, but the cell to the north (up) is
		//   ---
		//  |
		//   - Convex version of above
		//We ignore any case where the cell to the north (up) is useable, but the cell to the west (left) is not, as this has no bevel / wall
		if (!cell.up.left.Useable)
		{
			if (cell.up.Useable && cell.left.Useable)
				triDatas[BEVEL_TL_BEND_UP].PushTriangleData(ref triData, i * cellBevelStride);
			else if (cell.up.Useable)
				triDatas[BEVEL_TL_VERT].PushTriangleData(ref triData, i * cellBevelStride);
			else if (cell.left.Useable)
				triDatas[BEVEL_TL_HORZ].PushTriangleData(ref triData, i * cellBevelStride);
			else //Concave version of above, where neither up or left are useable
				triDatas[BEVEL_TL_BEND_DOWN].PushTriangleData(ref triData, i * cellBevelStride);
		}

		//If the cell to the north east (up / right) is not useable
		//  If cell to the north (up) is also useable, but the cell to the east (right) is
		//   ---
		//  |
		//   - Concave version of above
		//      If the cell to the east (right) is not useable, but the cell to the north (up) is
		//    --
		//   |
		//    - Convex version of above
		//We ignore any case where the cell to the north (up) is useable, but the cell to the west (left) is not, as this has no bevel / wall
		if (!cell.up.right.Useable)
		{
			if (cell.up.Useable && cell.right.Useable)
				triDatas[BEVEL_TR_BEND_UP].PushTriangleData(ref triData, i * cellBevelStride);
			else if (!cell.up.Useable && !cell.right.Useable)
				triDatas[BEVEL_TR_BEND_DOWN].PushTriangleData(ref triData, i * cellBevelStride);
		}	
	}
	
	public void BuildUsableCellBottom (ICell cell, TriangleDatas[] triDatas, int cellBevelStride, ref TriangleData triDataDown, int i)
	{
		//---- This is the bottom right corner we are talking about here!
		// |
		//-
		
		//If the cell to the south east (down / right) is not useable
		//   If cell to the south (down) is also not useable, or the east (right) is not useable
		//     If cell to the south (down) is also not useable, but the east (right) is not useable
		//--
		// |
		//---- Concave version of above
		//    If the cell to the east (right) is not useable, but the cell to the north (down) is
		// --- 
		//|
		// ---- Convex version of above
		//We ignore any case where the cell to the south (down) is useable, but the cell to the east (right) is not, as this has no bevel / wall
		if (!cell.down.right.Useable)
		{
			if (cell.down.Useable && cell.right.Useable)
			{
				triDatas[BEVEL_BR_BEND_DOWN].PushTriangleData(ref triDataDown, i * cellBevelStride);
			}
			else if (cell.down.Useable)
			{
				triDatas[BEVEL_BR_VERT].PushTriangleData(ref triDataDown, i * cellBevelStride);
			}
			else if (cell.right.Useable)
				triDatas[BEVEL_BR_HORZ].PushTriangleData(ref triDataDown, i * cellBevelStride);
			else
				triDatas[BEVEL_BR_BEND_UP].PushTriangleData(ref triDataDown, i * cellBevelStride);
		}

		//If the cell to the south west (down / left) is not useable
		//  If cell to the south (down) is also useable, but the cell to the east (left) is
		// ---
		//    |
		// ---- Concave version of above
		//      If the cell to the east (left) is not useable, but the cell to the north (down) is
		// ---
		//    | 
		//---- Convex version of above
		// ---- Same as above, except it could be that the bottom line connects even under the cell itself (if the cell belows left or right 
		//       aren't useable.
		//We ignore any case where the cell to the south (down) is useable, but the cell to the east (left) is not, as this has no bevel / wall
		if (!cell.down.left.Useable)
		{
			if (cell.down.Useable && cell.left.Useable)
				triDatas[BEVEL_BL_BEND_DOWN].PushTriangleData(ref triDataDown, i * cellBevelStride);
			else if (!cell.down.Useable && !cell.left.Useable)
				triDatas[BEVEL_BL_BEND_UP].PushTriangleData(ref triDataDown, i * cellBevelStride); 			
		}
	}

	/// <summary>
	/// For a blocked cell only the bend up into a usable cell above is drawn, where the diagonal
	/// cell is blocked.
	/// </summary>
	private void BuildUnusableCellTop(ICell cell, TriangleDatas[] triDatas, int cellBevelStride, ref TriangleData triData,
		int i)
	{
		//cell up is a finish wall here
		if (cell.up.Useable)
		{
			if (cell.left.Useable && !cell.up.left.Useable)
				triDatas[BEVEL_TL_BEND_UP].PushTriangleData(ref triData, i * cellBevelStride);
			if (cell.right.Useable && !cell.up.right.Useable)
				triDatas[BEVEL_TR_BEND_UP].PushTriangleData(ref triData, i * cellBevelStride);
		}		
	}
	private void BuildUnusableCellBottom(ICell cell, TriangleDatas[] triDatas, int cellBevelStride, ref TriangleData triData,
		int i)
	{
		//cell down is a finish wall here
		if (cell.down.Useable)
		{
			if (cell.right.Useable && !cell.down.right.Useable)
				triDatas[BEVEL_BR_BEND_DOWN].PushTriangleData(ref triData, i * cellBevelStride);
			if (cell.left.Useable && !cell.down.left.Useable)
				triDatas[BEVEL_BL_BEND_DOWN].PushTriangleData(ref triData, i * cellBevelStride);
		}
	}

	private void BuildCellTop(ICell cell, TriangleDatas[] triDatas, int cellBevelStride, ref TriangleData triData, int i)
	{
		if (cell.Useable) BuildUsableCellTop(cell, triDatas, cellBevelStride, ref triData, i);
		else BuildUnusableCellTop(cell, triDatas, cellBevelStride, ref triData, i);
	}
	private void BuildCellBottom(ICell cell, TriangleDatas[] triDatas, int cellBevelStride, ref TriangleData triData, int i)
	{
		if (cell.Useable) BuildUsableCellBottom(cell, triDatas, cellBevelStride, ref triData, i);
		else BuildUnusableCellBottom(cell, triDatas, cellBevelStride, ref triData, i);
	}
	/// <summary>
	/// totalTriCount must equal what the Build calls below push, because the buffer is allocated at
	/// that size up front.
	/// </summary>
	private void BuildCornices(int totalTriCount)
	{
		TriangleData triData = new TriangleData(totalTriCount);

		int row = 0;
		int col = 0;
		int rowOffset = (Board.board.Rows - 8) / 2;
		int colOffset = (Board.board.Cols - 6) / 2;

		for (int i = 0; i < totalCellCount; ++i)
		{
			ICell cell = Board.board.GetCell(row + rowOffset, col + colOffset);
			
			if (cell.Useable)
			{
				BuildUsableCellTop(cell, borderTriData, cellBevelStride, ref triData, i);
				BuildUsableCellBottom(cell, borderTriData, cellBevelStride, ref triData, i);
			}
			else
			{
				BuildUnusableCellTop(cell, borderTriData, cellBevelStride, ref triData, i);
				BuildUnusableCellBottom(cell, borderTriData, cellBevelStride, ref triData, i);
			}


			col++;
			if (col >= columnCount)
			{
				col = 0;
				row++;
			}

		}

		// Expects a child named "BEVEL" with a MeshFilter whose mesh already holds the bevel
		// vertices.
		MeshFilter meshF = transform.FindChild(BEVEL).GetComponent<MeshFilter>();

		meshF.sharedMesh.triangles = triData.tris;
	}

	/// <summary>
	/// Keeps the BEVEL child and destroys every other child, including rows not listed in
	/// childLevelHighlightRows.
	/// </summary>
	private void KillEdgeHighlights()
	{
		foreach (Transform t in transform)
		{
			if (t.name != BEVEL)
				Destroy(t.gameObject);
		}
		childLevelHighlightRows.Clear();
	}

	/// <summary>
	/// Each completed row is built with the row above it, so every border line between two rows
	/// becomes one highlight object.
	/// </summary>
	public void DoEdgeHighlights()
	{	
		KillEdgeHighlights();
		
		int row = 0;
		int col = 0;
		int rowOffset = (Board.board.Rows - 8) / 2;
		int colOffset = (Board.board.Cols - 6) / 2;

		List<ICell> cellsUp = new List<ICell>(Board.board.Cols);
		List<ICell> cellsDown = null;

		for (int i = 0; i < totalCellCount; ++i)
		{
			ICell cell = Board.board.GetCell(row + rowOffset, col + colOffset);
			cellsUp.Add(cell);

			col++;
			if (col >= columnCount)
			{
				col = 0;
				row++;
			
				// row has already been incremented, so rowNum is one-based here; cellsDown is null
				// for the first row.
				CreateHighlightBorderForRow(cellsUp, cellsDown, row, rowOffset);
				cellsDown = cellsUp;
				cellsUp = new List<ICell>(Board.board.Cols);
			}
		}
		
		//Last cell pass!
		CreateHighlightBorderForRow(null, cellsDown, row + 1, rowOffset);

	}
	
	private Mesh GetDifficultyMesh()
	{
		int difficultyIdx = GetDifficultyIndexInArray(wallHighlightMeshForOneRow.Length);
		if (difficultyIdx >= 0)
		{
			return wallHighlightMeshForOneRow[difficultyIdx];	
		}
		return null;
	}

	private AnimationClip GetDifficultyClip()
	{
		int difficultyIdx = GetDifficultyIndexInArray(edgeHighlightAnimationForDifficulty.Length);
		if (difficultyIdx >= 0)
		{
			return edgeHighlightAnimationForDifficulty[difficultyIdx];
		}
		return null;
	}

	/// <summary>
	/// Difficulty enum values start at 1 for the first entry, so value 1 maps to index 0. UNRATED
	/// and values past the end are clamped into range. Returns -1 only when the array is empty.
	/// </summary>
	private int GetDifficultyIndexInArray(int arrayLength)
	{
		int difficultyIdx = -1;
		BoardData boardData = LevelSequenceController.controller.CurrentLevelData;
		var levelDifficultyType = BoardData.DifficultyRatingType.UNRATED;
		if (boardData != null)
		{
			levelDifficultyType = boardData.DifficultyRating;
		}

		if (arrayLength > 0)
		{
			difficultyIdx = ((int) levelDifficultyType) - 1;
			difficultyIdx = Mathf.Clamp(difficultyIdx, 0, arrayLength - 1);

		}
		return difficultyIdx;
	}

	/// <summary>
	/// rowAbove supplies bottom edges and rowBelow supplies top edges; either may be null at the
	/// top or bottom border. No object is created when the row has no edge vertices.
	/// </summary>
	private void CreateHighlightBorderForRow(IEnumerable<ICell> rowAbove, IEnumerable<ICell> rowBelow, int rowNum, int skipRows)
	{
		int upTriCount = GetTotalTriCountForRow(rowAbove, rowBelow, borderHighlightTriDataForRow);
		if (upTriCount > 0)
		{
			// Z moves by one unit per row, so rows lower on the board sort differently from rows
			// above them.
			float zOffset = -113.5f + (rowNum + skipRows);
			GameObject row = new GameObject("CellHighlight row_" + (rowNum + skipRows));
			Transform t = row.transform;
			t.parent = transform;
			// Row 5 sits at local y 0; each row away from it moves by one cell height.
			t.localPosition = new Vector3(0, (rowNum - 5) *  Board.board.cellHeight, zOffset);

			MeshFilter meshF = row.AddComponent<MeshFilter>();
			MeshRenderer meshR = row.AddComponent<MeshRenderer>();
			meshR.sharedMaterial = wallHighlightMaterial;

			AnimationClip clip = GetDifficultyClip();

			if (clip != null)
			{
				Animation animationSystem = row.AddComponent<Animation>();
				animationSystem.AddClip(clip, clip.name);
				animationSystem.clip = clip;
				animationSystem.Play();			
			}
			childLevelHighlightRows.Add(row);
			TriangleData triData = new TriangleData(upTriCount);
			
			if (rowAbove != null)
			{
				int cellIndex = 0;
				// Cell index restarts at 0 for each row, since the highlight mesh holds vertices
				// for only one row.
				foreach (Cell cell in rowAbove)
				{
					BuildCellBottom(cell, borderHighlightTriDataForRow, cellBevelHighlightStride, ref triData, cellIndex);
					cellIndex++;
				}
			}
			
			if (rowBelow != null)
			{
				int cellIndex = 0;
				foreach (Cell cell in rowBelow)
				{
					BuildCellTop(cell, borderHighlightTriDataForRow, cellBevelHighlightStride, ref triData, cellIndex);
					cellIndex++;
				}
			}

			// Reading meshF.mesh makes a per-object copy of the shared difficulty mesh, so writing
			// triangles does not change the asset. If no mesh is found, this access fails.
			meshF.mesh = GetDifficultyMesh();
			
			if(meshF.mesh.vertexCount > 0)
				meshF.mesh.triangles = triData.tris;

		}
	}

	private int GetTotalTriCountForRow(IEnumerable<ICell> cellsUp,  IEnumerable<ICell> cellsDown, TriangleDatas[] triDatas)
	{
		int totalTriCount = 0;

		if (cellsUp != null)
		{
			foreach (ICell cell in cellsUp)
			{
				totalTriCount += CountBottomCorniceVertices(cell, triDatas);
			}
		}
		if (cellsDown != null)
		{
			foreach (ICell cell in cellsDown)
			{
				totalTriCount += CountTopCorniceVertices(cell, triDatas);
			}
		}

		return totalTriCount;
	}

	/// <summary>
	/// Walks the same cells in the same order as BuildCornices, with the same centring offsets.
	/// </summary>
	private int GetTotalTriCountToBuildCornices()
	{
		int totalTriCount = 0;

		int row = 0;
		int col = 0;
		int rowOffset = (Board.board.Rows - 8) / 2;
		int colOffset = (Board.board.Cols - 6) / 2;
		for (int i = 0; i < totalCellCount; ++i)
		{
			ICell cell = Board.board.GetCell(row + rowOffset, col + colOffset);
			totalTriCount += CountCorniceVerticesForCell(cell, borderTriData);
			
			col++;
			if (col >= columnCount)
			{
				col = 0;
				row++;
			}
		}

		return totalTriCount;
	}

	private void DoCornices()
	{
		int totalTriCount = GetTotalTriCountToBuildCornices();
		
		BuildCornices(totalTriCount);
	}
	private int CountTopCorniceVerticesForUsableCell(ICell cell, TriangleDatas[] triDatas)
	{
		int countVerts = 0;

		//If the cell to the north west (up / left) is not useable
		//  If cell to the north (up) is also not useable, or the west (left) is not useable
		//    If cell to the north (up) is also not useable, but the west (left) is
		//--
		// |
		//---- Concave version of above
		//      If the cell to the west (left) is not useable, but the cell to the north (up) is
		//   ---
		//  |
		//   - Convex version of above
		//We ignore any case where the cell to the north (up) is useable, but the cell to the west (left) is not, as this has no bevel / wall
		if (!cell.up.left.Useable)
		{
			if (cell.up.Useable && cell.left.Useable)
				countVerts += triDatas[BEVEL_TL_BEND_UP].NumVerts;
			else if (cell.up.Useable)
				countVerts += triDatas[BEVEL_TL_VERT].NumVerts;
			else if (cell.left.Useable)
				countVerts += triDatas[BEVEL_TL_HORZ].NumVerts;
			else //Concave version of above, where neither up or left are useable
				countVerts += triDatas[BEVEL_TL_BEND_DOWN].NumVerts;
		}

		//If the cell to the north east (up / right) is not useable
		//  If cell to the north (up) is also useable, but the cell to the east (right) is
		//   ---
		//  |
		//   - Concave version of above
		//      If the cell to the east (right) is not useable, but the cell to the north (up) is
		//    --
		//   |
		//    - Convex version of above
		//We ignore any case where the cell to the north (up) is useable, but the cell to the west (left) is not, as this has no bevel / wall
		if (!cell.up.right.Useable)
		{
			if (cell.up.Useable && cell.right.Useable)
				countVerts += triDatas[BEVEL_TR_BEND_UP].NumVerts;
			else if (!cell.up.Useable && !cell.right.Useable)
				countVerts += triDatas[BEVEL_TR_BEND_DOWN].NumVerts;
		}

		return countVerts;
	}
	
	
	private int CountBottomCorniceVerticesForUsableCell(ICell cell, TriangleDatas[] triDatas)
	{
		int countVerts = 0;

		//---- 
		// |
		//-  This is the bottom right corner we are talking about here!
		
		//If the cell to the south east (down / right) is not useable
		//   If cell to the south (down) is also not useable, or the east (right) is not useable
		//     If cell to the south (down) is also not useable, but the east (right) is not useable
		//--
		// |
		//---- Concave version of above
		//    If the cell to the east (right) is not useable, but the cell to the north (down) is
		// --- 
		//|
		// ---- Convex version of above
		//We ignore any case where the cell to the south (down) is useable, but the cell to the east (right) is not, as this has no bevel / wall
		if (!cell.down.right.Useable)
		{
			if (cell.down.Useable && cell.right.Useable)
			{
				countVerts += triDatas[BEVEL_BR_BEND_DOWN].NumVerts;
			}
			else if (cell.down.Useable)
			{
				countVerts += triDatas[BEVEL_BR_VERT].NumVerts;
			}
			else if (cell.right.Useable)
				countVerts += triDatas[BEVEL_BR_HORZ].NumVerts;
			else
				countVerts += triDatas[BEVEL_BR_BEND_UP].NumVerts;
		}

		//---- 
		//    | 
		//--- This is the bottom left corner we are talking about here!

		//If the cell to the south west (down / left) is not useable
		//  If cell to the south (down) is also useable, but the cell to the east (left) is
		// ---
		//    |
		// ---- Concave version of above
		//      If the cell to the east (left) is not useable, but the cell to the north (down) is
		// ---
		//    | 
		//---- Convex version of above
		// ---- Same as above, except it could be that the bottom line connects even under the cell itself (if the cell belows left or right 
		//       aren't useable.
		//We ignore any case where the cell to the south (down) is useable, but the cell to the east (left) is not, as this has no bevel / wall
		if (!cell.down.left.Useable)
		{
			if (cell.down.Useable && cell.left.Useable)
				countVerts += triDatas[BEVEL_BL_BEND_DOWN].NumVerts;
			else if (!cell.down.Useable && !cell.left.Useable)
				countVerts += triDatas[BEVEL_BL_BEND_UP].NumVerts;
		}
		return countVerts;
	}
	private int CountTopCorniceVerticesForUnusableCell(ICell cell, TriangleDatas[] triDatas)
	{
		int countVerts = 0;
		//cell up is a finish wall here
		if (cell.up.Useable)
		{
			if (cell.left.Useable && !cell.up.left.Useable)
				countVerts += triDatas[BEVEL_TL_BEND_UP].NumVerts;
			if (cell.right.Useable && !cell.up.right.Useable)
				countVerts += triDatas[BEVEL_TR_BEND_UP].NumVerts;
		}		
		return countVerts;
	}
	private int CountBottomCorniceVerticesForUnusableCell(ICell cell, TriangleDatas[] triDatas)
	{
		int countVerts = 0;
		//cell down is a finish wall here
		if (cell.down.Useable)
		{
			if (cell.right.Useable && !cell.down.right.Useable)
				countVerts += triDatas[BEVEL_BR_BEND_DOWN].NumVerts;
			if (cell.left.Useable && !cell.down.left.Useable)
				countVerts += triDatas[BEVEL_BL_BEND_DOWN].NumVerts;
		}
		return countVerts;
	}

	private int CountCorniceVerticesForCell(ICell cell, TriangleDatas[] triData)
	{
		int totalTriCount = 0;
		if (cell.Useable)
		{
			totalTriCount += CountTopCorniceVerticesForUsableCell(cell, triData);
			totalTriCount += CountBottomCorniceVerticesForUsableCell(cell, triData);
		}
		else
		{
			totalTriCount += CountTopCorniceVerticesForUnusableCell(cell, triData);
			totalTriCount += CountBottomCorniceVerticesForUnusableCell(cell, triData);			
		}

		return totalTriCount;
	}
	private int CountBottomCorniceVertices(ICell cell, TriangleDatas[] triDatas)
	{
		if (cell.Useable){
			return CountBottomCorniceVerticesForUsableCell(cell, triDatas);
		}
		
		return CountBottomCorniceVerticesForUnusableCell(cell, triDatas);
			
	}
	private int CountTopCorniceVertices(ICell cell, TriangleDatas[] triDatas)
	{
		if (cell.Useable){
			return CountTopCorniceVerticesForUsableCell(cell, triDatas);
		}
		
		return CountTopCorniceVerticesForUnusableCell(cell, triDatas);
			
	}
}
