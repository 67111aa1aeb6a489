using Soomla.Store;

/// <summary>
/// What the game's store sells: the premium account.
/// </summary>
public class CYESoomlaStoreAssets : IStoreAssets
{
	public VirtualGood[] GetGoods()
	{
		return new VirtualGood[] { new VirtualGood("Premium", "Premium account", CYEStore.PREMIUM_ITEM_ID) };
	}
}
