using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYEStoryMapUI
//
// The campaign map's UI: the game panel (statistics, shop and almanach buttons), the battle panel
// of the battle the army stands on ("Let's fight"), the pause panel, the shop panel, and the
// new campaign, epilogue and credits screens. Buttons call the On...Click methods.
//
//////////////////////////////////////////////
public class CYEStoryMapUI : MonoBehaviour
{
	public static bool CanFindInstance = true;
	private static CYEStoryMapUI m_Instance = null;

	public static CYEStoryMapUI Get()
	{
		// Like CYEWorldController.Get(): a failed lookup stops further lookups until Awake,
		// OnDestroy or ResetInstance.
		if (CanFindInstance && m_Instance == null)
		{
			m_Instance = (CYEStoryMapUI)FindObjectOfType(typeof(CYEStoryMapUI));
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

	public GameObject GamePanel;
	// Darkens the game panel while something (a hint) covers the map.
	public GameObject GamePanelDarkeningPanel;
	public GameObject PausePanel;
	public GameObject ShopPanel;
	public GameObject NewCampaignPanel;
	public GameObject EpilogueScreen;
	public GameObject CredtitsScreen;
	public GameObject PadCursor;

	public GameObject BattlePanel;
	// The part of the battle panel that takes pointer input.
	public GameObject BattlePanel_SimplePanel;
	public GameObject BP_LetsFightButton;
	public Text BP_BattleNameText;
	// Shown instead of "Let's fight" while the campaign lacks the battle's respect.
	public GameObject NotEnoughRespect;

	public Text BeerCountText;
	public Text RespectPointsText;

	/// <summary>
	/// Overlays that lock the map while one of them is active.
	/// </summary>
	public List<GameObject> UILockingObjects = new List<GameObject>();

	/// <summary>
	/// While set, pointer input over the UI still moves the army squad.
	/// </summary>
	[HideInInspector]
	public bool CanMoveSquad = false;

	/// <summary>
	/// The battle whose panel is open.
	/// </summary>
	[HideInInspector]
	public CYEStoryMapBattleController CurrentBattle;

	private int BattlePanelHideFrame = -10;

	/// <summary>
	/// True in the frame the battle panel was hidden and the next one.
	/// </summary>
	public bool IsBattlePanelJustHidded
	{
		get { return Time.frameCount - BattlePanelHideFrame <= 1; }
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

	void OnApplicationQuit()
	{
		CanFindInstance = true;
	}

	public bool IsGamePanelActive()
	{
		return CYEActivationAnimation.IsObjectActive(GamePanel);
	}

	public void SetGamePanelActive(bool value)
	{
		CYEActivationAnimation.SetObjectActive(GamePanel, value);
	}

	public bool IsPausePanelActive()
	{
		return CYEActivationAnimation.IsObjectActive(PausePanel);
	}

	/// <summary>
	/// Shows or hides the pause panel; a shown panel gets its first usable button selected, for
	/// the pad.
	/// </summary>
	public void SetPausePanelActive(bool value)
	{
		CYEActivationAnimation.SetObjectActive(PausePanel, value);

		if (value && EventSystem.current)
		{
			foreach (Button button in PausePanel.GetComponentsInChildren<Button>(true))
			{
				if (button.interactable && button.navigation.mode != Navigation.Mode.None)
				{
					EventSystem.current.SetSelectedGameObject(button.gameObject);
					break;
				}
			}
		}
	}

	public bool IsShopPanelActive()
	{
		return ShopPanel && CYEActivationAnimation.IsObjectActive(ShopPanel);
	}

	public bool IsNewCampaignPanelActive()
	{
		return NewCampaignPanel && CYEActivationAnimation.IsObjectActive(NewCampaignPanel);
	}

	public bool IsBattlePanelActive()
	{
		return CYEActivationAnimation.IsObjectActive(BattlePanel);
	}

	/// <summary>
	/// The first active map-locking overlay, null when none.
	/// </summary>
	public GameObject GetUILockingObject()
	{
		foreach (GameObject lockingObject in UILockingObjects)
		{
			if (lockingObject && lockingObject.activeInHierarchy)
			{
				return lockingObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Opens the battle panel for a battle in place of the game panel. "Let's fight" shows only
	/// when the campaign has the battle's respect.
	/// </summary>
	public void ShowBattlePanel(CYEStoryMapBattleController battle)
	{
		CurrentBattle = battle;

		if (BP_BattleNameText)
		{
			CYEBattleDescription description = battle.GetDescription();
			BP_BattleNameText.text = description ? description.GetBattleName() : battle.name;
		}

		bool enoughRespect = CYEGameStateController.Get().CurrentCampaign.RespectPoints >= battle.RespectToUnlock;
		NotEnoughRespect.SetActive(!enoughRespect);
		BP_LetsFightButton.SetActive(enoughRespect);

		SetGamePanelActive(false);
		CYEActivationAnimation.SetObjectActive(BattlePanel, true);
	}

	public void HideBattlePanel()
	{
		CYEActivationAnimation.SetObjectActive(BattlePanel, false);
		CurrentBattle = null;
		BattlePanelHideFrame = Time.frameCount;
	}

	/// <summary>
	/// Goes to the open panel's battle. A free account gets the premium message instead for a
	/// premium battle.
	/// </summary>
	public void OnLetsFightButtonClick()
	{
		if (!CurrentBattle)
		{
			return;
		}

		CYEBattleDescription description = CurrentBattle.GetDescription();
		if (description && !description.AvailableOnFreeAccountStatus && CYEGameStateController.Get().IsFreeAccount())
		{
			if (CYEPremiumSummaryMessage.Get())
			{
				CYEPremiumSummaryMessage.Get().gameObject.SetActive(true);
			}
			return;
		}

		CYECampaignState campaign = CYEGameStateController.Get().CurrentCampaign;
		campaign.CurrentBattleNameID = CurrentBattle.name;
		campaign.IsCurrentStoryBattle = true;
		CYEGameStateController.Get().SaveState();

		LoadScene(CurrentBattle.name);
	}

	/// <summary>
	/// Opening the pause menu stops the map.
	/// </summary>
	public void OnInStoryMapMenuShow()
	{
		Time.timeScale = 0;
		UpdateStatisticsPanel();
	}

	public void OnInStoryMapMenuHide()
	{
		Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;
	}

	/// <summary>
	/// A hint panel on the map was clicked or hid: the game panel's darkening goes with it, so the
	/// army squad may be dragged again.
	/// </summary>
	public void OnInStoryMapPanelClick()
	{
		if (GamePanelDarkeningPanel)
		{
			GamePanelDarkeningPanel.SetActive(false);
		}
	}

	/// <summary>
	/// Tells that the army squad can't march where it was sent (an OK message over the map, which
	/// holds the map's input while it is shown).
	/// </summary>
	public void NotifyCantMoveSquad()
	{
		CYEGenericMessageBox.Show(string.Empty, I2.Loc.ScriptLocalization.Get("GUI/storymap_cant_move", false), CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM,
			I2.Loc.ScriptLocalization.Get("GUI/ok", false), null, null, null, false, false, true);
	}

	public void OnShopButtonClick()
	{
		SetGamePanelActive(false);
		CYEActivationAnimation.SetObjectActive(ShopPanel, true);
		if (CYEShopUI.Get())
		{
			CYEShopUI.Get().Refresh();
		}
	}

	public void OnCloseShopButtonClick()
	{
		CYEActivationAnimation.SetObjectActive(ShopPanel, false);
		SetGamePanelActive(true);
		UpdateStatisticsPanel();
	}

	/// <summary>
	/// Leaves the map for the main menu; the progress is saved first.
	/// </summary>
	public void OnMainMenu()
	{
		Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;
		CYEGameStateController.Get().SaveState();
		LoadScene(CYEMainConfig.Get().MainMenuSceneName);
	}

	/// <summary>
	/// Shows the campaign's beer and respect.
	/// </summary>
	public void UpdateStatisticsPanel()
	{
		CYECampaignState campaign = CYEGameStateController.Get().CurrentCampaign;
		if (campaign == null)
		{
			return;
		}
		if (BeerCountText)
		{
			BeerCountText.text = campaign.BeerCount.ToString();
		}
		if (RespectPointsText)
		{
			RespectPointsText.text = campaign.RespectPoints.ToString();
		}
	}

	private void LoadScene(string sceneName)
	{
		if (CYELoadingScreenUI.Get())
		{
			CYELoadingScreenUI.Get().FateToScene(sceneName);
		}
		else
		{
			Application.LoadLevel(sceneName);
		}
	}
}
