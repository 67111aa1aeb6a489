using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CYEAISquadHelper;

//////////////////////////////////////////////
//
// CYESquadController (third part)
//
// The squad's data and the members the other two parts and the other classes use: its people,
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
	/// Removes the squad from the map (after its people went to another squad).
	/// </summary>
	public void DestroySquad()
	{
		RemoveTargetFlag();
		Destroy(gameObject);
	}

	public GameObject SpawnVoice(AudioClip[] sets, Vector3 position)
	{
		if(!CYEIngameUI.Get())
			return null;
		return CYEIngameUI.Get().SpawnVoice(sets, position);
	}

	/// <summary>
	/// Walks the ordered Path; returns the squad split off when only part of the people go.
	/// </summary>
	public CYESquadController MoveAlongPath(bool overrideTask = false, TASK newTask = default(TASK))
	{
		throw new System.NotImplementedException();
	}

	public void RefreshDestinationTile()
	{
		throw new System.NotImplementedException();
	}

	public bool IsUnderBlocking()
	{
		throw new System.NotImplementedException();
	}

	public bool CanStandWithOtherSquad(CYESquadController otherSquad)
	{
		throw new System.NotImplementedException();
	}

	public void KillPeople(float amount, float killForce, bool fromCombat, bool canKillDuringMove = false, float fromSideX = 0, float fromSideY = 0, bool isDistantAttack = false, bool byBossHit = false)
	{
		throw new System.NotImplementedException();
	}

	public void NotifyUnderDistantAttack(CYESquadDistantAttacks attacker)
	{
		throw new System.NotImplementedException();
	}

	public void ReorganizeSquadDuringBattle()
	{
		throw new System.NotImplementedException();
	}

	public float GetFrontPosForBattle()
	{
		throw new System.NotImplementedException();
	}

	public float GetTailPosForBattle()
	{
		throw new System.NotImplementedException();
	}

	public Vector3 CalculateNewPositionForPerson(CYESquadPersonController person, float minX, float maxX, bool easyCalculation)
	{
		throw new System.NotImplementedException();
	}

	public void CheckShouldExtractResources()
	{
		throw new System.NotImplementedException();
	}

	public GameObject InstantiateNewPerson(Vector3 position, Quaternion rotation, Transform parent = null)
	{
		throw new System.NotImplementedException();
	}

	public void SpawnMorphEffect(Color color)
	{
		throw new System.NotImplementedException();
	}

	public void PlayUnitTakeOverVO()
	{
		throw new System.NotImplementedException();
	}

	public void PlayMoveOrderSound()
	{
		throw new System.NotImplementedException();
	}

	public void PlayAttackOrderSound()
	{
		throw new System.NotImplementedException();
	}

	public void UpdateFlagGraphics()
	{
		throw new System.NotImplementedException();
	}

	public void UpdateFlagText(bool force)
	{
		throw new System.NotImplementedException();
	}
}
