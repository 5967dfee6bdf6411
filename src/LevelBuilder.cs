/*
 * Builds the live board from a BoardData whenever LevelSequenceController raises levelLoadedEvent,
 * subscribing in Awake and unsubscribing in OnDestroy. LoadLevel resizes the board, then for each
 * useable cell takes a display object and one object per CellObjectData from ObjectCache,
 * configures and initialises them. It then starts or interrupts the hand hint, records the level
 * id as opened, and finally raises boardLoadedEvent.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelBuilder : MonoBehaviour
{
	public static event System.Action boardLoadedEvent;

	/// <summary>
	/// Static, so one pair of parent objects is shared by every instance and reused across loads
	/// once created.
	/// </summary>
	private static GameObject cellsContainer;
	private static GameObject cellObjectsContainer;
	
	protected void Awake() 
	{
		LevelSequenceController.levelLoadedEvent += LoadCurrentLevel;
	}
	
	protected void OnDestroy() 
	{
		LevelSequenceController.levelLoadedEvent -= LoadCurrentLevel;
	}
	
	void LoadCurrentLevel()
	{
		BoardData data = LevelSequenceController.controller.CurrentLevelData;
		LoadLevel(data);
	}
	
	public void LoadLevel (BoardData rep) {
		Board board = Board.board;
		// Must run first: the loop below iterates board.Rows and board.Cols and fetches cells from
		// the rebuilt board.
		board.RebuildCells(rep.Rows, rep.Cols);
		
		if (cellsContainer == null) {
			cellsContainer = new GameObject();
			cellsContainer.transform.position = Vector3.zero;
			cellsContainer.name = "Cells";
		}
		if (cellObjectsContainer == null) {
			cellObjectsContainer = new GameObject();
			cellObjectsContainer.transform.position = Vector3.zero;
			cellObjectsContainer.name = "Cell Objects";
		}
		
		for (int row = 0; row < board.Rows; ++row) {
			for (int col = 0; col < board.Cols; ++col) {
				CellData cellData = rep.GetCellData(row, col);
				
				Cell cell = Board.board.GetCell(row, col) as Cell;
				
				cell.Useable = cellData.Useable;
				
				if (cellData.Useable) {
					GameObject cellDisplay = CreateObject(CellObjectType.CellDisplay, cellsContainer, board.GetCellPosition(row,col), "Cell Display ("+row+","+col+")");
					cellDisplay.GetComponent<CellObject>().Initialise();
					cell.Depth = cellData.Depth; // always create the Cell Display then set the depth, the Cell will automatically balance the display objects as necessary
					
					IEnumerable<CellObjectData> initialCellObjects = cellData.CellObjects;
					
					foreach (CellObjectData cellObjectData in initialCellObjects) {


						// The type check runs only in debug builds and only logs; the object is
						// still created for every type, including unrecognised ones.
						if (Debug.isDebugBuild) {
							switch (cellObjectData.Type) {

								case CellObjectType.ConnectedDispenser:
#pragma warning disable
								case CellObjectType.DistructionDispenser:
								case CellObjectType.StandUponOnly:
#pragma warning restore
									Debug.LogError("Cell Object type not implemented: " + cellObjectData.Type);
									break;
									
							case CellObjectType.PushDispenser:
								Debug.LogError("Cell Object type not implemented: " + cellObjectData.Type + ". You probably intend to use leap dispenser.");
								break;
								
								case CellObjectType.LeapDispenser:
								case CellObjectType.FireWallDispenser:
								case CellObjectType.TractorWallDispenser:
								case CellObjectType.DirectionalBlock:
								case CellObjectType.PortalBlock:
								case CellObjectType.BlocksCell:
								case CellObjectType.SoilDispensed:
									break; // these are fine
									
								default:
									Debug.LogError("Cell Object type not recognised: " + cellObjectData.Type);
									break;
							}
						}
						
						GameObject cellObject = CreateObject(cellObjectData.Type, cellObjectsContainer, cell.position);
						// Height is reused per type: for a PortalBlock it is the pair id, and for
						// other non-soil objects a height wins over a push direction, so an object
						// with both only gets SetHeight.
						if (cellObjectData.Type == CellObjectType.PortalBlock) {
							cellObject.GetComponent<PortalBlock>().PairId = cellObjectData.Height;
						} else if (cellObjectData.Type != CellObjectType.SoilDispensed) {
							// soil doesn't have a height or a push direction!
							if (cellObjectData.HasHeight) {
								cellObject.GetComponent<Dispenser>().SetHeight(cellObjectData.Height);
							} else if (cellObjectData.HasDirection) {
								cellObject.GetComponent<DirectionalBlock>().SetPushDirection(cellObjectData.PushDirection);
							}
						}
						
						cellObject.GetComponent<CellObject>().Initialise();
					}
				}
			}
		}

		HandyHint handyHint = FindObjectOfType(typeof(HandyHint)) as HandyHint;
		
		if (handyHint != null) {
			if (rep.AreHandyHintsEnabled) {
				// Only the first tutorial action is used; the direction runs from the from-cell
				// toward the to-cell, as DirectionBetweenPoints computes it.
				BoardData.TutorialAction ta = rep.TutorialActions[0];
				Cell fromCell = Board.board.GetCell(ta.fromRow, ta.fromCol) as Cell;
				Cell toCell = Board.board.GetCell(ta.toRow, ta.toCol) as Cell;
				CellDirection direction = DirectionUtils.DirectionBetweenPoints(fromCell.position, toCell.position);
				handyHint.TriggerStart(fromCell, direction);
			} else {
				handyHint.InteruptHandHint();
			}
		}
		
		{
			
			// Uses LevelId, which hashes the level's text grid when no id was stored.
			UserData.AddLevelNameOpened(rep.LevelId);
		}

		// Raised only after all objects exist and the hint is set up, so listeners see a complete
		// board.
		if (boardLoadedEvent != null) {
			boardLoadedEvent();
		}
	}

	private GameObject CreateObject(CellObjectType type, GameObject parent, Vector3 worldPosition, string name = null)
	{
		GameObject gameObject = ObjectCache.Get(type).gameObject;
		gameObject.transform.parent = parent.transform;
		// A world position is written as localPosition; the parents are created at the origin, so
		// the two agree.
		gameObject.transform.localPosition = worldPosition;
		
		if (name != null) {
			gameObject.name = name;
		}
		
		return gameObject;
	}
}
