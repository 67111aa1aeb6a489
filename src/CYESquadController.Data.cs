using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CYEAISquadHelper;

//////////////////////////////////////////////
//
// CYESquadController: data and life on the map
//
// The squad's data and the members the rest of the class and the other classes use: its people,
// side, tile, paths, flags and helpers. A squad keeps itself in the world's AllSquads list and
// in the squad lists of the tile it stands on.
//
//////////////////////////////////////////////
public partial class CYESquadController : MonoBehaviour
{
	[System.Serializable]
	public class VoiceSet
	{
		public AudioClip[] MorphTo = new AudioClip[0];
		public AudioClip[] MoveOrder = new AudioClip[0];
		public AudioClip[] AttackOrder = new AudioClip[0];
		public AudioClip[] UnitTakeOver = new AudioClip[0];
	}

	#region Side and type

	public CYE_PLAYER Player = CYE_PLAYER.NONE;

	// Squad type name; squads of one type merge, others morph or fight.
	public string SquadType = string.Empty;

	public Sprite SquadSymbol;

	[HideInInspector]
	public int NetID;

	// False for squads the player may not give orders to.
	public bool CanBeControlled = true;

	// Takes any tile, with no penalty for walking over foreign ground.
	public bool AlwaysCanMoveOnAllTiles = false;

	// How fast the squad takes tiles over.
	[HideInInspector]
	public float RealTileMorphingSpeed;

	public AudioClip[] MorphToSounds;
	public VoiceSet CurrentVoiceSet;

	// The person new people of this squad are made from (else one of its own people).
	public GameObject PersonPrefab;
	// The morph effect shown when people change their type.
	public GameObject MorphEffectPrefab;

	// What the computer opponent has ordered the squad to do.
	[HideInInspector]
	public TASK CurrentTask;

	#endregion

	#region People

	// People standing in the squad; the last one may hold a partial HPFracture.
	[HideInInspector]
	public LinkedList<CYESquadPersonController> People = new LinkedList<CYESquadPersonController>();
	// People still walking to the squad.
	[HideInInspector]
	public LinkedList<CYESquadPersonController> InactivePeople = new LinkedList<CYESquadPersonController>();

	[HideInInspector]
	public float PeopleHPSum = 0;
	[HideInInspector]
	public float InactivePeopleHPSum = 0;
	// The squad's total before the last rounding of its HP.
	[HideInInspector]
	public float HPSumFractureBeforeRound = 0;

	public float PeopleHPSumValue
	{
		get { return PeopleHPSum; }
	}

	public float InactivePeopleHPSumValue
	{
		get { return InactivePeopleHPSum; }
	}

	[HideInInspector]
	public Vector3 AvargePeoplePosition;
	[HideInInspector]
	public Vector3 AvargeActivePeoplePosition;
	[HideInInspector]
	public Vector3 AvargeInactivePeoplePosition;
	[HideInInspector]
	public Vector3 AvargeSpritePeoplePosition;
	private int LastPeopleCountForAvargeCalculation = -1;

	// How long a joining person waits before walking to the squad.
	public float GlobalMovementCooldown;

	[HideInInspector]
	public bool Killed = false;

	public bool IsKilled
	{
		get { return Killed; }
	}

	#endregion

	#region Tile and position

	private CYETileController m_MyTile;

	/// <summary>
	/// The tile the squad stands on. Setting it moves the squad between the tiles' squad lists.
	/// </summary>
	public CYETileController MyTile
	{
		get { return m_MyTile; }
		set
		{
			if(m_MyTile == value)
				return;

			if(m_MyTile)
				m_MyTile.RemoveSquad(this);

			m_MyTile = value;

			if(m_MyTile)
				m_MyTile.AddSquad(this);
		}
	}

	public CYETileController SquadTile
	{
		get { return MyTile; }
	}

	[HideInInspector]
	public CYETileController PreviousTile;
	[HideInInspector]
	public Vector3 PreviousPosition;
	[HideInInspector]
	public Vector3 CurrentPosition;

	#endregion

	#region Movement

	// Points the squad is ordered to walk (world positions).
	[HideInInspector]
	public List<Vector3> Path = new List<Vector3>();

	public List<Vector3> MovementPath
	{
		get { return Path; }
	}

	// The path as shown by LineDrawer (CYELineDrawer.PathVertex items).
	[HideInInspector]
	public ArrayList DrawPath = new ArrayList();

	public CYELineDrawer LineDrawer;

	[HideInInspector]
	public float PeopleToSend = 0;

	[HideInInspector]
	public bool DuringMovement = false;
	[HideInInspector]
	public bool WaitForTileSeizure = false;
	[HideInInspector]
	public bool WaitForSquad = false;
	[HideInInspector]
	public bool PathByPathFinding = false;
	[HideInInspector]
	public bool MovedOnSide = false;
	[HideInInspector]
	public float LastMinX;
	[HideInInspector]
	public float LastMaxX;

	public bool IsDuringMovement
	{
		get { return DuringMovement; }
	}

	// The squad the move order was given onto (a friendly squad on the destination).
	[HideInInspector]
	public CYESquadController DestinationSquad;

	[HideInInspector]
	public GameObject MoveEffect;
	[HideInInspector]
	public GameObject MovementSoundObject;
	[HideInInspector]
	public float PrevInactivePeopleHPSumValueForMovement = 0;

	#endregion

	#region Control

	[HideInInspector]
	public bool IsDuringControll = false;
	[HideInInspector]
	public CYEInputModeGame CurrentInput;
	[HideInInspector]
	public bool IsSelected = false;
	[HideInInspector]
	public bool NextIsSelected = false;
	[HideInInspector]
	public bool IsJustSelected = false;

	// Blink phase of a selected squad, 0 to 1.
	[HideInInspector]
	public float BlinkingDelta = 0;

	// The object the pointer hits to pick the squad.
	public GameObject ClickableMesh;

	#endregion

	#region Combat, building, resources

	[HideInInspector]
	public bool DuringCombat = false;
	[HideInInspector]
	public bool IsThisRealCombat = false;
	[HideInInspector]
	public bool CanMeleeWithHis = false;

	public bool IsDuringCombat
	{
		get { return DuringCombat; }
	}

	[HideInInspector]
	public bool IsDuringBuilding = false;
	[HideInInspector]
	public bool IsResourcesExtracting = false;
	[HideInInspector]
	public bool ShouldExtractResources = false;

	[HideInInspector]
	public bool IsBlockedByDistantAttack = false;
	[HideInInspector]
	public CYESquadDistantAttacks HelperDistantAttacks;
	[HideInInspector]
	public CYESquadDragonBoss ThisDragon;

	public bool ThisIsDragon
	{
		get { return ThisDragon; }
	}

	// Time of the life the tile takes from the squad.
	[HideInInspector]
	public float LifeTakingByTileTimer = 0;

	// How long the squad stays blocked by the last ranged attack on it.
	private float DistantAttackBlockTimer = 0;
	// Time to the next combat tick.
	[HideInInspector]
	public float CombatTickTimer = 0;
	// Time to the next person used up on a building.
	private float BuildingTimer = 0;

	#endregion

	#region Flags

	// The flag over the squad.
	public GameObject SquadFlag;
	[HideInInspector]
	public float FlagLifeTime = 0;
	// The order flag at the end of the squad's path.
	[HideInInspector]
	public CYEFlagController MovementTargetSquadFlag;

	private UnityEngine.UI.Text[] TargetFlagTextElements;

	#endregion

	// Set once the squad is removed from the map; it is gone at the end of the frame.
	private bool WasDestroyed = false;

	void Awake()
	{
		if(CYEWorldController.Get() && !CYEWorldController.Get().AllSquads.Contains(this))
			CYEWorldController.Get().AllSquads.AddLast(this);

		ThisDragon = GetComponent<CYESquadDragonBoss>();
		HelperDistantAttacks = GetComponent<CYESquadDistantAttacks>();

		// A copied squad carries the tile of its original without being in its lists.
		m_MyTile = null;
		LinkToTile();
	}

	void Start()
	{
		if(!MyTile)
			LinkToTile();
		CurrentPosition = transform.position;
		if(PreviousTile == null)
		{
			PreviousTile = MyTile;
			PreviousPosition = transform.position;
		}
	}

	void OnDestroy()
	{
		if(CYEWorldController.Get())
			CYEWorldController.Get().AllSquads.Remove(this);

		MyTile = null;
	}

	// The tile under the squad; missing while the world has not set up its tile grid yet.
	private void LinkToTile()
	{
		if(CYEWorldController.Get())
			MyTile = CYEWorldController.Get().GetTileControllerAt(transform.position);
	}

	void Update()
	{
		if(WasDestroyed || Killed || !MyTile || Time.deltaTime <= 0)
			return;

		CurrentPosition = transform.position;
		CalculateAvargePeoplePosition(true);
		RealTileMorphingSpeed = PeopleHPSum;

		if(DistantAttackBlockTimer > 0)
		{
			DistantAttackBlockTimer -= Time.deltaTime;
			if(DistantAttackBlockTimer <= 0)
				IsBlockedByDistantAttack = false;
		}

		if(ClickableMesh && People.Count + InactivePeople.Count > 0)
			ClickableMesh.transform.position = AvargePeoplePosition;

		TakeOverNeutralSquads();
		if(MergeWithStandingSquad())
			return;

		// Nobody left: the squad is gone.
		if(People.Count + InactivePeople.Count <= 0)
		{
			DestroySquad();
			return;
		}

		CheckShouldExtractResources();
		UpdateBuilding();

		// The order goes on once everybody has come; a step off ground not yet taken waits
		// until the tile is taken.
		if(DuringMovement && InactivePeople.Count <= 0 && !DuringCombat)
		{
			if(Path.Count > 0)
			{
				if(People.Count > 0 && IsRemoteSquad() == false)
				{
					PeopleToSend = PeopleHPSum;
					MoveAlongPath(true, CurrentTask);
				}
			}
			else
			{
				StopMovement();
			}
		}

		FlagLifeTime += Time.deltaTime;
		UpdateFlagGraphics();
		UpdateFlagText(false);
	}

	// Online, the opponent's squads and the neutral ones of a client are moved and killed by the
	// messages of their owner only.
	public bool IsRemoteSquad()
	{
		if(!CYENetArmyController.Get() || !CYEWorldController.Get())
			return false;
		if(Player == CYE_PLAYER.NONE)
			return !PhotonNetwork.isMasterClient;
		return Player != CYEWorldController.Get().GetLeadingPlayer();
	}

	/// <summary>
	/// The standing people of a neutral squad (not a dragon) on this squad's tile join it.
	/// </summary>
	private void TakeOverNeutralSquads()
	{
		if(Player != CYE_PLAYER.PLAYER1 && Player != CYE_PLAYER.PLAYER2 || People.Count <= 0 || IsRemoteSquad())
			return;

		foreach(CYESquadController squad in MyTile.SquadsList.ToArray())
		{
			if(squad == this || squad.Player != CYE_PLAYER.NONE || squad.ThisIsDragon || squad.Killed || squad.WasDestroyed)
				continue;
			if(squad.PeopleHPSum + squad.InactivePeopleHPSum <= 0)
				continue;

			if(CYENetArmyController.Get())
				CYENetArmyController.Get().JoinSquad(squad, this);
			squad.JoinToSquad(this);
		}
	}

	/// <summary>
	/// Two standing squads of one side and type on a tile become one: the later one joins the
	/// first. True when this squad joined another.
	/// </summary>
	private bool MergeWithStandingSquad()
	{
		if(Path.Count > 0 || DuringMovement || InactivePeople.Count > 0 || IsRemoteSquad())
			return false;

		foreach(CYESquadController squad in MyTile.SquadsList)
		{
			if(squad == this)
				return false;
			if(squad.Player != Player || squad.SquadType != SquadType || squad.Killed || squad.WasDestroyed || squad.Path.Count > 0)
				continue;

			if(CYENetArmyController.Get())
				CYENetArmyController.Get().JoinSquad(this, squad);
			JoinToSquad(squad);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A person that has come to the squad stands in it. A partial person stays the last one.
	/// </summary>
	public void ActivatePerson(CYESquadPersonController person)
	{
		if(person.LLNode.List == InactivePeople)
			InactivePeople.Remove(person.LLNode);
		if(person.LLNode.List != null)
			return;

		person.IsActive = true;
		person.IsNewPerson = false;
		if(People.Count > 0 && People.Last.Value.HPFracture < CYEMainConfig.Get().GameplaySettings.DefaultHPFracture)
			People.AddBefore(People.Last, person.LLNode);
		else
			People.AddLast(person.LLNode);

		person.SetCombat(DuringCombat);
		UpdateHPSum();
		ReorganizeSquadDuringBattle();
	}

	/// <summary>
	/// The squad's ranged-attack helper while it is active, else null.
	/// </summary>
	public CYESquadDistantAttacks GetActiveDistantAttacks()
	{
		if(HelperDistantAttacks && HelperDistantAttacks.isActiveAndEnabled)
			return HelperDistantAttacks;
		return null;
	}

	public bool IsWaitingForSquad()
	{
		return WaitForSquad;
	}

	/// <summary>
	/// Takes over an order flag (or drops the current one for null); a different flag held before
	/// is given back.
	/// </summary>
	public void SetNewMovementTargetSquadFlag(GameObject flag)
	{
		if(MovementTargetSquadFlag && MovementTargetSquadFlag.gameObject != flag)
			RemoveTargetFlag();

		MovementTargetSquadFlag = flag ? flag.GetComponent<CYEFlagController>() : null;
	}

	private void ClearTargetFlagTextElements()
	{
		TargetFlagTextElements = null;
	}

	/// <summary>
	/// Removes the squad from the map (after its people went to another squad). People and
	/// items that belong elsewhere now are handed to their squads first.
	/// </summary>
	public void DestroySquad()
	{
		if(WasDestroyed)
			return;
		WasDestroyed = true;

		foreach(CYESquadPersonController person in GetComponentsInChildren<CYESquadPersonController>(true))
			if(person.MySquad && person.MySquad != this)
				person.transform.parent = person.MySquad.transform;

		RemoveTargetFlag();
		MyTile = null;
		if(CYEWorldController.Get())
			CYEWorldController.Get().AllSquads.Remove(this);
		Destroy(gameObject);
	}

	public GameObject SpawnVoice(AudioClip[] sets, Vector3 position)
	{
		if(!CYEIngameUI.Get())
			return null;
		return CYEIngameUI.Get().SpawnVoice(sets, position);
	}

	// A squad standing on ground not its own goes on to more such ground only once it holds the
	// tile it stands on.
	private bool MustTakeTileBefore(CYETileController nextTile)
	{
		if(AlwaysCanMoveOnAllTiles || CYEMainConfig.Get().GameplaySettings.CanMoveFromEnemyToEnemyTile || ThisIsDragon)
			return false;
		if(MyTile.Player == Player || MyTile.Player == CYE_PLAYER.NEUTRAL || !MyTile.Enterable)
			return false;
		return nextTile.Player != Player && nextTile.Player != CYE_PLAYER.NEUTRAL;
	}

	/// <summary>
	/// Takes the next step of the ordered Path: PeopleToSend of the standing people go to the next
	/// tile, as a new squad there or into the friendly squad the path ends on. Returns the squad
	/// that walks on (null when the step is refused or has to wait).
	/// </summary>
	public CYESquadController MoveAlongPath(bool overrideTask = false, TASK newTask = default(TASK))
	{
		// A squad of the other side online steps as its owner's message says.
		bool remote = IsRemoteSquad();
		if(WasDestroyed || Killed || IsBlockedByDistantAttack && !remote)
			return null;

		while(Path.Count > 0 && CYEWorldController.Get().GetTileControllerAt(Path[0]) == MyTile)
			Path.RemoveAt(0);

		if(Path.Count <= 0)
		{
			StopMovement();
			return null;
		}

		CYETileController nextTile = CYEWorldController.Get().GetTileControllerAt(Path[0]);
		if(!nextTile || !nextTile.Enterable)
		{
			StopMovement();
			return null;
		}

		if(!remote && MustTakeTileBefore(nextTile))
		{
			WaitForTileSeizure = true;
			DuringMovement = true;
			return null;
		}
		WaitForTileSeizure = false;

		float amount = Mathf.Min(PeopleToSend, PeopleHPSum + InactivePeopleHPSum);
		if(amount <= 0)
			return null;

		// The last step onto a friendly squad of the same type brings the people into it. (The
		// other side of a duel is told which squad that was.)
		CYESquadController target = null;
		if(Path.Count == 1 && !remote)
			foreach(CYESquadController squad in nextTile.SquadsList)
				if(squad != this && squad.Player == Player && squad.SquadType == SquadType && !squad.Killed && !squad.WasDestroyed && !squad.IsDuringMovement)
					target = squad;

		return TakeStep(nextTile, amount, target, overrideTask ? newTask : CurrentTask);
	}

	/// <summary>
	/// amount people step onto the next tile: the whole squad as itself, else a part into the
	/// target squad, or as a new squad with the rest of the path. Returns the squad a part went
	/// to; online the other side is told, and makes the same step.
	/// </summary>
	public CYESquadController TakeStep(CYETileController nextTile, float amount, CYESquadController target, TASK task)
	{
		bool remote = IsRemoteSquad();
		bool wholeSquad = amount >= PeopleHPSum + InactivePeopleHPSum - 0.0001f;
		if(wholeSquad && !target)
		{
			if(CYENetArmyController.Get() && !remote)
				CYENetArmyController.Get().MoveSquad(NetID, NetID, nextTile.transform.position, amount);
			StepWholeSquad(nextTile, task);
			return null;
		}

		List<CYESquadPersonController> movingPeople = TransferPeople(amount);
		if(movingPeople.Count <= 0)
			return null;

		if(!target)
		{
			target = NewSquadAt(nextTile);
			for(int i = 1; i < Path.Count; i++)
				target.Path.Add(Path[i]);
			target.DuringMovement = target.Path.Count > 0;
			target.PathByPathFinding = PathByPathFinding;
			foreach(CYELineDrawer.PathVertex vertex in DrawPath)
				if(CYEWorldController.Get().GetTileControllerAt(vertex.Position) != MyTile)
					target.DrawPath.Add(vertex);
		}
		target.CurrentTask = task;
		target.PeopleToSend = amount;

		if(CYENetArmyController.Get() && !remote)
			CYENetArmyController.Get().MoveSquad(NetID, target.NetID, nextTile.transform.position, amount);

		target.AddPeople(movingPeople, this, false, MovementSoundObject);
		foreach(CYESquadPersonController person in movingPeople)
			if(person && person.MySquad == target)
				person.transform.parent = target.transform;
		target.RefreshDestinationTile();

		if(People.Count + InactivePeople.Count <= 0)
			DestroySquad();
		else
			StopMovement();

		return target;
	}

	/// <summary>
	/// The whole squad steps onto the next tile: it stands there at once, and its people walk
	/// after it.
	/// </summary>
	private void StepWholeSquad(CYETileController nextTile, TASK task)
	{
		CYETileController fromTile = MyTile;
		PreviousTile = fromTile;
		PreviousPosition = transform.position;
		CurrentTask = task;

		// The people keep their places while the squad's centre moves away from them.
		List<Transform> children = new List<Transform>();
		foreach(Transform child in transform)
			children.Add(child);
		Vector3 position = nextTile.transform.position;
		position.z = transform.position.z;
		Vector3 shift = position - transform.position;
		transform.position = position;
		foreach(Transform child in children)
			child.position -= shift;

		MyTile = nextTile;
		if(Path.Count > 0)
			Path.RemoveAt(0);
		for(int i = DrawPath.Count - 1; i >= 0; i--)
			if(CYEWorldController.Get().GetTileControllerAt(((CYELineDrawer.PathVertex)DrawPath[i]).Position) == fromTile)
				DrawPath.RemoveAt(i);
		if(LineDrawer)
			LineDrawer.SetPath(DrawPath);
		DuringMovement = Path.Count > 0;

		float timeout = GlobalMovementCooldown / (fromTile.MovementSpeedMultiplier * 0.5f + nextTile.MovementSpeedMultiplier * 0.5f);
		while(People.Count > 0)
		{
			CYESquadPersonController person = People.First.Value;
			People.RemoveFirst();
			InactivePeople.AddLast(person.LLNode);
			person.BeginMove(CalculateNewPositionForPerson(person, 0, 0, true), timeout, fromTile.MovementSpeedMultiplier, nextTile.MovementSpeedMultiplier, true);
		}
		UpdateHPSum();
		RefreshDestinationTile();
	}

	/// <summary>
	/// A new squad of this one's side and type on a tile: a copy of this squad without its people
	/// and orders.
	/// </summary>
	public CYESquadController NewSquadAt(CYETileController tile)
	{
		Vector3 position = tile.transform.position;
		position.z = transform.position.z;
		GameObject copy = Instantiate(gameObject, position, transform.rotation);
		copy.name = gameObject.name;
		copy.transform.parent = transform.parent;

		foreach(CYESquadPersonController person in copy.GetComponentsInChildren<CYESquadPersonController>(true))
		{
			if(CYEWorldController.Get())
				CYEWorldController.Get().AllPersons.Remove(person);
			DestroyImmediate(person.gameObject);
		}
		foreach(CYEItem item in copy.GetComponentsInChildren<CYEItem>(true))
			DestroyImmediate(item.gameObject);

		CYESquadController squad = copy.GetComponent<CYESquadController>();
		squad.People.Clear();
		squad.InactivePeople.Clear();
		squad.UpdateHPSum();
		squad.HPSumFractureBeforeRound = 0;
		squad.Path.Clear();
		squad.DrawPath = new ArrayList();
		squad.DuringMovement = false;
		squad.WaitForTileSeizure = false;
		squad.WaitForSquad = false;
		squad.DuringCombat = false;
		squad.IsThisRealCombat = false;
		squad.IsDuringBuilding = false;
		squad.IsResourcesExtracting = false;
		squad.IsDuringControll = false;
		squad.IsSelected = false;
		squad.DestinationSquad = null;
		squad.MovementTargetSquadFlag = null;
		squad.MoveEffect = null;
		squad.MovementSoundObject = null;
		squad.PreviousTile = MyTile;
		squad.PreviousPosition = transform.position;
		squad.MyTile = tile;
		squad.NetID = CYENetArmyController.Get() ? CYENetArmyController.Get().GetNextSquadNetId(Player) : 0;
		return squad;
	}

	/// <summary>
	/// Puts the order flag and the destination squad in step with the end of the path.
	/// </summary>
	public void RefreshDestinationTile()
	{
		if(Path.Count <= 0)
		{
			DestinationSquad = null;
			return;
		}

		CYETileController destination = CYEWorldController.Get().GetTileControllerAt(Path[Path.Count - 1]);
		if(!destination)
			return;

		if(DestinationSquad && (DestinationSquad.MyTile != destination || DestinationSquad.WasDestroyed))
			DestinationSquad = null;

		if(MovementTargetSquadFlag)
		{
			Vector3 position = destination.transform.position + CYEMainConfig.Get().GameplaySettings.SquadMoveOrderFlagOffset;
			position.z = MovementTargetSquadFlag.transform.position.z;
			MovementTargetSquadFlag.transform.position = position;
			MovementTargetSquadFlag.TileUnder = destination;
		}
		UpdateFlagText(true);
	}

	/// <summary>
	/// True while the squad can't go on by itself: under a blocking ranged attack, or waiting to
	/// take the tile it stands on.
	/// </summary>
	public bool IsUnderBlocking()
	{
		return IsBlockedByDistantAttack || WaitForTileSeizure;
	}

	/// <summary>
	/// Whether this squad may end on a tile with the other: the same side of another type can't
	/// share a tile; the same type merges, enemies fight, neutral people are taken over.
	/// </summary>
	public bool CanStandWithOtherSquad(CYESquadController otherSquad)
	{
		if(!otherSquad || otherSquad == this || otherSquad.Killed)
			return true;
		if(otherSquad.Player != Player)
			return true;
		return otherSquad.SquadType == SquadType;
	}

	/// <summary>
	/// Takes amount of life from the squad, from the last standing person on (walking people
	/// only with canKillDuringMove). Killed people die; a squad with nobody left is killed.
	/// </summary>
	public void KillPeople(float amount, float killForce, bool fromCombat, bool canKillDuringMove = false, float fromSideX = 0, float fromSideY = 0, bool isDistantAttack = false, bool byBossHit = false)
	{
		if(Killed || WasDestroyed || amount <= 0)
			return;

		float left = TakeLife(People, amount);
		if(canKillDuringMove)
			TakeLife(InactivePeople, left);
		UpdateHPSum();

		if(People.Count + InactivePeople.Count <= 0)
		{
			Killed = true;
			if(CYEWorldController.Get().IsHumanPlayer(Player) || fromCombat)
				CYESoundManager.Get().SpawnRandomSound(CYEMainConfig.Get().AudioSettings.SquadDeathSounds, transform.position);
			DestroySquad();
			return;
		}
		ReorganizeSquadDuringBattle();
	}

	// Takes life from the end of a list of people; returns what was not taken.
	private float TakeLife(LinkedList<CYESquadPersonController> people, float amount)
	{
		while(amount > 0 && people.Count > 0)
		{
			CYESquadPersonController person = people.Last.Value;
			float taken = Mathf.Min(person.HPFracture, amount);
			person.HPFracture -= taken;
			amount -= taken;
			if(person.HPFracture > 0.0001f)
				break;

			people.RemoveLast();
			person.IsDie = true;
			person.MySquad = null;
			CYESoundManager.Get().SpawnRandomSound(CYEMainConfig.Get().AudioSettings.SquadPersonDeathSounds, person.transform.position);
			Destroy(person.gameObject);
		}
		return amount;
	}

	/// <summary>
	/// A ranged attack hit the squad: an attack that blocks its target keeps it from moving for
	/// the attack's interval.
	/// </summary>
	public void NotifyUnderDistantAttack(CYESquadDistantAttacks attacker)
	{
		if(!attacker || !attacker.BlockDistantAttackTarget)
			return;
		IsBlockedByDistantAttack = true;
		DistantAttackBlockTimer = CYEMainConfig.Get().CombatSettings.CombatTickInterval * attacker.PeopleKillIntervalMult * 2;
	}

	/// <summary>
	/// Sends the standing people to their places: in battle the side's half of the tile facing
	/// the enemy, else around the squad's centre.
	/// </summary>
	public void ReorganizeSquadDuringBattle()
	{
		float minX = 0, maxX = 0;
		if(Player == CYE_PLAYER.PLAYER1)
		{
			minX = -GetTailPosForBattle();
			maxX = -GetFrontPosForBattle();
		}
		else if(Player == CYE_PLAYER.PLAYER2)
		{
			minX = GetFrontPosForBattle();
			maxX = GetTailPosForBattle();
		}

		foreach(CYESquadPersonController person in People)
			if(person && !person.IsDuringMove)
				person.BeginMoveWithoutActivationChange(CalculateNewPositionForPerson(person, minX, maxX, !DuringCombat), 0, MyTile.MovementSpeedMultiplier, MyTile.MovementSpeedMultiplier, !DuringCombat, true);
	}

	/// <summary>
	/// How far from the tile's centre the front of the squad stands in battle (0 out of it).
	/// </summary>
	public float GetFrontPosForBattle()
	{
		return DuringCombat ? 0.05f : 0;
	}

	/// <summary>
	/// How far from the tile's centre the tail of the squad stands in battle (0 out of it).
	/// </summary>
	public float GetTailPosForBattle()
	{
		return DuringCombat ? 0.45f : 0;
	}

	/// <summary>
	/// The person's place: the squad's centre plus its move offset (a new one picked when it has
	/// none), its x kept between minX and maxX when they give a range.
	/// </summary>
	public Vector3 CalculateNewPositionForPerson(CYESquadPersonController person, float minX, float maxX, bool easyCalculation)
	{
		if(person.MoveOffset == Vector3.zero && !person.IsOffsetFromManualSpacing)
			person.ResetOffset(transform.position, 0, 0, 0, 0);

		Vector3 offset = person.MoveOffset;
		if(!easyCalculation && maxX > minX)
			offset.x = Mathf.Lerp(minX, maxX, Mathf.InverseLerp(-0.5f, 0.5f, offset.x));

		Vector3 position = transform.position + offset;
		position.z = person.transform.position.z;
		return position;
	}

	/// <summary>
	/// A squad standing still on its own tile with a resource works it; the resource gives the
	/// side its quantity over time.
	/// </summary>
	public void CheckShouldExtractResources()
	{
		CYEResourceController resource = MyTile ? MyTile.ResourceOnTile : null;
		ShouldExtractResources = resource && MyTile.Player == Player && !DuringCombat && Path.Count <= 0 && (Player == CYE_PLAYER.PLAYER1 || Player == CYE_PLAYER.PLAYER2);
		IsResourcesExtracting = ShouldExtractResources && People.Count > 0;
		if(IsResourcesExtracting && Time.deltaTime > 0 && !IsRemoteSquad())
			resource.Extract(this, Time.deltaTime);
	}

	// People standing on their side's unfinished building are used up on it, one each
	// BuildingSinglePersonCostTimeInterval, until it is finished.
	private void UpdateBuilding()
	{
		CYEBuildingController building = MyTile.BuildingOnTile;
		bool building_now = building && building.Incomplete && building.OwnerPlayer == Player && !DuringCombat && Path.Count <= 0 && People.Count > 0;
		if(building_now != IsDuringBuilding && CYENetArmyController.Get() && !IsRemoteSquad())
		{
			if(building_now)
				CYENetArmyController.Get().StartBuilding(this);
			else
				CYENetArmyController.Get().StopBuilding(this);
		}
		IsDuringBuilding = building_now;
		if(!IsDuringBuilding || IsRemoteSquad())
			return;

		BuildingTimer += Time.deltaTime;
		float interval = CYEMainConfig.Get().GameplaySettings.BuildingSinglePersonCostTimeInterval;
		while(BuildingTimer >= interval && building.Incomplete && People.Count > 0)
		{
			BuildingTimer -= interval;
			KillPeople(Mathf.Min(1, PeopleHPSum), 0, false);
			if(building.AddBuildWork(1))
			{
				if(CYENetArmyController.Get())
					CYENetArmyController.Get().FinishBuilding(building, this);
				building.FinishBuilding(this);
			}
		}
	}

	/// <summary>
	/// A new person of the squad's type (from PersonPrefab, else a copy of one of its people),
	/// walking nowhere, in no squad yet.
	/// </summary>
	public GameObject InstantiateNewPerson(Vector3 position, Quaternion rotation, Transform parent = null)
	{
		GameObject prefab = PersonPrefab;
		if(!prefab)
			foreach(CYESquadPersonController person in GetComponentsInChildren<CYESquadPersonController>(true))
				if(person && !person.IsDie)
				{
					prefab = person.gameObject;
					break;
				}
		if(!prefab)
			foreach(CYESquadPersonController person in CYEWorldController.Get().AllPersons)
				if(person && !person.IsDie && person.MySquad && person.MySquad.SquadType == SquadType)
				{
					prefab = person.gameObject;
					break;
				}

		GameObject g = Instantiate(prefab, position, rotation);
		g.name = prefab.name;
		g.transform.parent = parent ? parent : transform;
		CYESquadPersonController newPerson = g.GetComponent<CYESquadPersonController>();
		newPerson.MySquad = null;
		newPerson.IsDie = false;
		newPerson.IsActive = false;
		newPerson.IsDuringMove = false;
		newPerson.HPFracture = CYEMainConfig.Get().GameplaySettings.DefaultHPFracture;
		newPerson.MoveOffset = Vector3.zero;
		newPerson.IsOffsetFromManualSpacing = false;
		newPerson.SetPlayer(Player);
		return g;
	}

	/// <summary>
	/// A new whole person of the squad's type stands in it at once; it goes in front, since only
	/// the last person may hold a partial fracture.
	/// </summary>
	public void AddNewStandingPerson(Vector3 position)
	{
		CYESquadPersonController person = InstantiateNewPerson(position, Quaternion.identity, transform).GetComponent<CYESquadPersonController>();
		person.IsActive = true;
		person.IsNewPerson = true;
		person.MySquad = this;
		People.AddFirst(person.LLNode);
		UpdateHPSum();
	}

	public void SpawnMorphEffect(Color color)
	{
		if(!MorphEffectPrefab)
			return;
		GameObject effect = Instantiate(MorphEffectPrefab, transform.position, Quaternion.identity);
		effect.transform.parent = transform;
		foreach(SpriteRenderer sprite in effect.GetComponentsInChildren<SpriteRenderer>())
			sprite.color = color;
	}

	// The voice of an order or a take-over is heard for the human sides only.
	private void PlayVoice(AudioClip[] clips)
	{
		if(CurrentVoiceSet == null || clips == null || clips.Length <= 0 || !CYEWorldController.Get().IsHumanPlayer(Player))
			return;
		SpawnVoice(clips, transform.position);
	}

	public void PlayUnitTakeOverVO()
	{
		PlayVoice(CurrentVoiceSet != null ? CurrentVoiceSet.UnitTakeOver : null);
	}

	public void PlayMoveOrderSound()
	{
		PlayVoice(CurrentVoiceSet != null ? CurrentVoiceSet.MoveOrder : null);
	}

	public void PlayAttackOrderSound()
	{
		PlayVoice(CurrentVoiceSet != null ? CurrentVoiceSet.AttackOrder : null);
	}

	/// <summary>
	/// The flag over the squad: made from the config's prefab when missing, kept over the
	/// people, showing the side and the squad's symbol; it fades in over its first second.
	/// </summary>
	public void UpdateFlagGraphics()
	{
		if(!SquadFlag)
		{
			GameObject prefab = CYEMainConfig.Get().GameplaySettings.SquadFlagPrefab;
			if(!prefab)
				return;
			SquadFlag = Instantiate(prefab);
			SquadFlag.name = prefab.name;
			SquadFlag.transform.parent = transform;
			SquadFlag.BroadcastMessage("SetPlayer", Player, SendMessageOptions.DontRequireReceiver);
			FlagLifeTime = 0;

			Transform symbol = FindChildRecursive(SquadFlag.transform, "Symbol");
			if(symbol && symbol.GetComponent<SpriteRenderer>())
				symbol.GetComponent<SpriteRenderer>().sprite = SquadSymbol;
		}

		Vector3 position = (People.Count + InactivePeople.Count > 0 ? AvargePeoplePosition : transform.position);
		position.z = SquadFlag.transform.position.z;
		SquadFlag.transform.position = position;

		CYEFlagController flag = SquadFlag.GetComponent<CYEFlagController>();
		if(flag)
		{
			flag.TileUnder = MyTile;
			flag.SetOpacity(Mathf.Clamp01(FlagLifeTime), false);
		}
	}

	static Transform FindChildRecursive(Transform parent, string name)
	{
		foreach(Transform child in parent)
		{
			if(child.name == name)
				return child;
			Transform found = FindChildRecursive(child, name);
			if(found)
				return found;
		}
		return null;
	}

	/// <summary>
	/// The counts on the flags: the people of the squad on its own flag, the people sent on the
	/// order flag. Rewritten only when they change, or always with force.
	/// </summary>
	public void UpdateFlagText(bool force)
	{
		string count = Mathf.CeilToInt(PeopleHPSum + InactivePeopleHPSum).ToString();
		if(SquadFlag)
			foreach(TextMesh text in SquadFlag.GetComponentsInChildren<TextMesh>())
				if(force || text.text != count)
					text.text = count;

		if(!MovementTargetSquadFlag)
			return;
		if(TargetFlagTextElements == null)
			TargetFlagTextElements = MovementTargetSquadFlag.GetComponentsInChildren<UnityEngine.UI.Text>();
		string sent = Mathf.CeilToInt(PeopleToSend).ToString();
		foreach(UnityEngine.UI.Text text in TargetFlagTextElements)
			if(text && (force || text.text != sent))
				text.text = sent;
	}
}
