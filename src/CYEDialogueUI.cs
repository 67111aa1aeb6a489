using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYEDialogueUI
//
// Shows the statements of a CYEDialogueSet one after another while the game stands still. Each
// statement is written out letter by letter; a click on the panel (OnPanelClick) first finishes
// the writing, then goes on to the next statement. Instructions (INSTR_ sides) wait for
// "I understand" instead. The skip and close buttons call CloseDialogue, the buy button
// ShowPremiumMessage.
//
//////////////////////////////////////////////
public class CYEDialogueUI : MonoBehaviour
{
	public static bool CanFindInstance = true;
	private static CYEDialogueUI m_Instance = null;

	public static CYEDialogueUI Get()
	{
		if (CanFindInstance && m_Instance == null)
		{
			m_Instance = (CYEDialogueUI)FindObjectOfType(typeof(CYEDialogueUI));
			if (!m_Instance)
			{
				CanFindInstance = false;
			}
		}
		return m_Instance;
	}

	public static void ResetInstance()
	{
		m_Instance = null;
		CanFindInstance = true;
	}

	public GameObject DialoguePanel;
	public Text StatementText;
	// Shown for the side whose actor speaks.
	public GameObject LeftActor;
	public GameObject RightActor;

	public Button CloseButton;
	public Button SkipButton;
	public Button IUnderstandButton;
	public Button BuyButton;

	/// <summary>
	/// Letters written per second (in real time: the game stands still meanwhile).
	/// </summary>
	public float WritingSpeed = 40f;

	[HideInInspector]
	public CYEDialogueSet CurrentDialogueSet;
	[HideInInspector]
	public int CurrentDialogueChunkId = 0;

	// Dialogue sets handed over to be shown, by their ID.
	private List<CYEDialogueSet> Dialogues = new List<CYEDialogueSet>();
	private float WrittenLetters = 0;

	void Awake()
	{
		m_Instance = this;
		CanFindInstance = true;
	}

	void OnDestroy()
	{
		CanFindInstance = true;
	}

	void OnApplicationQuit()
	{
		CanFindInstance = true;
	}

	public bool IsDialoguePanelActive()
	{
		return CYEActivationAnimation.IsObjectActive(DialoguePanel);
	}

	/// <summary>
	/// Keeps a dialogue set to be shown by its ID (a newer one replaces an older of the same ID).
	/// False when it has nothing to say or was shown in the current campaign already.
	/// </summary>
	public bool AddNewDialogue(CYEDialogueSet dialogueSet)
	{
		if (dialogueSet == null || dialogueSet.Content.Count <= 0 || CYEWorldController.Get().CheckWasShown(dialogueSet.DialogueSetID))
		{
			return false;
		}
		Dialogues.RemoveAll(d => d == null || d.DialogueSetID == dialogueSet.DialogueSetID);
		Dialogues.Add(dialogueSet);
		return true;
	}

	/// <summary>
	/// Opens a kept dialogue set at its first statement and stops the game; it is noted as shown
	/// in the current campaign. False when no set of that ID was handed over.
	/// </summary>
	public bool ShowNewDialogue(string dialogueSetID)
	{
		CYEDialogueSet dialogueSet = Dialogues.Find(d => d != null && d.DialogueSetID == dialogueSetID);
		if (dialogueSet == null)
		{
			return false;
		}

		CurrentDialogueSet = dialogueSet;
		CurrentDialogueChunkId = 0;

		CYECampaignState campaign = CYEGameStateController.Get().CurrentCampaign;
		if (campaign != null && !campaign.ShownStuff.Contains(dialogueSetID))
		{
			campaign.ShownStuff.Add(dialogueSetID);
		}

		Time.timeScale = 0;
		CYEActivationAnimation.SetObjectActive(DialoguePanel, true);
		ShowChunk();
		return true;
	}

	void Update()
	{
		if (!IsDialoguePanelActive() || CurrentDialogueSet == null || !IsWriting())
		{
			return;
		}
		WrittenLetters += WritingSpeed * Time.unscaledDeltaTime;
		UpdateStatement();
	}

	public bool IsWriting()
	{
		return CurrentDialogueChunkId < CurrentDialogueSet.Content.Count && WrittenLetters < GetStatement().Length;
	}

	/// <summary>
	/// Writes the whole current statement at once.
	/// </summary>
	public void FinishWriting()
	{
		if (CurrentDialogueSet == null || CurrentDialogueChunkId >= CurrentDialogueSet.Content.Count)
		{
			return;
		}
		WrittenLetters = GetStatement().Length;
		UpdateStatement();
	}

	/// <summary>
	/// Finishes the writing, or else goes on to the next statement (not past an instruction,
	/// which waits for "I understand").
	/// </summary>
	public void OnPanelClick()
	{
		if (CurrentDialogueSet == null)
		{
			return;
		}
		if (IsWriting())
		{
			FinishWriting();
		}
		else if (!IsInstruction())
		{
			NextChunk();
		}
	}

	public void OnIUnderstandClick()
	{
		if (CurrentDialogueSet != null)
		{
			NextChunk();
		}
	}

	/// <summary>
	/// Ends the dialogue; the game goes on unless it has finished.
	/// </summary>
	public void CloseDialogue()
	{
		if (CurrentDialogueSet != null)
		{
			CurrentDialogueChunkId = CurrentDialogueSet.Content.Count;
		}
		CYEActivationAnimation.SetObjectActive(DialoguePanel, false);

		if (!CYEWorldController.Get() || !CYEWorldController.Get().FinishedGame)
		{
			Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;
		}
	}

	public void ShowPremiumMessage()
	{
		if (CYEPremiumSummaryMessage.Get())
		{
			CYEPremiumSummaryMessage.Get().gameObject.SetActive(true);
		}
	}

	private void NextChunk()
	{
		CurrentDialogueChunkId++;
		if (CurrentDialogueChunkId >= CurrentDialogueSet.Content.Count)
		{
			CloseDialogue();
		}
		else
		{
			ShowChunk();
		}
	}

	private string GetStatement()
	{
		string statement = CurrentDialogueSet.Content[CurrentDialogueChunkId].Statement;
		return statement != null ? statement : string.Empty;
	}

	private bool IsInstruction()
	{
		CYEDialogueActorSet.E_SIDE side = CurrentDialogueSet.Content[CurrentDialogueChunkId].Side;
		return side == CYEDialogueActorSet.E_SIDE.INSTR_LEFT || side == CYEDialogueActorSet.E_SIDE.INSTR_RIGHT;
	}

	/// <summary>
	/// Starts writing the current statement and sets up the actors and buttons for it.
	/// </summary>
	private void ShowChunk()
	{
		WrittenLetters = 0;

		CYEDialogueActorSet.E_SIDE side = CurrentDialogueSet.Content[CurrentDialogueChunkId].Side;
		bool right = side == CYEDialogueActorSet.E_SIDE.RIGHT || side == CYEDialogueActorSet.E_SIDE.FORCE_RIGHT || side == CYEDialogueActorSet.E_SIDE.INSTR_RIGHT;
		if (LeftActor)
		{
			LeftActor.SetActive(!right);
		}
		if (RightActor)
		{
			RightActor.SetActive(right);
		}

		bool freeAccountMessage = CurrentDialogueSet.FreeAccountDialogueType;
		if (SkipButton)
		{
			SkipButton.gameObject.SetActive(CurrentDialogueSet.CanBeSkipped && !freeAccountMessage);
		}
		if (CloseButton)
		{
			CloseButton.gameObject.SetActive(freeAccountMessage);
		}
		if (BuyButton)
		{
			BuyButton.gameObject.SetActive(freeAccountMessage && CYEGameStateController.Get().IsFreeAccount());
		}

		UpdateStatement();
	}

	private void UpdateStatement()
	{
		string statement = GetStatement();
		int letters = Mathf.Min(Mathf.FloorToInt(WrittenLetters), statement.Length);
		if (StatementText)
		{
			StatementText.text = statement.Substring(0, letters);
		}
		if (IUnderstandButton)
		{
			IUnderstandButton.gameObject.SetActive(IsInstruction() && letters >= statement.Length);
		}
	}
}
