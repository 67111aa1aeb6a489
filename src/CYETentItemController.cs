using UnityEngine;

/// <summary>
/// A tent set up on an own tile. Marks the item's kind for CYEItem and the inventory slot's placing rules.
/// </summary>
public class CYETentItemController : MonoBehaviour
{
	void Start()
	{
		// The item's effect on the battle.
		throw new System.NotImplementedException();
	}
}
