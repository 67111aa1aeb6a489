using UnityEngine;
using UnityEngine.UI;

//////////////////////////////////////////////
//
// CYEAlmanachUI
//
// The almanach panel: the hints (CYEAlmanachHint) in its scroll view, discovered ones shown.
// Closing it marks the discovered hints as seen.
//
//////////////////////////////////////////////
public class CYEAlmanachUI : MonoBehaviour
{
	public static bool CanFindInstance = true;
	private static CYEAlmanachUI m_Instance = null;

	public static CYEAlmanachUI Get()
	{
		if (CanFindInstance && m_Instance == null)
		{
			m_Instance = (CYEAlmanachUI)FindObjectOfType(typeof(CYEAlmanachUI));
			if (!m_Instance)
			{
				CanFindInstance = false;
			}
		}
		return m_Instance;
	}

	public GameObject AlmanachPanel;
	public ScrollRect ContentScrollView;

	void Awake()
	{
		m_Instance = this;
		CanFindInstance = true;
	}

	void OnDestroy()
	{
		CanFindInstance = true;
	}

	public bool IsAlmanachPanelActive()
	{
		return CYEActivationAnimation.IsObjectActive(AlmanachPanel);
	}

	/// <summary>
	/// Opens the almanach with its hints brought up to date. A named hint counts as seen at once
	/// (empty: none).
	/// </summary>
	public void ShowAlmanach(string hintNameID)
	{
		CYEAlmanachHintState state = CYEMainAlmanachController.Get().GetHintState(hintNameID);
		if (state != null)
		{
			state.IsFresh = false;
		}

		CYEActivationAnimation.SetObjectActive(AlmanachPanel, true);
		foreach (CYEAlmanachHint hint in AlmanachPanel.GetComponentsInChildren<CYEAlmanachHint>(true))
		{
			hint.UpdateState();
		}
	}

	public void OnCloseClick()
	{
		CYEActivationAnimation.SetObjectActive(AlmanachPanel, false);

		foreach (CYEAlmanachHintState hint in CYEGameStateController.Get().GameState.AlmanachState.DiscoveredHints)
		{
			hint.IsFresh = false;
		}
		CYEGameStateController.Get().NotifySaveState(1f);
	}
}
