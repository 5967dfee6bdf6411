/*
 * Holds one piece's serialised triangle vertex indices and appends them to a shared TriangleData
 * buffer, each index shifted by a stored offset plus a per-call cell offset.
 */
using UnityEngine;
using System;

[Serializable]
public class TriangleDatas
{
	[SerializeField] int[] triVertIndices;
	[SerializeField] int vertDataOffset;

	public TriangleDatas( int[] triangleVertexIndices, int offset)
	{
		this.triVertIndices = triangleVertexIndices;
		this.vertDataOffset = offset;
	}

	public int NumVerts
	{
		get
		{
			return this.triVertIndices.Length;
		}
	}

	/// <summary>
	/// Index 2 with vertDataOffset 4 and cellOffset 100 writes 106. The buffer must have room for
	/// every push.
	/// </summary>
	public void PushTriangleData( ref TriangleData triData, int cellOffset )
	{
		foreach ( var tri in this.triVertIndices )
		{
			triData.tris[ triData.triCount ] = tri + this.vertDataOffset + cellOffset;
			triData.triCount++;
		}
	}
}

public struct TriangleData
{
	public int triCount;
	public int[] tris;

	public TriangleData( int totalTriCount )
	{
		this.tris = new int[ totalTriCount ];
		this.triCount = 0;
	}

	/// <summary>
	/// Replaces the array with one exactly triCount long.
	/// </summary>
	public void TrimExcess()
	{
		var tempTris = new int[ this.triCount ];
		Array.Copy( this.tris, tempTris, this.triCount );
		this.tris = tempTris;
	}
}
