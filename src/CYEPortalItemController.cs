using UnityEngine;

/// <summary>
/// A portal placed on the board. Marks the item's kind for CYEItem and the inventory slot's placing rules.
/// </summary>
public class CYEPortalItemController : MonoBehaviour
{
	void Start()
	{
		// The item's effect on the battle.
		throw new System.NotImplementedException();
	}
}
