/*
 * Draws a yellow 0.2-unit gizmo cube at each offset, transformed from local to world space.
 */
using UnityEngine;

public class LandingSpot : MonoBehaviour {

	public Vector3[] offsets = new Vector3[0];
		
	public void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		
		for(int i = 0; i < offsets.Length; i++)
		{			
			Vector3 pos = transform.localToWorldMatrix.MultiplyPoint(offsets[i]);
			Gizmos.DrawCube(pos, new Vector3(0.2f, 0.2f, 0.2f));
		}
	}
}
