using UnityEngine;

/// <summary>
/// Shows its GameObject only for the account status it is meant for (free or premium).
/// </summary>
public class CYEToggleByAccountStatus : MonoBehaviour
{
	public bool ActiveOnFreeAccount = true;
	public bool ActiveOnPremiumAccount = true;

	void Start()
	{
		UpdateState();
	}

	public void UpdateState()
	{
		bool free = CYEGameStateController.Get().IsFreeAccount();
		gameObject.SetActive(free ? ActiveOnFreeAccount : ActiveOnPremiumAccount);
	}
}
