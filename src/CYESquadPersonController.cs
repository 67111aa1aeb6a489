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

	/// <summary>
	/// Starts the walk to destination after timeout, at the speeds of the tile left and the tile
	/// entered.
	/// </summary>
	public void BeginMove(Vector3 destination, float timeout, float fromTileSpeedMultiplier, float toTileSpeedMultiplier, bool easyCalculation)
	{
		throw new System.NotImplementedException();
	}

	public void BeginMoveWithoutActivationChange(Vector3 destination, float timeout, float fromTileSpeedMultiplier, float toTileSpeedMultiplier, bool easyCalculation, bool keepOffset)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Picks a new move offset around position, within the area given (all zero: no area).
	/// </summary>
	public void ResetOffset(Vector3 position, float xMin, float xMax, float yMin, float yMax)
	{
		throw new System.NotImplementedException();
	}

	public void TeleportToTile(CYETileController tile)
	{
		throw new System.NotImplementedException();
	}
}
