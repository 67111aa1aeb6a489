using UnityEngine;
using UnityEngine.UI;

//////////////////////////////////////////////
//
// CYEShopUI
//
// The shop panel of the campaign map: an item button calls OnItemClick with the item's NameID,
// which opens the buying panel; its buy button (OnBuyButtonClick) is usable only while the
// item can be bought.
//
//////////////////////////////////////////////
public class CYEShopUI : MonoBehaviour
{
	public static bool CanFindInstance = true;
	private static CYEShopUI m_Instance = null;

	public static CYEShopUI Get()
	{
		if (CanFindInstance && m_Instance == null)
		{
			m_Instance = (CYEShopUI)FindObjectOfType(typeof(CYEShopUI));
			if (!m_Instance)
			{
				CanFindInstance = false;
			}
		}
		return m_Instance;
	}

	public GameObject BuyingPanel;
	public Button BuyingPanelBuyButton;
	public Text BuyingPanelPriceText;

	[HideInInspector]
	public string SelectedItemNameID = string.Empty;

	void Awake()
	{
		m_Instance = this;
		CanFindInstance = true;
	}

	void OnDestroy()
	{
		CanFindInstance = true;
	}

	public void OnItemClick(string nameID)
	{
		SelectedItemNameID = nameID;
		BuyingPanel.SetActive(true);
		Refresh();
	}

	public void OnBuyButtonClick()
	{
		if (CYEShopController.Get().Buy(SelectedItemNameID) && CYEStoryMapUI.Get())
		{
			CYEStoryMapUI.Get().UpdateStatisticsPanel();
		}
		Refresh();
	}

	/// <summary>
	/// Shows the selected item's price and whether it can be bought.
	/// </summary>
	public void Refresh()
	{
		CYEShopController shop = CYEShopController.Get();
		CYEShopController.ShopItem item = shop ? shop.GetItem(SelectedItemNameID) : null;
		if (BuyingPanelPriceText)
		{
			BuyingPanelPriceText.text = item != null ? item.Price.ToString() : string.Empty;
		}
		if (BuyingPanelBuyButton)
		{
			BuyingPanelBuyButton.interactable = item != null && shop.CanBuy(SelectedItemNameID);
		}
	}
}
