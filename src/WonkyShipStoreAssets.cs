/*
 * Defines the Soomla store catalog: an ad-removal item and six ship items. Each is a lifetime good
 * bought once through the platform market at a fixed price. All seven are listed in one category,
 * and no currencies or currency packs are provided. The category's item id list must match the ids
 * given to the goods.
 */
using UnityEngine;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;

public class WonkyShipStoreAssets : IStoreAssets
{
    /**
	 *  Virtual Goods
     *  Information about the different goods in the game.
	 */
    public static LifetimeVG DISABLE_ADS = new LifetimeVG(
        Localization.REMOVE_ADS, 
        Localization.REMOVE_ADS, 
        "com.torlanex.wonkyship.disableads",
        new PurchaseWithMarket("com.torlanex.wonkyship.disableads", 0.99));

    public static LifetimeVG SHIP01 = new LifetimeVG(
        Localization.SHIP01_NAME, 
        Localization.SHIP01_NAME, 
        "com.torlanex.wonkyship.ship01",
        new PurchaseWithMarket("com.torlanex.wonkyship.ship01", 0.99));

    public static LifetimeVG SHIP02 = new LifetimeVG(
        Localization.SHIP02_NAME, 
        Localization.SHIP02_NAME, 
        "com.torlanex.wonkyship.ship02",
        new PurchaseWithMarket("com.torlanex.wonkyship.ship02", 1.99));

    public static LifetimeVG SHIP03 = new LifetimeVG(
        Localization.SHIP03_NAME, 
        Localization.SHIP03_NAME, 
        "com.torlanex.wonkyship.ship03",
        new PurchaseWithMarket("com.torlanex.wonkyship.ship03", 2.99));

    public static LifetimeVG SHIP04 = new LifetimeVG(
        Localization.SHIP04_NAME, 
        Localization.SHIP04_NAME, 
        "com.torlanex.wonkyship.ship04",
        new PurchaseWithMarket("com.torlanex.wonkyship.ship04", 3.99));

    public static LifetimeVG SHIP05 = new LifetimeVG(
        Localization.SHIP05_NAME, 
        Localization.SHIP05_NAME, 
        "com.torlanex.wonkyship.ship05",
        new PurchaseWithMarket("com.torlanex.wonkyship.ship05", 4.99));

    public static LifetimeVG SHIP06 = new LifetimeVG(
        Localization.SHIP06_NAME, 
        Localization.SHIP06_NAME, 
        "com.torlanex.wonkyship.ship06",
        new PurchaseWithMarket("com.torlanex.wonkyship.ship06", 5.99));
    
    /** Virtual Categories  **/
    public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
            "General", new List<string>(new string[]{
                "com.torlanex.wonkyship.disableads",
                "com.torlanex.wonkyship.ship01",
                "com.torlanex.wonkyship.ship02",
                "com.torlanex.wonkyship.ship03",
                "com.torlanex.wonkyship.ship04",
                "com.torlanex.wonkyship.ship05",
                "com.torlanex.wonkyship.ship06"
            })
    );

    #region IStoreAssets

    /** The version of the StoreAssets schema defined in this class.**/
    public int GetVersion()
    {
        // Removes every dot from the version string and parses the rest, so "1.2.3" becomes 123.
        // int.Parse throws if anything other than digits remains.
        return int.Parse(Game.Instance.versionNumber.Replace(".", string.Empty));
    }

    /** The currencies that will be added to the game **/
    public VirtualCurrency[] GetCurrencies()
    {
        // An empty array rather than null, so the store receives a valid list with no currencies.
        return new VirtualCurrency[]{};
    }

    // The virtual goods that'll be added to the game
    public VirtualGood[] GetGoods()
    {
        // The order here is the order the goods are handed to the store; every entry is a static
        // instance created once per app domain.
        return new VirtualGood[] {
            DISABLE_ADS,
            SHIP01,
            SHIP02,
            SHIP03,
            SHIP04,
            SHIP05,
            SHIP06
        };
    }

    // The currency packs (if any) that'll be added to the game
    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        return new VirtualCurrencyPack[]{};
    }

    // The categories (if any) that'll be added to the game
    public VirtualCategory[] GetCategories()
    {
        // The only category, grouping all seven goods by their item ids.
        return new VirtualCategory[] { GENERAL_CATEGORY };
    }

    #endregion
}
