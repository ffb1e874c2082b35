// Stand-in for the Soomla store (Soomla, Soomla.Store), a billing service that is not rebuilt:
// Initialize keeps the goods and their market prices; a market purchase answers unpaid (cancelled)
// unless a test sets answerPaid; restoring transactions finishes with nothing restored.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Soomla.Store
{
    /// <summary>
    /// Goods passed to Initialize stay in a static array that BuyItem searches by item id. A
    /// purchase counts as paid only when the store is initialized, the good exists and answerPaid
    /// is set, and StoreEvents then raises the matching event. A cleared scene resets both flags.
    /// </summary>
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public abstract class PurchaseType { }

    public class MarketItem
    {
        public MarketItem(double price) { Price = price; }
        public double Price { get; private set; }
    }

    public class PurchaseWithMarket : PurchaseType
    {
        /// <summary>
        /// The product id is ignored here, unlike Soomla, whose market item keeps it.
        /// </summary>
        public PurchaseWithMarket(string productId, double price) { MarketItem = new MarketItem(price); }
        public MarketItem MarketItem { get; private set; }
    }

    public abstract class VirtualItem
    {
        /// <summary>
        /// Name and description are dropped here, while Soomla's items keep them.
        /// </summary>
        protected VirtualItem(string name, string description, string itemId) { ItemId = itemId; }

        public string ItemId { get; private set; }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }

        public PurchaseType PurchaseType { get; private set; }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCurrency { }

    public class VirtualCurrencyPack { }

    public class VirtualCategory
    {
        public VirtualCategory(string name, List<string> goodItemIds) { }
    }

    public static class StoreEvents
    {
        public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
        public static event Action<bool> OnRestoreTransactionsFinished;

        internal static void Purchased(PurchasableVirtualItem item, bool paid)
        {
            if (paid && OnMarketPurchase != null)
                OnMarketPurchase(item, string.Empty, new Dictionary<string, string>());
            else if (!paid && OnMarketPurchaseCancelled != null)
                OnMarketPurchaseCancelled(item);
        }

        internal static void Restored(bool success)
        {
            if (OnRestoreTransactionsFinished != null)
                OnRestoreTransactionsFinished(success);
        }
    }

    public class SoomlaStore
    {
        static VirtualGood[] goods = new VirtualGood[0];

        /// <summary>For the tests only: market purchases answer paid.</summary>
        public static bool answerPaid;

        static SoomlaStore()
        {
            Engine.SceneCleared += () =>
            {
                Initialized = false;
                answerPaid = false;
            };
        }

        public static bool Initialized { get; private set; }

        public static bool Initialize(IStoreAssets storeAssets)
        {
            goods = storeAssets.GetGoods();
            Initialized = true;
            return true;
        }

        public static void RestoreTransactions()
        {
            Debug.Log("Store: restoring transactions, none found");
            StoreEvents.Restored(true);
        }

        internal static VirtualGood Good(string itemId) { return goods.FirstOrDefault(g => g.ItemId == itemId); }
    }

    public static class StoreInventory
    {
        public static void BuyItem(string itemId)
        {
            VirtualGood good = SoomlaStore.Good(itemId);
            bool paid = SoomlaStore.Initialized && good != null && SoomlaStore.answerPaid;
            Debug.Log(string.Format("Store: market purchase of {0} {1}", itemId, paid ? "paid" : "not paid"));
            StoreEvents.Purchased(good, paid);
        }
    }
}
