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

	/// <summary>
	/// How long the dummy stands, in seconds.
	/// </summary>
	public float OperatingTime = 20f;

	private CYEItem MyItem;

	/// <summary>
	/// The dummy's squad comes with the prefab (a child squad); it takes the owner's side and
	/// cannot be given orders. Its people are the dummy's hit points.
	/// </summary>
	void Start()
	{
		MyItem = GetComponent<CYEItem>();
		MySquad = GetComponentInChildren<CYESquadController>();
		if (!MyItem || !MySquad)
		{
			Debug.LogError("No squad in dummy ! " + name);
			Destroy(gameObject);
			return;
		}

		MySquad.Player = MyItem.OwnerPlayer;
		MySquad.CanBeControlled = false;
		if (MySquadNetID >= 0)
		{
			MySquad.NetID = MySquadNetID;
		}
		// A copied squad keeps its people as children only; they are listed again.
		if (MySquad.People.Count + MySquad.InactivePeople.Count == 0)
		{
			foreach (CYESquadPersonController person in MySquad.GetComponentsInChildren<CYESquadPersonController>())
			{
				person.MySquad = MySquad;
				MySquad.People.AddLast(person.LLNode);
			}
		}
		foreach (CYESquadPersonController person in MySquad.People)
		{
			person.SetPlayer(MyItem.OwnerPlayer);
		}
		MySquad.UpdateHPSum();

		OperatingCounter = 0;
		HPQuantity = MySquad.PeopleHPSumValue + MySquad.InactivePeopleHPSumValue;
	}

	/// <summary>
	/// Hits on the dummy's squad are taken off its life; when its time is up it is removed.
	/// Online the owner's side runs the dummy and tells the opponent.
	/// </summary>
	void Update()
	{
		if (!MyItem || (CYENetArmyController.Get() && CYENetArmyController.Get().Player == MyItem.OwnerPlayer))
		{
			return;
		}

		OperatingCounter += Time.deltaTime;

		float hp = MySquad ? MySquad.PeopleHPSumValue + MySquad.InactivePeopleHPSumValue : 0f;
		if (hp < HPQuantity)
		{
			if (CYENetArmyController.Get())
			{
				CYENetArmyController.Get().TakeLifeInDummyItem(HPQuantity - hp, MyItem.NetID);
			}
			TakeLife(HPQuantity - hp);
		}
		else if (OperatingCounter >= OperatingTime)
		{
			if (CYENetArmyController.Get())
			{
				CYENetArmyController.Get().DestroyDummyItem(MyItem.NetID);
			}
			DestroyItem();
		}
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
