using UnityEngine;

//////////////////////////////////////////////
//
// CYESquadBooster
//
// A booster squad; the world controller keeps every booster in AllBoosters.
//
//////////////////////////////////////////////
public class CYESquadBooster : MonoBehaviour
{
	void Awake()
	{
		if(CYEWorldController.Get() && !CYEWorldController.Get().AllBoosters.Contains(this))
			CYEWorldController.Get().AllBoosters.Add(this);
	}

	void OnDestroy()
	{
		if(CYEWorldController.Get())
			CYEWorldController.Get().AllBoosters.Remove(this);
	}
}
