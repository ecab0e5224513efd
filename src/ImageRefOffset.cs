/*
 * Stores a float x and y offset and serializes them under the keys x and y.
 */
using static JsonSerializable;
using UnityEngine;

public class ImageRefOffset : ISerializable
{
	public float xOffset;
	public float yOffset;
	
	public void Serialize( IStreamSerializer s )
	{
		s.Serialize( "x", ref xOffset );
		s.Serialize( "y", ref yOffset );
	}
}
