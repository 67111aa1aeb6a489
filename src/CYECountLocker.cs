using UnityEngine;

//////////////////////////////////////////////
//
// CYECountLocker
//
// Locks the count a squad count controller may send; every count controller update asks
// each locker to update its lock.
//
//////////////////////////////////////////////
public class CYECountLocker : MonoBehaviour
{
	void Awake()
	{
		if(CYEWorldController.Get() && !CYEWorldController.Get().AllCountLockers.Contains(this))
			CYEWorldController.Get().AllCountLockers.Add(this);
	}

	void OnDestroy()
	{
		if(CYEWorldController.Get())
			CYEWorldController.Get().AllCountLockers.Remove(this);
	}

	public void UpdateLock()
	{
		throw new System.NotImplementedException();
	}
}
