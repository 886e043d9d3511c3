// Stand-in for the Soomla store that the older menu used. Unpaid: market purchases never go
// through (the store answers with an error); free gifts (GiveItem) do change the balances.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store
{
	public class MarketItem
	{
		public string ProductId, MarketDescription = "", MarketPriceAndCurrency = "";
	}

	public abstract class PurchaseType { }
	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;
		public PurchaseWithMarket(string productId, double price) { MarketItem = new MarketItem { ProductId = productId }; }
	}

	public abstract class VirtualItem
	{
		public string Name, Description, ItemId;
		protected VirtualItem(string name, string description, string itemId) { Name = name; Description = description; ItemId = itemId; }
	}
	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
	}
	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;
		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId) { PurchaseType = purchaseType; }
	}
	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;
		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType) { CurrencyAmount = currencyAmount; CurrencyItemId = currencyItemId; }
	}
	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}
	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}
	public class VirtualCategory { }

	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public static class StoreEvents
	{
		public static Action<List<MarketItem>> OnMarketItemsRefreshFinished = delegate { };
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
		public static Action<PurchasableVirtualItem> OnMarketPurchaseStarted = delegate { };
		public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged = delegate { };
		public static Action<string> OnUnexpectedErrorInStore = delegate { };
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
		public static Action<VirtualGood, int, int> OnGoodBalanceChanged = delegate { };
	}

	public static class StoreInfo
	{
		internal static IStoreAssets assets;
		internal static IEnumerable<PurchasableVirtualItem> Items()
		{
			if (assets == null) throw new InvalidOperationException("Soomla store not initialised");
			return assets.GetCurrencyPacks().Cast<PurchasableVirtualItem>().Concat(assets.GetGoods());
		}
		public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
		{
			return Items().First(i => i.PurchaseType is PurchaseWithMarket m && m.MarketItem.ProductId == productId);
		}
	}

	public static class SoomlaStore
	{
		public static void Initialize(IStoreAssets assets) { StoreInfo.assets = assets; }
		public static void RefreshInventory() { StoreInfo.Items(); }
		/// <summary>
		/// Empty in this stub, unlike Soomla, where these start and stop the billing service.
		/// </summary>
		public static void StartIabServiceInBg() { }
		public static void StopIabServiceInBg() { }
	}

	public static class StoreInventory
	{
		/// <summary>
		/// Balances are held only in memory for the process, while Soomla keeps them in the
		/// device's storage across launches.
		/// </summary>
		static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

		public static int GetItemBalance(string itemId) { return balances.TryGetValue(itemId, out int b) ? b : 0; }

		public static void GiveItem(string itemId, int amount)
		{
			// An unknown id throws the InvalidOperationException of First here, not Soomla's
			// VirtualItemNotFoundException.
			PurchasableVirtualItem item = StoreInfo.Items().First(i => i.ItemId == itemId);
			if (item is VirtualCurrencyPack pack)
			{
				VirtualCurrency currency = StoreInfo.assets.GetCurrencies().First(c => c.ItemId == pack.CurrencyItemId);
				int added = pack.CurrencyAmount * amount;
				balances[currency.ItemId] = GetItemBalance(currency.ItemId) + added;
				StoreEvents.OnCurrencyBalanceChanged(currency, balances[currency.ItemId], added);
			}
			else
			{
				balances[itemId] = GetItemBalance(itemId) + amount;
				StoreEvents.OnGoodBalanceChanged((VirtualGood)item, balances[itemId], amount);
			}
		}

		// The market can't be reached: the purchase starts and ends in an error.
		public static void BuyItem(string itemId)
		{
			PurchasableVirtualItem item = StoreInfo.Items().First(i => i.ItemId == itemId);
			StoreEvents.OnMarketPurchaseStarted(item);
			StoreEvents.OnUnexpectedErrorInStore("market unavailable");
		}
	}
}
