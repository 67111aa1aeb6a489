using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A tent set up on an own tile: while its owner holds the tile, an own squad standing there gets
/// one more person every RecruitInterval seconds, up to the squad cap. Marks the item's kind for
/// CYEItem and the inventory slot's placing rules.
/// </summary>
public class CYETentItemController : MonoBehaviour
{
	public float RecruitInterval = 5f;

	private CYEItem MyItem;
	private float RecruitTimer = 0;

	void Start()
	{
		MyItem = GetComponent<CYEItem>();

		// The tent stays on its tile, also when it was put up where an own squad stood.
		if (CYEWorldController.Get().ItemsContainerObject)
		{
			transform.parent = CYEWorldController.Get().ItemsContainerObject.transform;
		}
	}

	void Update()
	{
		RecruitTimer += Time.deltaTime;
		if (!MyItem || RecruitTimer < RecruitInterval)
		{
			return;
		}
		RecruitTimer -= RecruitInterval;

		CYETileController tile = CYEWorldController.Get().GetTileControllerAt(transform.position);
		List<CYESquadController> squads = CYEWorldController.Get().GetSquadAt(transform.position);
		if (!tile || tile.Player != MyItem.OwnerPlayer || squads == null)
		{
			return;
		}

		foreach (CYESquadController squad in squads)
		{
			if (squad && squad.Player == MyItem.OwnerPlayer && squad.People.Count > 0 &&
				squad.People.Count + squad.InactivePeople.Count < CYEMainConfig.Get().GameplaySettings.PeopleCapPerSquad)
			{
				squad.AddNewStandingPerson(transform.position);
				break;
			}
		}
	}
}
