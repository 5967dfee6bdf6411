using System;

/// <summary>
/// How many pooled objects of a type to keep. A class, so BoardData can count in list entries in place.
/// </summary>
[Serializable]
public class ObjectCacheTargets {
	public CellObjectType forType;
	public int count;
}
