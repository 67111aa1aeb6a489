using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYETileLocker
//
// Locks tiles of the map; the world controller updates every locker once a frame.
//
//////////////////////////////////////////////
public class CYETileLocker : MonoBehaviour
{
	void Awake()
	{
		if(CYEWorldController.Get() && !CYEWorldController.Get().AllTileLockers.Contains(this))
			CYEWorldController.Get().AllTileLockers.Add(this);
	}

	void OnDestroy()
	{
		if(CYEWorldController.Get())
			CYEWorldController.Get().AllTileLockers.Remove(this);
	}

	// The tiles kept closed, until the goal (if one is given) is completed.
	public List<CYETileController> LockedTiles = new List<CYETileController>();
	public CYEMissionGoal UnlockWhenCompleted;

	public bool IsLocked
	{
		get { return isActiveAndEnabled && !(UnlockWhenCompleted && UnlockWhenCompleted.IsCompleted); }
	}

	/// <summary>
	/// Locked tiles can't be entered; once unlocked they can.
	/// </summary>
	public void UpdateState()
	{
		bool locked = IsLocked;
		foreach(CYETileController tile in LockedTiles)
			if(tile)
				tile.Enterable = !locked;
	}
}
