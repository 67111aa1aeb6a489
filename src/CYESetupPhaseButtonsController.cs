using UnityEngine;

/// <summary>
/// Sits beside an inventory slot and turns its clicks into setup phase choices; the slot enables it
/// only while the setup panel is shown.
/// </summary>
public class CYESetupPhaseButtonsController : MonoBehaviour
{
	public void OnUISlotClick()
	{
		if (CYEMainSetupPhaseController.Get())
		{
			CYEMainSetupPhaseController.Get().OnUISlotClick(this);
		}
	}
}
