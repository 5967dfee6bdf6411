/*
 * Unity asset holding a BoardData with integer counts stored beside it.
 */
using UnityEngine;

public class GeneratedBoardData : ScriptableObject
{
	public int numCellsLept;
	public int numSolutions;
	public int numDispensed;
	public int numSpaces;
	
	public BoardData data;
}
