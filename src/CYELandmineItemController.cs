using UnityEngine;

/// <summary>
/// A landmine laid on an own tile. Marks the item's kind for CYEItem and the inventory slot's
/// placing rules.
/// </summary>
public class CYELandmineItemController : MonoBehaviour
{
	void Start()
	{
		// Arming and what sets the mine off.
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Starts the countdown to the blast; timeOffset is the part of it already gone on the sender.
	/// </summary>
	public void BeginDetonate(float timeOffset)
	{
		throw new System.NotImplementedException();
	}

	public void Detonate()
	{
		throw new System.NotImplementedException();
	}
}
