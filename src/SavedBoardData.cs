/*
 * Unity asset pairing a BoardData with a thumbnail and version metadata.
 */
using UnityEngine;

public class SavedBoardData : ScriptableObject {
	public BoardData data;
	public Texture2D thumbnail;
	public int originalSequenceNumber = 0;
	public string versionAdded = "";
}
