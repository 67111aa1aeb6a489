using UnityEngine;

//////////////////////////////////////////////
//
// CYETileSubsidenceController
//
// Holds how tiles are darkened; the path input darkens a tile that cannot be reached by
// UnachievableTileDarkening.
//
//////////////////////////////////////////////
public class CYETileSubsidenceController : MonoBehaviour
{
	private static CYETileSubsidenceController m_Instance = null;

	public static CYETileSubsidenceController Get()
	{
		if(m_Instance == null)
			m_Instance = (CYETileSubsidenceController)FindObjectOfType(typeof(CYETileSubsidenceController));

		return m_Instance;
	}

	public float UnachievableTileDarkening = 0.5f;

	void Awake()
	{
		m_Instance = this;
	}

	void OnDestroy()
	{
		if(m_Instance == this)
			m_Instance = null;
	}
}
