using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A smokescreen put on an own tile or squad (then it goes along with the squad): enemy squads
/// walking into the smoke lose their way and stop there. It clears after Duration seconds. Marks
/// the item's kind for CYEItem and the inventory slot's placing rules.
/// </summary>
public class CYESmokescreenItemController : MonoBehaviour
{
	public float Duration = 10f;

	private CYEItem MyItem;
	private float LifeTimer = 0;

	void Start()
	{
		MyItem = GetComponent<CYEItem>();
	}

	void Update()
	{
		if (!MyItem)
		{
			return;
		}

		List<CYESquadController> squads = CYEWorldController.Get().GetSquadAt(transform.position);
		if (squads != null)
		{
			foreach (CYESquadController squad in squads.ToArray())
			{
				if (squad && squad.Player != MyItem.OwnerPlayer && squad.Player != CYE_PLAYER.NONE && squad.IsDuringMovement)
				{
					squad.StopMovement();
				}
			}
		}

		// Online the owner's side clears the smoke and tells the opponent.
		LifeTimer += Time.deltaTime;
		if (LifeTimer >= Duration && !(CYENetArmyController.Get() && CYENetArmyController.Get().Player == MyItem.OwnerPlayer))
		{
			if (CYENetArmyController.Get())
			{
				CYENetArmyController.Get().DestroySmokescreenItem(MyItem.NetID);
			}
			DestroyItem();
		}
	}

	/// <summary>
	/// Removes the smokescreen, as the opponent's client asks online.
	/// </summary>
	public void DestroyItem()
	{
		Destroy(gameObject);
	}
}
