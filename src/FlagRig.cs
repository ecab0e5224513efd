/*
 * Holds the camera, quad renderer and text that FlagManager.Render sets up to draw a flag.
 */
using UnityEngine;

public class FlagRig : MonoBehaviour
{
	public Camera renderCam;
	public MeshRenderer quadRenderer;
	public TMPro.TextMeshPro textMesh;
}
