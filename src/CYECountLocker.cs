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

	// The one count that may be sent (0: the squad's whole count).
	public float AllowedCount = 0;

	/// <summary>
	/// Only the count buttons that send the allowed count can be clicked.
	/// </summary>
	public void UpdateLock()
	{
		if(!isActiveAndEnabled)
			return;

		foreach(CYESquadCountButtonController countButton in FindObjectsOfType<CYESquadCountButtonController>())
		{
			UnityEngine.UI.Button button = countButton.GetComponent<UnityEngine.UI.Button>();
			if(!button || !countButton.AttachedSquad)
				continue;
			float allowed = AllowedCount > 0 ? AllowedCount : Mathf.Ceil(countButton.AttachedSquad.PeopleHPSumValue + countButton.AttachedSquad.InactivePeopleHPSumValue);
			button.interactable = Mathf.Approximately(countButton.SquadCountToSent, allowed);
		}
	}
}
