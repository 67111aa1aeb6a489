using UnityEngine;

/// <summary>
/// Booze given to an own squad (the item is spawned under it): the round brings PeopleToAdd more
/// people into the squad, up to the squad cap, and the bottle is gone. Marks the item's kind for
/// CYEItem and the inventory slot's placing rules.
/// </summary>
public class CYEBoozeItemController : MonoBehaviour
{
	public int PeopleToAdd = 3;

	void Start()
	{
		CYEItem item = GetComponent<CYEItem>();
		CYESquadController squad = GetComponentInParent<CYESquadController>();
		if (item && squad && squad.Player == item.OwnerPlayer && squad.People.Count > 0)
		{
			float cap = CYEMainConfig.Get().GameplaySettings.PeopleCapPerSquad;
			for (int i = 0; i < PeopleToAdd && squad.People.Count + squad.InactivePeople.Count < cap; i++)
			{
				squad.AddNewStandingPerson(squad.transform.position);
			}
		}

		Destroy(gameObject);
	}
}
