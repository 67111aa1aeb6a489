using UnityEngine;

/// <summary>
/// Helpers called on GameObjects as if they were members.
/// </summary>
public static class GameObjectExtensions
{
	/// <summary>
	/// The object's own active flag (activeSelf), whatever its parents' state.
	/// </summary>
	public static bool GetActive(this GameObject gameObject)
	{
		return gameObject.activeSelf;
	}
}
