using UnityEngine;

//////////////////////////////////////////////
//
// CYEMainAlmanachController
//
// Keeps the almanach's discovered hints in the saved game state (CYEAlmanachState). A newly
// discovered hint is fresh until seen in the almanach.
//
//////////////////////////////////////////////
public class CYEMainAlmanachController : MonoBehaviour
{
	public static bool CanFindInstance = true;
	private static CYEMainAlmanachController m_Instance = null;

	public static CYEMainAlmanachController Get()
	{
		if (CanFindInstance && m_Instance == null)
		{
			m_Instance = (CYEMainAlmanachController)FindObjectOfType(typeof(CYEMainAlmanachController));
			if (!m_Instance)
			{
				CanFindInstance = false;
			}
		}
		return m_Instance;
	}

	void Awake()
	{
		m_Instance = this;
		CanFindInstance = true;
	}

	void OnDestroy()
	{
		CanFindInstance = true;
	}

	/// <summary>
	/// The saved state of a discovered hint, null when not discovered.
	/// </summary>
	public CYEAlmanachHintState GetHintState(string nameID)
	{
		foreach (CYEAlmanachHintState hint in CYEGameStateController.Get().GameState.AlmanachState.DiscoveredHints)
		{
			if (hint.NameID == nameID)
			{
				return hint;
			}
		}
		return null;
	}

	/// <summary>
	/// Adds the hint to the discovered ones, fresh; a hint known already is left as it is.
	/// </summary>
	public void AddNewHintToAlmanach(string nameID)
	{
		if (string.IsNullOrEmpty(nameID) || GetHintState(nameID) != null)
		{
			return;
		}
		CYEAlmanachHintState hint = new CYEAlmanachHintState();
		hint.NameID = nameID;
		hint.IsFresh = true;
		CYEGameStateController.Get().GameState.AlmanachState.DiscoveredHints.Add(hint);
	}
}
