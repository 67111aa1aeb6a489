using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A landmine laid on an own tile: an enemy squad stepping on it sets it off, and after
/// DetonateDelay seconds the blast kills PeopleToKill of every enemy squad on the tile and takes
/// the mine away. Online the owner's side decides and tells the opponent. Marks the item's kind for
/// CYEItem and the inventory slot's placing rules.
/// </summary>
public class CYELandmineItemController : MonoBehaviour
{
	public float DetonateDelay = 0.5f;
	public float PeopleToKill = 3f;
	public float KillForce = 1f;

	private CYEItem MyItem;
	private bool IsDetonating = false;
	private float DetonateTimer = 0;

	void Start()
	{
		MyItem = GetComponent<CYEItem>();

		// The mine stays in the ground, also when it was laid where an own squad stood.
		if (CYEWorldController.Get().ItemsContainerObject)
		{
			transform.parent = CYEWorldController.Get().ItemsContainerObject.transform;
		}
	}

	void Update()
	{
		if (!MyItem)
		{
			return;
		}

		bool decidesHere = !(CYENetArmyController.Get() && CYENetArmyController.Get().Player == MyItem.OwnerPlayer);

		if (IsDetonating)
		{
			DetonateTimer -= Time.deltaTime;
			if (DetonateTimer <= 0 && decidesHere)
			{
				if (CYENetArmyController.Get())
				{
					CYENetArmyController.Get().DetonateLandmineItem(MyItem.NetID);
				}
				Detonate();
			}
		}
		else if (decidesHere && GetEnemySquads().Count > 0)
		{
			if (CYENetArmyController.Get())
			{
				CYENetArmyController.Get().BeginDetonateLandmineItem(0f, MyItem.NetID);
			}
			BeginDetonate(0f);
		}
	}

	/// <summary>
	/// Starts the countdown to the blast; timeOffset is the part of it already gone on the sender.
	/// </summary>
	public void BeginDetonate(float timeOffset)
	{
		if (IsDetonating)
		{
			return;
		}
		IsDetonating = true;
		DetonateTimer = DetonateDelay - timeOffset;
	}

	public void Detonate()
	{
		foreach (CYESquadController squad in GetEnemySquads())
		{
			squad.KillPeople(PeopleToKill, KillForce, false, true);
		}

		if (CYEMainConfig.Get().GraphicsSettings.ExplosionPrefab)
		{
			Instantiate(CYEMainConfig.Get().GraphicsSettings.ExplosionPrefab, transform.position, Quaternion.identity);
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Squads of another side (not nobody's) with people, on the mine's tile.
	/// </summary>
	private List<CYESquadController> GetEnemySquads()
	{
		List<CYESquadController> result = new List<CYESquadController>();
		List<CYESquadController> squads = CYEWorldController.Get().GetSquadAt(transform.position);
		if (MyItem && squads != null)
		{
			foreach (CYESquadController squad in squads)
			{
				if (squad && squad.Player != MyItem.OwnerPlayer && squad.Player != CYE_PLAYER.NONE && squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue > 0)
				{
					result.Add(squad);
				}
			}
		}
		return result;
	}
}
