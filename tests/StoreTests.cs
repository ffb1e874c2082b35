/*
 * Tests the ship carousel, unlocking ships with coins or paid store purchases, ad removal,
 * restoring purchases, rewarded and interstitial ads, and the debug menu's data tools. Drag and
 * Coins drive the carousel, and SoomlaStore.answerPaid decides whether a market purchase comes
 * back paid. Results are read from Game.playerData, the current menu, button visibility and the
 * logs list.
 */
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class StoreTests : GameTest
{
    /// <summary>
    /// Splits dx into ten equal steps over ten 0.02 s frames, so -600 gives ten steps of -60, then
    /// allows 1 s for the carousel to settle.
    /// </summary>
    static void Drag(float dx)
    {
        ShipSelector carousel = Find<ShipSelector>();
        var pointer = new PointerEventData { delta = new Vector2(dx / 10, 0) };
        carousel.OnBeginDrag(pointer);
        for (int i = 0; i < 10; i++)
        {
            carousel.OnDrag(pointer);
            Run(0.02f);
        }
        carousel.OnEndDrag(pointer);
        Run(1f);
    }

    /// <summary>
    /// Writes the coins into the profile, then SetInfo refreshes the carousel's price labels.
    /// </summary>
    static void Coins(int currency)
    {
        Profile(data => data.currency = currency);
        Find<ShipSelector>().SetInfo();
    }

    [Fact]
    public void DraggingTheCarouselSelectsTheShipThatFliesNext()
    {
        ToMainMenu();
        Find<Menu_Debug>().GetAllShips();
        Drag(-600);

        // A -600 drag moves the selection two places, to ship 2. The centred ship grows to 1.25
        // while the others shrink to 0.8, and it sits at x = 0.
        Assert.Equal(2, Game.playerData.selectedShip);
        Transform carousel = Find<ShipSelector>().transform;
        Assert.Equal(1.25f, carousel.GetChild(2).localScale.x, 2);
        Assert.Equal(0.8f, carousel.GetChild(0).localScale.x, 2);
        Assert.Equal(0f, carousel.GetChild(2).position.x, 1);

        Find<Menu_Main>().OnClickSinglePlayer();
        Run(0.1f);
        Assert.Equal("Ship2(Clone)", Game.myShip.name);
        // Every carousel ship is hidden during play.
        Assert.All(carousel.Cast<Transform>(), ship => Assert.False(ship.gameObject.activeSelf));

        // Not on the HUD.
        Drag(-600);
        // The selection stays at 2.
        Assert.Equal(2, ShipSelector.selectedShip);
    }

    [Fact]
    public void ALockedShipFallsBackToTheNearestUnlockedOne()
    {
        ToMainMenu();
        Drag(-600);
        Find<Menu_Main>().OnClickSinglePlayer();
        Run(0.1f);
        // Ship 2 is still locked in this test, so the round flies Ship0.
        Assert.Equal("Ship0(Clone)", Game.myShip.name);
    }

    [Fact]
    public void LockedShipsShowTheirCostsAndNewOnesTheirTag()
    {
        ToMainMenu();
        ShipSelector selector = Find<ShipSelector>();
        Coins(1000);
        // unlockText is indexed by ship number minus one, while carousel children go by ship
        // number. With 1000 coins, ship 1's 500 is affordable and shown white, with the money
        // price grey; ship 3's 2,000 is shown grey, with the money price white.
        Assert.Equal("<color=white>500</color>\n<color=grey>$0.99</color>", selector.unlockText[0].text);
        Assert.Equal("<color=grey>2,000</color>\n<color=white>$2.99</color>", selector.unlockText[2].text);
        Assert.True(selector.lockIcons[0].enabled);
        // Locked ship meshes are drawn at alpha 0.25.
        Assert.Equal(0.25f, selector.transform.GetChild(1).GetComponentInChildren<MeshRenderer>().material.color.a);

        selector.UnlockShip(1);
        Find<Menu_NewShipMenu>().ShowNextShip();
        // After the unlock and the new-ship menu, ship 1 shows NEW!, its lock is hidden, and its
        // mesh is opaque.
        Assert.Equal("NEW!", selector.unlockText[0].text);
        Assert.False(selector.lockIcons[0].enabled);
        Assert.Equal(1f, selector.transform.GetChild(1).GetComponentInChildren<MeshRenderer>().material.color.a);
    }

    [Fact]
    public void EnoughCoinsUnlockAShipAndShowIt()
    {
        ToMainMenu();
        Coins(1000);
        Find<ShipSelector>().UnlockShip(2);

        // Ship 2 costs all 1000 coins.
        Assert.Equal(0, Game.playerData.currency);
        Assert.True(Game.HasPurchasedItem("com.torlanex.wonkyship.ship02"));
        Assert.Equal(MenuManager.Menus.NewShip, Menus.CurrentMenu);
        Assert.Equal("02", Find<Menu_NewShipMenu>().shipImage.texture.name);

        Find<Menu_NewShipMenu>().ShowNextShip();
        Assert.Equal(MenuManager.Menus.Main, Menus.CurrentMenu);

        // Each menu shown reads the profile; none saves its own additions.
        Menus.ShowMenu(MenuManager.Menus.Leaderboard);
        Run(1f);
        PressEscape(1f);
        Assert.Equal(MenuManager.Menus.Main, Menus.CurrentMenu);
        // After the leaderboard round trip, ship 2 is listed exactly once.
        Assert.Equal(new[] { 2 }, Game.playerData.unlockedShips);
    }

    [Fact]
    public void AfterAGameTheNewShipGoesBackToGameOver()
    {
        StartRound();
        Die();
        Coins(1000);
        Find<ShipSelector>().UnlockShip(2);
        Find<Menu_NewShipMenu>().ShowNextShip();
        // An unlock after a death leads back to GameOver rather than Main.
        Assert.Equal(MenuManager.Menus.GameOver, Menus.CurrentMenu);
    }

    [Fact]
    public void TooFewCoinsGoToTheStoreWhichAnswersUnpaid()
    {
        ToMainMenu();
        // 499 is one coin short of ship 1's 500, so the unlock goes to the market, which answers
        // unpaid and changes nothing.
        Coins(499);
        Find<ShipSelector>().UnlockShip(1);

        Assert.DoesNotContain(1, Game.playerData.unlockedShips);
        Assert.Equal(499, Game.playerData.currency);
        Assert.Equal(MenuManager.Menus.Main, Menus.CurrentMenu);
        Assert.Contains("Store: market purchase of com.torlanex.wonkyship.ship01 not paid", logs);
    }

    [Fact]
    public void APaidPurchaseUnlocksTheShip()
    {
        ToMainMenu();
        SoomlaStore.answerPaid = true;
        // A paid answer unlocks ship 3 without touching the empty coin balance.
        Find<ShipSelector>().UnlockShip(3);

        Assert.Contains(3, Game.playerData.unlockedShips);
        Assert.Equal(0, Game.playerData.currency);
        Assert.Equal(MenuManager.Menus.NewShip, Menus.CurrentMenu);
    }

    [Fact]
    public void RemovingAdsNeedsAPaidPurchase()
    {
        StartRound();
        Die();
        Menu_GameOver gameOver = Find<Menu_GameOver>();
        gameOver.RemoveAdsClick();
        // Unpaid, the button stays. Once paid, it hides and the rate button shows.
        Assert.True(gameOver.removeAdsButton.activeSelf);

        SoomlaStore.answerPaid = true;
        gameOver.RemoveAdsClick();
        Assert.False(gameOver.removeAdsButton.activeSelf);
        Assert.True(gameOver.rateButton.activeSelf);
        Assert.True(Game.HasPurchasedItem("com.torlanex.wonkyship.disableads"));
    }

    [Fact]
    public void RestoringPurchasesIsKeptAndSaidOnce()
    {
        ToMainMenu();
        Menu_Main main = Find<Menu_Main>();
        Assert.True(main.restorePurchaseButton.gameObject.activeSelf);
        main.OnRestorePurchasesClick();

        Assert.True(Game.HasRestoredPurchases());
        Assert.True(Menus.PopupDialog.activeSelf);
        Assert.Equal("PURCHASES RESTORED", Menus.PopupDialog.GetComponentsInChildren<Text>()[1].text);

        // The restored flag survives a reload and hides the restore button.
        Load();
        ToMainMenu();
        Assert.False(Find<Menu_Main>().restorePurchaseButton.gameObject.activeSelf);
    }

    [Fact]
    public void AWatchedAdPaysTheRoundAgain()
    {
        StartRound();
        Run(1f);
        Die();
        int coins = Game.playerData.currency;
        var states = new System.Collections.Generic.List<Game.AdState>();
        Game.Instance.OnAdStateChanged += states.Add;
        Menu_GameOver gameOver = Find<Menu_GameOver>();

        gameOver.WatchAdsClick();

        // Watching reports Showing then Finished, pays the round's score a second time, and hides
        // both buttons.
        Assert.Equal(new[] { Game.AdState.Showing, Game.AdState.Finished }, states);
        Assert.Equal(coins + Game.score, Game.playerData.currency);
        Assert.False(gameOver.watchAdButton.activeSelf);
        Assert.False(gameOver.rateButton.activeSelf);
    }

    [Fact]
    public void EveryThirdGameOverShowsAnInterstitialUnlessAdsWereBought()
    {
        for (int game = 1; game <= 3; game++)
        {
            if (game == 1)
                StartRound();
            else
            {
                // A retry waits 1.5 s and then needs a left touch to start the round.
                Find<Menu_GameOver>().Retry();
                Run(1.5f);
                Input.SetTouches(left);
                Run(0.1f);
            }
            Die();
            Assert.Equal(game == 3 ? 1 : 0, logs.Count(l => l.StartsWith("Chartboost: interstitial")));
        }

        Game.GiveItem("com.torlanex.wonkyship.disableads");
        // The next game over would be the third, but the bought ad removal keeps the interstitial
        // count at 1.
        Game.gamesSinceAd = 2;
        Find<Menu_GameOver>().Retry();
        Run(1.5f);
        Input.SetTouches(left);
        Run(0.1f);
        Die();
        Assert.Equal(1, logs.Count(l => l.StartsWith("Chartboost: interstitial")));
    }

    [Fact]
    public void AnInterstitialAskedForOutsideGameOverIsVetoed()
    {
        StartRound();
        // Asked for mid-round, the interstitial is refused. A failure is sent to analytics, and
        // gamesSinceAd is set to gamesBetweenAds.
        Game.Instance.ShowAdvertisement(1, false);

        Assert.DoesNotContain(logs, l => l.StartsWith("Chartboost: interstitial"));
        Assert.Contains(logs, l => l.StartsWith("Analytics: Monetization / Ads / Ad Failed"));
        Assert.Equal(Game.Instance.gamesBetweenAds, Game.gamesSinceAd);
    }

    [Fact]
    public void TheDebugMenuWipesUnlocksAndSetsTheAdCount()
    {
        ToMainMenu();
        Coins(900);
        Menus.ShowMenu(MenuManager.Menus.Debug);
        Menu_Debug debug = Find<Menu_Debug>();

        debug.GetAllShips();
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Game.playerData.unlockedShips.OrderBy(i => i));
        // The count is passed as a string and parsed.
        debug.SetGameAdCount("5");
        Assert.Equal(5, Game.Instance.gamesBetweenAds);
        debug.DeleteData();
        Assert.Empty(Game.playerData.unlockedShips);
        Assert.Equal(0, Game.playerData.currency);
        // -1 can only come back if DeleteData removed the audio preference as well.
        Assert.Equal(-1, PlayerPrefs.GetInt("audio", -1));

        PressEscape(0.1f);
        Assert.Equal(MenuManager.Menus.Main, Menus.CurrentMenu);
    }
}
