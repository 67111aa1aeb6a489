using UnityEngine;

/// <summary>
/// Makes the UI graphic of its GameObject ignore pointer raycasts while the component is there.
/// </summary>
public class CYEGraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
{
	public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
	{
		return false;
	}
}
