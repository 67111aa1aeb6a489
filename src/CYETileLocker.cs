using UnityEngine;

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

	public void UpdateState()
	{
		throw new System.NotImplementedException();
	}
}
