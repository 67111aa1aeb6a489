using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYEInterruptActionConditionSet
//
// A set of conditions that cancels sending a squad along a path (the input asks every
// active set before a send).
//
//////////////////////////////////////////////
public class CYEInterruptActionConditionSet : MonoBehaviour
{
	void Awake()
	{
		if(CYEWorldController.Get() && !CYEWorldController.Get().AllInterruptActionConditions.Contains(this))
			CYEWorldController.Get().AllInterruptActionConditions.Add(this);
	}

	void OnDestroy()
	{
		if(CYEWorldController.Get())
			CYEWorldController.Get().AllInterruptActionConditions.Remove(this);
	}

	/// <summary>
	/// True when sending peopleToSend of the squad along path must be cancelled.
	/// </summary>
	public bool CheckConditions(CYESquadController squad, List<Vector3> path, float peopleToSend)
	{
		if(!squad || (ForPlayer != CYE_PLAYER.NONE && squad.Player != ForPlayer))
			return false;

		if(peopleToSend < MinPeopleToSend)
			return true;

		foreach(Vector3 position in path)
			if(ForbiddenTiles.Contains(CYEWorldController.Get().GetTileControllerAt(position)))
				return true;
		return false;
	}

	// Whose sends are checked (NONE: every side's).
	public CYE_PLAYER ForPlayer = CYE_PLAYER.NONE;
	// A send of fewer people, or over one of these tiles, is cancelled.
	public float MinPeopleToSend = 0;
	public List<CYETileController> ForbiddenTiles = new List<CYETileController>();
}
