using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYEBuildingController
//
// A building standing on a map tile (the tile's BuildingOnTile), owned by one side. It keeps
// itself in the world's AllBuildings list.
//
//////////////////////////////////////////////
public class CYEBuildingController : MonoBehaviour
{
	public CYE_PLAYER OwnerPlayer = CYE_PLAYER.NONE;

	// Not yet (re)built: it does not work for its owner until finished.
	public bool Incomplete = false;

	[HideInInspector]
	public CYETileController Tile;

	// A working building of a side adds RecruitCount people to its side's squad on its tile every
	// RecruitInterval seconds (0: it recruits nobody), up to the squad's people cap.
	public float RecruitInterval = 3f;
	public float RecruitCount = 1f;
	// The squad its side's squads standing on it are morphed into (none: it morphs nobody).
	public CYESquadController MorphSquadPrefab;
	// People an unfinished building needs to be finished, and those it got.
	public float BuildCost = 5f;
	[HideInInspector]
	public float BuildWork = 0;

	private float RecruitTimer = 0;
	private bool WasStart = false;

	void Awake()
	{
		if(CYEWorldController.Get() && !CYEWorldController.Get().AllBuildings.Contains(this))
			CYEWorldController.Get().AllBuildings.Add(this);
	}

	/// <summary>
	/// Links the building with the tile under it. The world controller calls it from its own
	/// Start, so it may run before the engine's call; it works once.
	/// </summary>
	public void Start()
	{
		if(WasStart || !CYEWorldController.Get())
			return;
		WasStart = true;

		Tile = CYEWorldController.Get().GetTileControllerAt(transform.position);
		if(Tile)
		{
			Tile.BuildingOnTile = this;
			Tile.PlayerChangeEvent += OnTilePlayerChange;
		}
	}

	// The building goes to whoever takes its tile.
	void OnTilePlayerChange(object sender, CYETileController.TilePlayerChangeEvent data)
	{
		TakeOver(data.NewPlayer);
	}

	public void TakeOver(CYE_PLAYER player)
	{
		if(OwnerPlayer == player)
			return;
		OwnerPlayer = player;
		RecruitTimer = 0;
		BroadcastMessage("SetPlayer", player, SendMessageOptions.DontRequireReceiver);
		CYESoundManager.Get().SpawnRandomSound(CYEMainConfig.Get().AudioSettings.BuildingTakeOverFinishSounds, transform.position);
	}

	void Update()
	{
		if(!Tile || Incomplete || Time.deltaTime <= 0 || Tile.DuringCombat)
			return;
		if(OwnerPlayer != CYE_PLAYER.PLAYER1 && OwnerPlayer != CYE_PLAYER.PLAYER2)
			return;
		// Online, each side runs the buildings of its own.
		if(CYENetArmyController.Get() && OwnerPlayer != CYEWorldController.Get().GetLeadingPlayer())
			return;

		CYESquadController squad = GetOwnerSquad();
		if(MorphSquadPrefab && squad && squad.SquadType != MorphSquadPrefab.SquadType && squad.People.Count > 0 && squad.Path.Count <= 0 && squad.InactivePeople.Count <= 0)
		{
			if(CYENetArmyController.Get())
				CYENetArmyController.Get().MorphSquad(this, squad);
			MorphSquad(squad);
			return;
		}

		if(RecruitInterval <= 0)
			return;
		RecruitTimer += Time.deltaTime;
		if(RecruitTimer < RecruitInterval)
			return;
		RecruitTimer -= RecruitInterval;

		if(!squad)
		{
			// A side with no squad left recruits nobody.
			CYESquadController model = null;
			foreach(CYESquadController other in CYEWorldController.Get().AllSquads)
				if(other && other.Player == OwnerPlayer && !other.IsKilled)
				{
					model = other;
					break;
				}
			if(!model)
				return;
			squad = model.NewSquadAt(Tile);
		}

		float count = Mathf.Min(RecruitCount, CYEMainConfig.Get().GameplaySettings.PeopleCapPerSquad - squad.PeopleHPSumValue - squad.InactivePeopleHPSumValue);
		if(count <= 0)
			return;
		if(CYENetArmyController.Get())
			CYENetArmyController.Get().SpawnPeople(this, squad, count);
		SpawnPeople(squad, count);
	}

	// The owner's squad standing on the building (not one passing by).
	CYESquadController GetOwnerSquad()
	{
		foreach(CYESquadController squad in Tile.SquadsList)
			if(squad.Player == OwnerPlayer && !squad.IsKilled && squad.Path.Count <= 0)
				return squad;
		return null;
	}

	/// <summary>
	/// New people come out of the building and walk to the squad.
	/// </summary>
	public void SpawnPeople(CYESquadController squad, float peopleCount)
	{
		float whole = CYEMainConfig.Get().GameplaySettings.DefaultHPFracture;
		List<CYESquadPersonController> people = new List<CYESquadPersonController>();
		for(float left = peopleCount; left > 0.0001f; left -= whole)
		{
			CYESquadPersonController person = squad.InstantiateNewPerson(transform.position, Quaternion.identity).GetComponent<CYESquadPersonController>();
			person.HPFracture = Mathf.Min(whole, left);
			person.IsNewPerson = true;
			people.Add(person);
		}
		squad.AddPeople(people, null);
	}

	/// <summary>
	/// The squad's people become the building's kind: they join a new squad of that kind on the
	/// tile.
	/// </summary>
	public void MorphSquad(CYESquadController squad)
	{
		Vector3 position = Tile.transform.position;
		position.z = squad.transform.position.z;
		GameObject go = Instantiate(MorphSquadPrefab.gameObject, position, squad.transform.rotation) as GameObject;
		go.name = MorphSquadPrefab.name + "_" + squad.Player;
		go.transform.parent = squad.transform.parent;
		CYESquadController morphed = go.GetComponent<CYESquadController>();
		morphed.Player = squad.Player;
		// The morphed squad keeps the squad's ID, so both sides of a duel name it alike.
		morphed.NetID = squad.NetID;
		morphed.MyTile = Tile;
		squad.JoinToSquad(morphed);
	}

	/// <summary>
	/// Adds the work of people used up on the unfinished building; true once it is enough.
	/// </summary>
	public bool AddBuildWork(float people)
	{
		BuildWork += people;
		return Incomplete && BuildWork >= BuildCost;
	}

	public void FinishBuilding(CYESquadController squad)
	{
		Incomplete = false;
		BuildWork = Mathf.Max(BuildWork, BuildCost);
		if(squad)
			squad.IsDuringBuilding = false;
		CYESoundManager.Get().SpawnRandomSound(CYEMainConfig.Get().AudioSettings.BuildingFinishedSounds, transform.position);
	}

	void OnDestroy()
	{
		if(CYEWorldController.Get())
			CYEWorldController.Get().AllBuildings.Remove(this);

		if(Tile)
			Tile.PlayerChangeEvent -= OnTilePlayerChange;

		if(Tile && Tile.BuildingOnTile == this)
			Tile.BuildingOnTile = null;
	}

	public CYEBannerController GetBannerController()
	{
		return GetComponentInChildren<CYEBannerController>();
	}
}
