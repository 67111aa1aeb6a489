using UnityEngine;

//////////////////////////////////////////////
//
// CYECameraController
//
// Sits on the main camera. Multiplier is the pixel scale of the screen (1, 1.5, 2, 2.5...):
// the UI and the squad count controllers scale by it. OffsetPosition is the camera's shift
// from its centred place, which the pad cursor takes off.
//
//////////////////////////////////////////////
public class CYECameraController : MonoBehaviour
{
	public float Multiplier = 1f;

	[HideInInspector]
	public Vector3 OffsetPosition = Vector3.zero;
}
