using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYESquadPersonController
//
// One person of a squad. HPFracture is the part of a whole person it stands for (up to the
// config's DefaultHPFracture). Active people stand in the squad; inactive ones still walk to it.
// Every person keeps itself in the world's AllPersons list.
//
//////////////////////////////////////////////
public class CYESquadPersonController : MonoBehaviour
{
	[HideInInspector]
	public CYESquadController MySquad;

	[HideInInspector]
	public float HPFracture = 0;

	// In the squad's People list (true) or in its InactivePeople list (false).
	[HideInInspector]
	public bool IsActive = false;

	[HideInInspector]
	public bool IsDie = false;

	// Made by splitting another person, so it has no place in the formation yet.
	[HideInInspector]
	public bool IsNewPerson = false;

	// The move offset was set by hand (spread over a resource area) instead of the formation.
	[HideInInspector]
	public bool IsOffsetFromManualSpacing = false;

	// The person's place relative to the squad's centre.
	[HideInInspector]
	public Vector3 MoveOffset = Vector3.zero;

	[HideInInspector]
	public CYE_PLAYER Player = CYE_PLAYER.NONE;

	[HideInInspector]
	public bool DuringCombat = false;

	// Object that shows the person (its animated sprite), when apart from this one.
	public GameObject AnimPersonObject;

	private LinkedListNode<CYESquadPersonController> m_LLNode;

	/// <summary>
	/// The node that holds this person in its squad's People or InactivePeople list. A copied
	/// person gets a node of its own.
	/// </summary>
	public LinkedListNode<CYESquadPersonController> LLNode
	{
		get
		{
			if(m_LLNode == null || m_LLNode.Value != this)
				m_LLNode = new LinkedListNode<CYESquadPersonController>(this);
			return m_LLNode;
		}
	}

	void Awake()
	{
		if(CYEWorldController.Get() && !CYEWorldController.Get().AllPersons.Contains(this))
			CYEWorldController.Get().AllPersons.Add(this);
	}

	public void SetPlayer(CYE_PLAYER player)
	{
		Player = player;
	}

	public void SetCombat(bool duringCombat)
	{
		DuringCombat = duringCombat;
	}

	/// <summary>
	/// Takes the place of another person (of another squad type): its position, health, state
	/// and place in the formation.
	/// </summary>
	public void Replace(CYESquadPersonController person)
	{
		transform.position = person.transform.position;
		transform.rotation = person.transform.rotation;
		HPFracture = person.HPFracture;
		IsActive = person.IsActive;
		IsNewPerson = person.IsNewPerson;
		IsOffsetFromManualSpacing = person.IsOffsetFromManualSpacing;
		MoveOffset = person.MoveOffset;
		SetPlayer(person.Player);
		SetCombat(person.DuringCombat);
	}

	// Walking speed in world units a second, times the tiles' speed multipliers.
	public float WalkSpeed = 1.5f;

	// Set while the person walks to Destination (after the timeout).
	[HideInInspector]
	public bool IsDuringMove = false;
	[HideInInspector]
	public Vector3 Destination;

	private float MoveTimeout = 0;
	private float FromTileSpeedMultiplier = 1;
	private float ToTileSpeedMultiplier = 1;
	private Vector3 MoveStart;
	// Whether reaching Destination makes the person one of the squad's standing people.
	private bool ActivateOnArrival = false;

	/// <summary>
	/// Starts the walk to destination after timeout, at the speeds of the tile left and the tile
	/// entered; on arrival the person stands in its squad.
	/// </summary>
	public void BeginMove(Vector3 destination, float timeout, float fromTileSpeedMultiplier, float toTileSpeedMultiplier, bool easyCalculation)
	{
		BeginMoveWithoutActivationChange(destination, timeout, fromTileSpeedMultiplier, toTileSpeedMultiplier, easyCalculation, true);
		IsActive = false;
		ActivateOnArrival = true;
	}

	/// <summary>
	/// The same walk, leaving the person's place in its squad as it is; without keepOffset the
	/// destination becomes the person's new place around the squad.
	/// </summary>
	public void BeginMoveWithoutActivationChange(Vector3 destination, float timeout, float fromTileSpeedMultiplier, float toTileSpeedMultiplier, bool easyCalculation, bool keepOffset)
	{
		destination.z = transform.position.z;
		if(!keepOffset && MySquad)
		{
			MoveOffset = destination - MySquad.transform.position;
			MoveOffset.z = 0;
		}

		Destination = destination;
		MoveStart = transform.position;
		MoveTimeout = timeout;
		FromTileSpeedMultiplier = Mathf.Max(fromTileSpeedMultiplier, 0.01f);
		ToTileSpeedMultiplier = Mathf.Max(toTileSpeedMultiplier, 0.01f);
		ActivateOnArrival = false;
		IsDuringMove = true;
	}

	/// <summary>
	/// Picks a new move offset around position, within the area given (all zero: no area).
	/// </summary>
	public void ResetOffset(Vector3 position, float xMin, float xMax, float yMin, float yMax)
	{
		if(xMin == 0 && xMax == 0 && yMin == 0 && yMax == 0)
		{
			MoveOffset = new Vector3(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f), 0);
			IsOffsetFromManualSpacing = false;
		}
		else
		{
			MoveOffset = new Vector3(Random.Range(xMin, xMax), Random.Range(yMin, yMax), 0);
			IsOffsetFromManualSpacing = true;
		}
	}

	/// <summary>
	/// Puts the person at once at its place on the tile; one still walking to its squad stands
	/// in it.
	/// </summary>
	public void TeleportToTile(CYETileController tile)
	{
		Vector3 position = tile.transform.position + MoveOffset;
		position.z = transform.position.z;
		transform.position = position;
		Destination = position;
		IsDuringMove = false;
		if(!IsActive && MySquad)
			MySquad.ActivatePerson(this);
		ActivateOnArrival = false;
	}

	void Update()
	{
		if(!IsDuringMove || IsDie)
			return;

		if(MoveTimeout > 0)
		{
			MoveTimeout -= Time.deltaTime;
			return;
		}

		// The first half of the way goes at the speed of the tile left, the rest at the speed of
		// the tile entered.
		float whole = (Destination - MoveStart).magnitude;
		float left = (Destination - transform.position).magnitude;
		float speed = WalkSpeed * (left > whole * 0.5f ? FromTileSpeedMultiplier : ToTileSpeedMultiplier);
		transform.position = Vector3.MoveTowards(transform.position, Destination, speed * Time.deltaTime);

		if((transform.position - Destination).magnitude > 0.001f)
			return;

		IsDuringMove = false;
		if(ActivateOnArrival)
		{
			ActivateOnArrival = false;
			if(MySquad && !IsActive)
				MySquad.ActivatePerson(this);
		}
	}
}
