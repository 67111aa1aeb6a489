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
		throw new System.NotImplementedException();
	}
}
