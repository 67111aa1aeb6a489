using UnityEngine;
using UnityEngine.UI;

//////////////////////////////////////////////
//
// CYETutorialUI
//
// Shows the tutorials (CYETutorialSet) handed to CYEWorldController.ShowUIStuff. A tutorial's
// text is the localization term "Tutorials/" + its name; it stops the game until closed and is
// shown once in the whole game (kept in the game state's shown global stuff).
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

	public GameObject TutorialPanel;
	public Text TutorialText;

	void Awake()
	{
		m_Instance = this;
		CanFindInstance = true;
	}

	void OnDestroy()
	{
		CanFindInstance = true;
	}

	public bool IsTutorialPanelActive()
	{
		return CYEActivationAnimation.IsObjectActive(TutorialPanel);
	}

	/// <summary>
	/// Shows the named tutorial; false when it can't be shown: it was seen already, another
	/// tutorial or a dialogue is open, or it has no text.
	/// </summary>
	public bool ShowNewTutorial(string tutorialName)
	{
		if (IsTutorialPanelActive() || (CYEDialogueUI.Get() && CYEDialogueUI.Get().IsDialoguePanelActive()) || CYEWorldController.Get().CheckWasShown(tutorialName, true))
		{
			return false;
		}
		string text = I2.Loc.ScriptLocalization.Get("Tutorials/" + tutorialName, false);
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}

		CYEGameStateController.Get().GameState.ShownGlobalStuff.Add(tutorialName);
		CYEGameStateController.Get().NotifySaveState(1f);

		if (TutorialText)
		{
			TutorialText.text = text;
		}
		Time.timeScale = 0;
		CYEActivationAnimation.SetObjectActive(TutorialPanel, true);
		return true;
	}

	/// <summary>
	/// Closes the tutorial; the game goes on unless it has finished.
	/// </summary>
	public void OnCloseClick()
	{
		CYEActivationAnimation.SetObjectActive(TutorialPanel, false);
		if (!CYEWorldController.Get() || !CYEWorldController.Get().FinishedGame)
		{
			Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;
		}
	}
}
