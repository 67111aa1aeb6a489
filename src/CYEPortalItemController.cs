using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A portal placed on the board: an own squad that stands still on it goes through to the owner's
/// portal placed before it (the first portal leads to the second), unless squads of another side
/// stand there. A squad that came out of a portal stays until it walks off. Marks the item's kind
/// for CYEItem and the inventory slot's placing rules.
/// </summary>
public class CYEPortalItemController : MonoBehaviour
{
	private CYEItem MyItem;

	/// <summary>
	/// Squads that came out of this portal and have not left its tile yet.
	/// </summary>
	private List<CYESquadController> ArrivedSquads = new List<CYESquadController>();

	void Start()
	{
		MyItem = GetComponent<CYEItem>();

		// The portal stays on its tile, also when it was put where an own squad stood.
		if (CYEWorldController.Get().ItemsContainerObject)
		{
			transform.parent = CYEWorldController.Get().ItemsContainerObject.transform;
		}
	}

	void Update()
	{
		List<CYESquadController> squads = CYEWorldController.Get().GetSquadAt(transform.position);
		if (!MyItem || squads == null)
		{
			return;
		}

		ArrivedSquads.RemoveAll(s => !s || !squads.Contains(s));

		CYEPortalItemController exit = GetExit();
		if (!exit)
		{
			return;
		}

		CYETileController exitTile = CYEWorldController.Get().GetTileControllerAt(exit.transform.position);
		foreach (CYESquadController squad in squads.ToArray())
		{
			if (!squad || squad.Player != MyItem.OwnerPlayer || squad.IsDuringMovement || ArrivedSquads.Contains(squad) || !exitTile || !exit.IsFreeFor(squad))
			{
				continue;
			}

			exit.ArrivedSquads.Add(squad);
			squad.TeleportToTile(exitTile, true);
		}
	}

	/// <summary>
	/// The portal this one leads to: the owner's other portal placed first.
	/// </summary>
	private CYEPortalItemController GetExit()
	{
		foreach (CYEItem item in CYEWorldController.Get().AllItems)
		{
			if (item && item != MyItem && item.HelperPortal && item.OwnerPlayer == MyItem.OwnerPlayer)
			{
				return item.HelperPortal;
			}
		}
		return null;
	}

	private bool IsFreeFor(CYESquadController squad)
	{
		List<CYESquadController> squads = CYEWorldController.Get().GetSquadAt(transform.position);
		if (squads != null)
		{
			foreach (CYESquadController other in squads)
			{
				if (other && other.Player != squad.Player)
				{
					return false;
				}
			}
		}
		return true;
	}
}
