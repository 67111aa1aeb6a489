using UnityEngine;

/// <summary>
/// Shows and hides its GameObject. The show/hide animation is not drawn here (nothing is
/// rendered), so the active state of the object is the whole effect.
/// </summary>
public class CYEActivationAnimation : MonoBehaviour
{
	[HideInInspector]
	public bool CanUpdate = true;

	/// <summary>
	/// Activates or hides an object; a hidden object ends up inactive, which sends OnDisable.
	/// </summary>
	public static void SetObjectActive(GameObject obj, bool active)
	{
		if (obj.activeSelf != active)
		{
			obj.SetActive(active);
		}
	}

	/// <summary>
	/// True while the object is shown (active itself).
	/// </summary>
	public static bool IsObjectActive(GameObject obj)
	{
		return obj.activeSelf;
	}

	/// <summary>
	/// Stops or resumes the animation; the flag is kept.
	/// </summary>
	public void SetCanUpdate(bool canUpdate)
	{
		CanUpdate = canUpdate;
	}

	/// <summary>
	/// Puts the object in its hidden state at once.
	/// </summary>
	public void SetHideState()
	{
		SetObjectActive(gameObject, false);
	}
}
