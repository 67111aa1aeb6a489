using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYEShopController
//
// The campaign's shop (instantiated from the world's ShopPrefab): items sold for the campaign's
// beer. The stock left of each item is kept in the campaign's ShopItems, what was bought in its
// MyItems.
//
//////////////////////////////////////////////
public class CYEShopController : MonoBehaviour
{
	[System.Serializable]
	public class ShopItem
	{
		// The item's NameID (as in CYEItem).
		public string NameID = string.Empty;
		public int Price = 1;
		// Stock of a campaign that has not seen the item yet.
		public int Quantity = 1;
	}

	public static bool CanFindInstance = true;
	private static CYEShopController m_Instance = null;

	public static CYEShopController Get()
	{
		if (CanFindInstance && m_Instance == null)
		{
			m_Instance = (CYEShopController)FindObjectOfType(typeof(CYEShopController));
			if (!m_Instance)
			{
				CanFindInstance = false;
			}
		}
		return m_Instance;
	}

	public List<ShopItem> Items = new List<ShopItem>();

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
	/// Gives the current campaign a stock entry for every item it does not know yet (a fresh
	/// delivery).
	/// </summary>
	public void Ini()
	{
		CYECampaignState campaign = CYEGameStateController.Get().CurrentCampaign;
		if (campaign == null)
		{
			return;
		}
		foreach (ShopItem item in Items)
		{
			if (GetItemState(item.NameID) == null)
			{
				CYEShopItemState state = new CYEShopItemState();
				state.NameID = item.NameID;
				state.AvailableQuantity = item.Quantity;
				state.IsFreshDelivery = true;
				campaign.ShopItems.Add(state);
			}
		}
	}

	public ShopItem GetItem(string nameID)
	{
		foreach (ShopItem item in Items)
		{
			if (item.NameID == nameID)
			{
				return item;
			}
		}
		return null;
	}

	public CYEShopItemState GetItemState(string nameID)
	{
		foreach (CYEShopItemState state in CYEGameStateController.Get().CurrentCampaign.ShopItems)
		{
			if (state.NameID == nameID)
			{
				return state;
			}
		}
		return null;
	}

	/// <summary>
	/// The item is in stock and the campaign has the beer for it.
	/// </summary>
	public bool CanBuy(string nameID)
	{
		ShopItem item = GetItem(nameID);
		CYEShopItemState state = GetItemState(nameID);
		return item != null && state != null && state.AvailableQuantity > 0 && CYEGameStateController.Get().CurrentCampaign.BeerCount >= item.Price;
	}

	/// <summary>
	/// Pays the item's beer, takes one from the stock and adds it to the campaign's items.
	/// Returns false (nothing changed) when it can't be bought.
	/// </summary>
	public bool Buy(string nameID)
	{
		if (!CanBuy(nameID))
		{
			return false;
		}

		CYECampaignState campaign = CYEGameStateController.Get().CurrentCampaign;
		campaign.BeerCount -= GetItem(nameID).Price;
		GetItemState(nameID).AvailableQuantity--;

		CYEMyItemState myItem = null;
		foreach (CYEMyItemState state in campaign.MyItems)
		{
			if (state.NameID == nameID)
			{
				myItem = state;
				break;
			}
		}
		if (myItem == null)
		{
			myItem = new CYEMyItemState();
			myItem.NameID = nameID;
			campaign.MyItems.Add(myItem);
		}
		myItem.Quantity++;

		CYEGameStateController.Get().SaveState();
		return true;
	}
}
