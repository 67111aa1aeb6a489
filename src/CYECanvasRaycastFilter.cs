using UnityEngine;

/// <summary>
/// Lets a UI element take a raycast only where the point lies inside its own rectangle.
/// </summary>
public class CYECanvasRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
	public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
	{
		return RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), screenPoint, eventCamera);
	}
}
