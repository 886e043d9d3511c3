/*
 * Declares the in-game store catalogue for the Soomla store library by implementing IStoreAssets:
 * one virtual currency, four market-bought packs of that currency and one lifetime good that
 * removes ads. The item objects are static fields built once, and each getter wraps them in a new
 * array, so the store reads the same instances every time. The currency id constant links the
 * packs to the currency, while the product id constants are the ids sent to the platform market.
 */
using Soomla.Store;

/// <summary>
/// Every asset is a static field, so the catalogue exists before any instance is created, and the
/// getters below only group these objects for the store.
/// </summary>
public class Soomla_InGameProducts : IStoreAssets {
	/// <summary>
	/// Shared by the currency and all four packs, so changing it in one place re-links the packs to
	/// the renamed currency.
	/// </summary>
	public const string CREDITS_CURRENCY_ITEM_ID        = "credits";
	public const string NO_ADS_LIFETIME_PRODUCT_ID = "no_ads";
	/// <summary>
	/// The pack product ids are the ones passed to PurchaseWithMarket, and they differ from the
	/// pack item ids such as "CREDITS_PACK_1", so the market id and the store's own item id are
	/// kept apart.
	/// </summary>
	public const string CREDITS_PACK_1_PRODUCT_ID = "credits_pack_1_t";
	public const string CREDITS_PACK_2_PRODUCT_ID = "credits_pack_2_t";
	public const string CREDITS_PACK_3_PRODUCT_ID = "credits_pack_3_t";
	public const string CREDITS_PACK_4_PRODUCT_ID = "credits_pack_4_t";
	
	/** Virtual Currencies **/
	public static VirtualCurrency CREDITS_CURRENCY = new VirtualCurrency(
		                                                 "Credits",                                                               // name
		                                                 "Ingame cuurency",                                                              // description
		                                                 CREDITS_CURRENCY_ITEM_ID                                                            // item id
	                                                 );
	
	/** Virtual Currency Packs **/
	
	public static VirtualCurrencyPack CREDITS_PACK_1 = new VirtualCurrencyPack(
		                                                   "Credits pack #1",                                              // name
		                                                   string.Empty,                                                              // description
		                                                   "CREDITS_PACK_1",                                                              // item id
		                                                   5000,                                                                       // number of currencies in the pack
		                                                   CREDITS_CURRENCY_ITEM_ID,                                                    // the currency associated with this pack
		                                                   new PurchaseWithMarket(CREDITS_PACK_1_PRODUCT_ID, 1.0)
	                                                   );

	/// <summary>
	/// Every pack keeps the same rate of 5000 credits per 1.0 of market price: 10000 for 2.0 here,
	/// 15000 for 3.0 and 20000 for 4.0.
	/// </summary>
	public static VirtualCurrencyPack CREDITS_PACK_2 = new VirtualCurrencyPack(
		                                                   "Credits pack #2",                                              // name
		                                                   string.Empty,                                                              // description
		                                                   "CREDITS_PACK_2",                                                              // item id
		                                                   10000,                                                                       // number of currencies in the pack
		                                                   CREDITS_CURRENCY_ITEM_ID,                                                    // the currency associated with this pack
		                                                   new PurchaseWithMarket(CREDITS_PACK_2_PRODUCT_ID, 2.0)
	                                                   );
	/// <summary>
	/// Third step of the same ladder, 15000 credits for a market price of 3.0.
	/// </summary>
	public static VirtualCurrencyPack CREDITS_PACK_3 = new VirtualCurrencyPack(
		                                                   "Credits pack #3",                                              // name
		                                                   string.Empty,                                                              // description
		                                                   "CREDITS_PACK_3",                                                              // item id
		                                                   15000,                                                                       // number of currencies in the pack
		                                                   CREDITS_CURRENCY_ITEM_ID,                                                    // the currency associated with this pack
		                                                   new PurchaseWithMarket(CREDITS_PACK_3_PRODUCT_ID, 3.0)
	                                                   );
	
	
	/// <summary>
	/// Largest pack, 20000 credits for 4.0, still at 5000 per unit of price with no bulk bonus.
	/// </summary>
	public static VirtualCurrencyPack CREDITS_PACK_4 = new VirtualCurrencyPack(
		                                                   "Credits pack #4",                                              // name
		                                                   string.Empty,                                                              // description
		                                                   "CREDITS_PACK_4",                                                              // item id
		                                                   20000,                                                                       // number of currencies in the pack
		                                                   CREDITS_CURRENCY_ITEM_ID,                                                    // the currency associated with this pack
		                                                   new PurchaseWithMarket(CREDITS_PACK_4_PRODUCT_ID, 4.0)
	                                                   );
	
	
	/** Virtual Goods **/
	
	public static VirtualGood NO_ADS_LTVG = new LifetimeVG(
		                                         "No Ads",                                                      // name
		                                         "No More Ads!",                                       // description
		                                         NO_ADS_LIFETIME_PRODUCT_ID,                                 // item id
		                                         new PurchaseWithMarket(NO_ADS_LIFETIME_PRODUCT_ID, 0.99)
	                                         );
	
	/** LIST OF ASSETS **/
	
	public int GetVersion()
	{
		// Fixed version number for this asset set, returned unchanged on every call.
		return 1;
	}
	
	/// <summary>
	/// Only the credits currency is listed, matching the single currency id that every pack points
	/// to.
	/// </summary>
	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[] {CREDITS_CURRENCY};
	}
	
	/// <summary>
	/// The no-ads good is a LifetimeVG, and its store item id is the same string as its market
	/// product id.
	/// </summary>
	public VirtualGood[] GetGoods() {
		return new VirtualGood[] {NO_ADS_LTVG};
	}
	
	/// <summary>
	/// The packs are listed in ascending size, from 5000 to 20000 credits.
	/// </summary>
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[] {CREDITS_PACK_1, CREDITS_PACK_2, CREDITS_PACK_3, CREDITS_PACK_4};
	}
	
	/// <summary>
	/// Returns an empty array rather than null, so callers can iterate it without a null check.
	/// </summary>
	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[]{};
	}
}
