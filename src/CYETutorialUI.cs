using UnityEngine;

//////////////////////////////////////////////
//
// CYETutorialUI
//
// Shows the tutorials (CYETutorialSet) handed to CYEWorldController.ShowUIStuff.
//
//////////////////////////////////////////////
public class CYETutorialUI : MonoBehaviour
{
	public static bool CanFindInstance = true;
	private static CYETutorialUI m_Instance = null;

	public static CYETutorialUI Get()
	{
		if (CanFindInstance && m_Instance == null)
		{
			m_Instance = (CYETutorialUI)FindObjectOfType(typeof(CYETutorialUI));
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
	/// Shows the named tutorial; false when it can't be shown.
	/// </summary>
	public bool ShowNewTutorial(string tutorialName)
	{
		// What a tutorial holds and how it is shown is not known yet.
		throw new System.NotImplementedException();
	}
}
