using UnityEngine;

/// <summary>
/// A dummy that stands on the board as a squad of its own (MySquad) and takes hits for the owner.
/// </summary>
public class CYEDummyItemController : MonoBehaviour
{
	/// <summary>
	/// Whether the dummy may also be put on a tile with an enemy squad.
	/// </summary>
	public bool CanBePlacedOnSquads = false;

	[HideInInspector]
	public CYESquadController MySquad;

	/// <summary>
	/// Net id minted for MySquad by the side that placed the dummy; -1 offline.
	/// </summary>
	[HideInInspector]
	public int MySquadNetID = -1;

	[HideInInspector]
	public float OperatingCounter;
	[HideInInspector]
	public float HPQuantity;
	[HideInInspector]
	public float MorphingSpeedPerSingleItem;
	[HideInInspector]
	public float EnemyDefenseDivider;

	void Start()
	{
		// Creating MySquad and what the dummy does to the squads around it.
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Takes hit points off the dummy; an emptied dummy is removed.
	/// </summary>
	public void TakeLife(float amount)
	{
		HPQuantity = Mathf.Max(0f, HPQuantity - amount);
		if (HPQuantity <= 0f)
		{
			DestroyItem();
		}
	}

	/// <summary>
	/// Takes over the state the opponent's client sends online.
	/// </summary>
	public void UpdateState(float operatingCounter, float hpQuantity, float morphingSpeedPerSingleItem, float enemyDefenseDivider)
	{
		OperatingCounter = operatingCounter;
		HPQuantity = hpQuantity;
		MorphingSpeedPerSingleItem = morphingSpeedPerSingleItem;
		EnemyDefenseDivider = enemyDefenseDivider;
	}

	/// <summary>
	/// Removes the dummy together with its squad.
	/// </summary>
	public void DestroyItem()
	{
		if (MySquad)
		{
			Destroy(MySquad.gameObject);
			MySquad = null;
		}
		Destroy(gameObject);
	}
}
