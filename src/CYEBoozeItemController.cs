using UnityEngine;

/// <summary>
/// Booze given to an own squad. Marks the item's kind for CYEItem and the inventory slot's placing rules.
/// </summary>
public class CYEBoozeItemController : MonoBehaviour
{
	void Start()
	{
		// The item's effect on the battle.
		throw new System.NotImplementedException();
	}
}
