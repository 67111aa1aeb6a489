using UnityEngine;

/// <summary>
/// A smokescreen put on an own tile or squad. Marks the item's kind for CYEItem and the inventory
/// slot's placing rules.
/// </summary>
public class CYESmokescreenItemController : MonoBehaviour
{
	void Start()
	{
		// The item's effect on the battle.
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Removes the smokescreen, as the opponent's client asks online.
	/// </summary>
	public void DestroyItem()
	{
		Destroy(gameObject);
	}
}
