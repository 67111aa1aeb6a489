// Stand-in for the Soomla store library (not the library itself): billing is not there, so the store answers unpaid.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	/// <summary>
	/// The game's catalogue, handed to SoomlaStore.Initialize.
	/// </summary>
	public interface IStoreAssets
	{
		VirtualGood[] GetGoods();
	}

	public class VirtualGood
	{
		public readonly string Name;
		public readonly string Description;
		public readonly string ItemId;

		public VirtualGood(string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}
	}

	public static class SoomlaStore
	{
		private static IStoreAssets Assets;

		public static bool Initialized
		{
			get { return Assets != null; }
		}

		public static void Initialize(IStoreAssets storeAssets)
		{
			Assets = storeAssets;
		}

		/// <summary>
		/// Test hook, the only way to own anything: sets the item's balance as a completed purchase
		/// would. When the balance rises, OnItemPurchased is raised for the good of the catalogue.
		/// </summary>
		public static void TestSetBalance(string itemId, int balance)
		{
			int before = StoreInventory.GetItemBalance(itemId);
			StoreInventory.Balances[itemId] = balance;
			if (balance > before && Assets != null)
			{
				VirtualGood good = Array.Find(Assets.GetGoods(), g => g.ItemId == itemId);
				if (good != null)
				{
					StoreEvents.RaiseItemPurchased(good);
				}
			}
		}
	}

	public static class StoreInventory
	{
		internal static readonly Dictionary<string, int> Balances = new Dictionary<string, int>();

		/// <summary>
		/// Nothing was paid for: 0 unless a test set it.
		/// </summary>
		public static int GetItemBalance(string itemId)
		{
			int balance;
			return Balances.TryGetValue(itemId, out balance) ? balance : 0;
		}
	}

	public static class StoreEvents
	{
		/// <summary>
		/// A good was bought (with the purchase's payload).
		/// </summary>
		public static event Action<VirtualGood, string> OnItemPurchased;

		internal static void RaiseItemPurchased(VirtualGood good)
		{
			if (OnItemPurchased != null)
			{
				OnItemPurchased(good, string.Empty);
			}
		}
	}
}
