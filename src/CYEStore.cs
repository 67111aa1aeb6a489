using UnityEngine;

namespace Soomla.Store
{
	/// <summary>
	/// The game's store: the premium item and the account check. The account is premium only while
	/// the store reports the premium item bought.
	/// </summary>
	public class CYEStore
	{
		public const string PREMIUM_ITEM_ID = "cye_premium_account";

		public static bool IsPremiumBought()
		{
			return StoreInventory.GetItemBalance(PREMIUM_ITEM_ID) > 0;
		}

		/// <summary>
		/// Listens to the store: when the premium item is bought, the objects shown by account
		/// status are updated.
		/// </summary>
		public class CYESoomlaEventHandler
		{
			public CYESoomlaEventHandler()
			{
				StoreEvents.OnItemPurchased += OnItemPurchased;
			}

			public void OnItemPurchased(VirtualGood good, string payload)
			{
				if (good.ItemId != PREMIUM_ITEM_ID || !CYEMainConfig.Get())
				{
					return;
				}
				foreach (CYEToggleByAccountStatus toggle in CYEMainConfig.Get().ToggleByAccountStatusControllers)
				{
					if (toggle)
					{
						toggle.UpdateState();
					}
				}
			}
		}
	}
}
