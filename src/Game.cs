/*
 * Runs a round and everything around it from one scene component. A static message bus lets
 * scripts subscribe by message type and broadcast to each other, and Game listens itself for menu,
 * spawn, flip, near-miss and game-over messages. Showing the HUD resets the counters and spawns
 * the local ship. SwitchState(Running) then lets Update add time points and, on the offline or
 * master client, spawn asteroids. Game over folds the round into the saved player data, a JSON
 * blob in PlayerPrefs that is read and rewritten whole, and may show an interstitial ad.
 * Purchases, ad callbacks and leaderboard requests go through static methods that share one
 * pending purchase callback and one rewarded-ad flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Soomla.Store;
using UnityEngine;
using WonkyShip.Shared;

/// <summary>
/// The game: its settings, the message bus between the scripts, the state and score of a round, the
/// saved player data, the store and the ads, and the calls to the leaderboard server.
/// </summary>
public class Game : MonoBehaviour
{
    /// <summary>
    /// Round phase, kept in the static State; Update only scores and spawns while it is Running.
    /// </summary>
    public enum GameState
    {
        MainMenu,
        WaitingForPlayers,
        Running,
        GameOver
    }

    /// <summary>
    /// Keys of the message bus, each with its own handler list; the payload depends on the type,
    /// e.g. the new total for ScoreUpdate and the shown menu for ShowMenu.
    /// </summary>
    public enum MessageType
    {
        ShowMenu,
        HideMenu,
        PostScore,
        FacebookLoginSuccess,
        ScoreUpdate,
        ShipNearMiss,
        ShipFlip,
        GameReset,
        GameStart,
        GameOver,
        SpawnShip
    }

    public enum AdState
    {
        Showing,
        Finished
    }

    /// <summary>
    /// The type picks the handler list; message is an untyped payload that each handler casts
    /// itself.
    /// </summary>
    public class GameMessage
    {
        public GameMessage(MessageType type)
        {
            this.type = type;
        }

        public MessageType type;
        public object message;
    }

    /// <summary>
    /// PlayerPrefs key under which the whole PlayerGameData is stored as one JSON string.
    /// </summary>
    private const string playerDataKey = "playerData";
    /// <summary>
    /// PlayerPrefs key set to 1 after a successful restore.
    /// </summary>
    private const string restoredPurchasesKey = "restoredPurchases";
    /// <summary>
    /// Store item whose ownership stops the interstitial shown after every few games.
    /// </summary>
    private const string disableAdsItem = "com.torlanex.wonkyship.disableads";
    /// <summary>Seconds a flip counts towards the "NX FLIP BONUS" callout.</summary>
    private const float flipComboTime = 3f;

    /// <summary>
    /// Set in Awake to the latest Game, so static code and the store and ad lambdas reach the
    /// current scene's instance.
    /// </summary>
    public static Game Instance { get; set; }

    public string serverUrl = "localhost";
    public string versionNumber = "1.0.0";
    public int maxPlayers = Constants.maxPlayers;
    public float matchmakingTimeout = 10f;
    /// <summary>
    /// Base height of the play area; ships drop in 20 units above it and asteroids appear from 4
    /// below to 6 above it.
    /// </summary>
    public float positionY;
    /// <summary>
    /// With 3, OnGameOver shows an interstitial after every third finished game.
    /// </summary>
    public int gamesBetweenAds = 3;
    public int[] shipUnlockPoints;
    public BlackHole blackHole;
    public float pointsPerSecond = 10f;
    public string asteroidPrefab = "Asteroid";
    public float asteroidSpeed = 3f;
    public bool controlsInverted;

    /// <summary>
    /// Raised with Showing when any network opens an ad and with Finished when one closes.
    /// </summary>
    public event Action<AdState> OnAdStateChanged;

    /// <summary>
    /// Round values are static so the HUD and menus read them without a reference; OnShowMenu
    /// resets them for each round.
    /// </summary>
    public static GameState State { get; set; }
    public static int score { get; set; }
    public static float scoreMult { get; set; }
    public static int flips { get; set; }
    public static int nearMiss { get; set; }
    /// <summary>
    /// Time.time of each flip within the last flipComboTime seconds; its count is the current flip
    /// combo.
    /// </summary>
    public static List<float> lastFlips { get; set; }
    /// <summary>
    /// Games ended since the last interstitial; reset to 0 only when one is shown.
    /// </summary>
    public static int gamesSinceAd { get; set; }
    /// <summary>
    /// Lives across rounds, since SpawnShip makes a ship only when this is null or destroyed.
    /// </summary>
    public static Ship myShip { get; set; }
    public static List<Ship> clientShips { get; set; } = new List<Ship>();

    /// <summary>Store item id to ship id.</summary>
    public static Dictionary<string, int> ShipItems { get; set; } = new Dictionary<string, int>
    {
        { "com.torlanex.wonkyship.ship01", 1 },
        { "com.torlanex.wonkyship.ship02", 2 },
        { "com.torlanex.wonkyship.ship03", 3 },
        { "com.torlanex.wonkyship.ship04", 4 },
        { "com.torlanex.wonkyship.ship05", 5 },
        { "com.torlanex.wonkyship.ship06", 6 }
    };

    public static string AppStoreShareUrl { get; set; } = "http://www.wonkyship.example/";
    public static string AppStorePage { get; set; } = "http://www.wonkyship.example/store";
    public static string AppIconUrl { get; set; } = "http://www.wonkyship.example/wonky_ship.png";

    /// <summary>
    /// Static, so subscriptions outlive a scene; BroadcastMessage prunes those whose component was
    /// destroyed.
    /// </summary>
    private static readonly Dictionary<MessageType, List<Action<GameMessage>>> handlers = new Dictionary<MessageType, List<Action<GameMessage>>>();
    /// <summary>
    /// Built once in Start; its indexes 0 and 1 are the zones ShowAdvertisement takes.
    /// </summary>
    private static IAdNetwork[] adNetworks;
    /// <summary>
    /// Set by every ShowAdvertisement call and cleared only when a rewarded ad finishes.
    /// </summary>
    private static bool rewardedAd;
    /// <summary>
    /// The one pending purchase; a second InitializePurchase before the first completes replaces
    /// it.
    /// </summary>
    private static Action<bool, string> purchaseCallback;

    /// <summary>
    /// Fraction of a point carried between frames, so slow scoring is not lost to rounding.
    /// </summary>
    private float timeScore;
    /// <summary>
    /// Time.time when the round started running; gives bestScoreTime.
    /// </summary>
    private float roundStart;
    private float nextAsteroid;

    /// <summary>
    /// Each read is a new copy from PlayerPrefs; setting it saves it.
    /// </summary>
    public static PlayerGameData playerData
    {
        get
        {
            // A missing or empty entry yields a fresh PlayerGameData, so a first launch needs no
            // setup.
            string json = PlayerPrefs.GetString(playerDataKey, string.Empty);
            return string.IsNullOrEmpty(json) ? new PlayerGameData() : JsonConvert.DeserializeObject<PlayerGameData>(json);
        }
        set
        {
            // Overwrites the whole blob, so a change is kept only if made on a read copy and
            // written back, as bestScore and OnGameOver do.
            PlayerPrefs.SetString(playerDataKey, JsonConvert.SerializeObject(value));
        }
    }

    public static int bestScore
    {
        get { return playerData.bestScore; }
        set
        {
            // Assigning to playerData.bestScore directly would change only a throwaway copy, hence
            // read, change, write.
            PlayerGameData data = playerData;
            data.bestScore = value;
            playerData = data;
        }
    }

    void Awake()
    {
        Instance = this;
        // Statics keep their values when the scene is built again, so the round state is reset
        // here.
        clientShips = new List<Ship>();
        lastFlips = new List<float>();
        gamesSinceAd = 0;
        State = GameState.MainMenu;

        // Subscribe does not check for duplicates, so each Awake adds a new set; older sets go
        // only once their Game is destroyed.
        Subscribe(MessageType.ShowMenu, OnShowMenu);
        Subscribe(MessageType.SpawnShip, OnSpawnShip);
        Subscribe(MessageType.ShipFlip, OnShipFlip);
        Subscribe(MessageType.ShipNearMiss, OnShipNearMiss);
        Subscribe(MessageType.GameOver, OnGameOver);
    }

    void Start()
    {
        // Runs on every Start, outside the guard below.
        SoomlaStore.Initialize(new WonkyShipStoreAssets());

        // The networks and the store events are static, so they are set up once however often the
        // scene is built.
        if (adNetworks == null)
        {
            adNetworks = new IAdNetwork[] { new UnityAdNetwork(), new ChartboostAdNetwork() };
            foreach (IAdNetwork network in adNetworks)
            {
                network.Initialize();
                // Any network that reports ready shows its ad at once; this is how a LoadAd from
                // ShowAdvertisement reaches the screen.
                network.OnAdReady += ready => ready.ShowAd();
                network.OnAdOpened += (opened, zone) => Instance.RaiseAdState(AdState.Showing);
                network.OnAdClosed += OnAdClosed;
            }

            // The item is recorded in player data before the caller's callback runs, so the
            // callback already sees it owned.
            StoreEvents.OnMarketPurchase += (item, payload, extra) =>
            {
                GiveItem(item.ItemId);
                CompletePurchase(true, item.ItemId);
            };
            // A cancel reports this text as the error, with no item id.
            StoreEvents.OnMarketPurchaseCancelled += item => CompletePurchase(false, "Purchase cancelled");
            StoreEvents.OnRestoreTransactionsFinished += OnRestoreTransactionsFinished;
        }

        MenuManager.Instance.ShowMenu(MenuManager.Menus.Boot);
    }

    void Update()
    {
        if (State != GameState.Running)
        {
            return;
        }

        // Points for the time survived, times the multiplier the HUD shows.
        timeScore += Time.deltaTime * pointsPerSecond * (scoreMult + (blackHole.inDanger ? 1 : 0));
        // E.g. pointsPerSecond 10, scoreMult 1, not in danger: 10 points a second, about 0.167 a
        // frame at 60 frames a second, so a point is added every sixth frame. inDanger adds 1 to
        // the multiplier, here doubling the rate.
        if (timeScore >= 1)
        {
            int points = (int)timeScore;
            // Only whole points reach score; the fraction stays for later frames.
            timeScore -= points;
            AddScore(points);
        }

        // Only the offline game or the master client spawns, so in a room each asteroid is made
        // once and networked to the others.
        if ((PhotonNetwork.offlineMode || PhotonNetwork.isMasterClient) && Time.time >= nextAsteroid)
        {
            // Adding to the due time rather than to now keeps a steady rhythm; after a long pause
            // one asteroid comes per frame until caught up.
            nextAsteroid += Constants.asteroidSpawnRate;
            SpawnAsteroid();
        }
    }

    #region MESSAGES

    /// <summary>
    /// Creates the type's list on first use; a handler added twice is called twice.
    /// </summary>
    public static void Subscribe(MessageType type, Action<GameMessage> handler)
    {
        List<Action<GameMessage>> list;
        if (!handlers.TryGetValue(type, out list))
        {
            list = new List<Action<GameMessage>>();
            handlers.Add(type, list);
        }
        list.Add(handler);
    }

    /// <summary>
    /// List.Remove takes out only the first match; an unknown type or handler is ignored.
    /// </summary>
    public static void UnSubscribe(MessageType type, Action<GameMessage> handler)
    {
        List<Action<GameMessage>> list;
        if (handlers.TryGetValue(type, out list))
        {
            list.Remove(handler);
        }
    }

    /// <summary>
    /// Calls the handlers in the order they subscribed. Handlers of destroyed components are dropped,
    /// so a scene built again hears none of the old one's.
    /// </summary>
    public static void BroadcastMessage(GameMessage message)
    {
        List<Action<GameMessage>> list;
        if (!handlers.TryGetValue(message.type, out list))
        {
            return;
        }

        // A destroyed Unity object compares as false, so this catches handlers whose component is
        // gone though the delegate still holds it; static handlers have no Unity target and stay.
        list.RemoveAll(handler => handler.Target is UnityEngine.Object && !(UnityEngine.Object)handler.Target);
        // Iterates a copy, so a handler may subscribe or unsubscribe during the broadcast without
        // breaking the loop.
        foreach (Action<GameMessage> handler in list.ToArray())
        {
            handler(message);
        }
    }

    #endregion

    #region ROUND

    /// <summary>
    /// Only Running has side effects; any other state is just stored and logged.
    /// </summary>
    public static void SwitchState(GameState state)
    {
        State = state;
        Logger.Log("Game state " + state);

        if (state == GameState.Running)
        {
            Instance.roundStart = Time.time;
            // The first asteroid comes one spawn interval after the start.
            Instance.nextAsteroid = Time.time + Constants.asteroidSpawnRate;
            BroadcastMessage(new GameMessage(MessageType.GameStart));

            // A destroyed ship counts as missing here.
            if (myShip)
            {
                myShip.enabled = true;
            }
        }
    }

    /// <summary>
    /// Offline mode gives a local room, so the same Photon instantiation serves a single player;
    /// the room is unnamed, hidden, closed and holds one player.
    /// </summary>
    public static void InitiateSinglePlayer()
    {
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom(null, false, false, 1);
        // Showing the HUD is what starts the round, through OnShowMenu.
        MenuManager.Instance.ShowMenu(MenuManager.Menus.HUD);
    }

    public static void InitiateMultiplayer()
    {
        PhotonNetwork.offlineMode = false;
        // The version number is the game version, so only clients with the same version are
        // matched.
        PhotonNetwork.ConnectUsingSettings(Instance.versionNumber);
    }

    /// <summary>
    /// Photon callback; joins a random room only while waiting for players.
    /// </summary>
    public void OnJoinedLobby()
    {
        if (State == GameState.WaitingForPlayers)
        {
            PhotonNetwork.JoinRandomRoom();
        }
    }

    public void OnPhotonRandomJoinFailed()
    {
        // No room to join, so this client makes a visible, open room for up to the maximum
        // players.
        PhotonNetwork.CreateRoom(null, true, true, Constants.maxPlayers);
    }

    /// <summary>
    /// A round starts whenever the HUD is shown.
    /// </summary>
    void OnShowMenu(GameMessage msg)
    {
        // Every other menu is ignored.
        if (!(msg.message is Menu_HUD))
        {
            return;
        }

        score = 0;
        flips = 0;
        nearMiss = 0;
        lastFlips = new List<float>();
        scoreMult = 1f;
        timeScore = 0;

        // Spawned before GameReset, so myShip is set when the reset's handlers run.
        SpawnShip();
        BroadcastMessage(new GameMessage(MessageType.GameReset));
    }

    void OnSpawnShip(GameMessage msg)
    {
        SpawnShip();
    }

    /// <summary>
    /// The local ship is the selected ship's template, made once and dropped in from above.
    /// </summary>
    void SpawnShip()
    {
        if (myShip)
        {
            return;
        }

        // E.g. selected ship 3 loads "Ship3", 20 units above positionY.
        GameObject ship = PhotonNetwork.Instantiate("Ship" + playerData.selectedShip, new Vector3(0, positionY + 20), Quaternion.identity, 0);
        myShip = ship.GetComponent<Ship>();
    }

    void SpawnAsteroid()
    {
        // Off screen on a random side, flying across.
        float side = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
        // E.g. side -1 and positionY 2: x -8 and y between -2 and 8.
        Vector3 position = new Vector3(side * 8f, positionY + UnityEngine.Random.Range(-4f, 6f));

        // Offline asteroids come from the Recycler; online ones are network instantiated so every
        // client sees them.
        GameObject asteroid = PhotonNetwork.offlineMode
            ? Recycler.Instantiate(Resources.Load<GameObject>(asteroidPrefab), position, Quaternion.identity)
            : PhotonNetwork.Instantiate(asteroidPrefab, position, Quaternion.identity, 0);
        // Moves away from its spawn side: side -1 at x -8 travels right at asteroidSpeed.
        asteroid.GetComponent<Rigidbody2D>().velocity = new Vector2(-side * asteroidSpeed, 0);

        Menu_HUD.ShowAlert(position);
    }

    static void AddScore(int points)
    {
        score += points;
        // Every score change is broadcast with the new total as the payload.
        BroadcastMessage(new GameMessage(MessageType.ScoreUpdate) { message = score });
    }

    void OnShipFlip(GameMessage msg)
    {
        flips++;
        // At time 4.5 with flips at 1.0 and 2.5, the 1.0 flip is 3.5 seconds old and goes, leaving
        // a combo of 2 after the add.
        lastFlips.RemoveAll(time => Time.time - time > flipComboTime);
        lastFlips.Add(Time.time);
        // Flips add 20 and near misses 5, both outside the time multiplier.
        AddScore(20);
    }

    void OnShipNearMiss(GameMessage msg)
    {
        nearMiss++;
        AddScore(5);
    }

    void OnGameOver(GameMessage msg)
    {
        SwitchState(GameState.GameOver);

        // One read, all changes, one write at the end.
        PlayerGameData data = playerData;
        data.lastScore = score;
        // Only a strictly higher score replaces the best; a tie keeps the older stats.
        if (score > data.bestScore)
        {
            data.bestScore = score;
            data.bestScoreFlips = flips;
            data.bestScoreMiss = nearMiss;
            // Whole seconds since SwitchState(Running).
            data.bestScoreTime = (int)(Time.time - roundStart);
        }
        // Every point earned also becomes currency.
        data.currency += score;
        int plays;
        // TryGetValue leaves plays 0 for a ship never played, so its first game stores 1.
        data.shipPlayCount.TryGetValue(data.selectedShip, out plays);
        data.shipPlayCount[data.selectedShip] = plays + 1;
        playerData = data;

        // The multiplayer results screen stays up if already showing.
        if (MenuManager.Instance.CurrentMenu != MenuManager.Menus.MultiplayerResults)
        {
            MenuManager.Instance.ShowMenu(MenuManager.Menus.GameOver);
        }

        gamesSinceAd++;
        // Owners of the ad-free item never see this ad, and their counter is never reset.
        if (gamesSinceAd >= gamesBetweenAds && !HasPurchasedItem(disableAdsItem))
        {
            gamesSinceAd = 0;
            ShowAdvertisement(1, false);
        }
    }

    #endregion

    #region ADS

    /// <summary>
    /// zone is the network: 0 Unity Ads for rewarded ads, 1 Chartboost for interstitials. A network
    /// that is not ready loads first and shows when it is.
    /// </summary>
    public void ShowAdvertisement(int zone, bool rewarded)
    {
        // Set before showing, so OnAdClosed pays only when this call asked for a reward; a zone
        // outside 0 and 1 throws IndexOutOfRangeException.
        rewardedAd = rewarded;
        IAdNetwork network = adNetworks[zone];

        if (network.IsReady())
        {
            network.ShowAd();
        }
        else
        {
            // The OnAdReady handler from Start shows the ad once it has loaded.
            network.LoadAd();
        }
    }

    /// <summary>
    /// Called for every network's close; only the result "Finished" counts as watched to the end.
    /// </summary>
    static void OnAdClosed(IAdNetwork network, string result)
    {
        // A rewarded ad watched to the end pays the round's score again.
        if (rewardedAd && result == "Finished")
        {
            rewardedAd = false;
            PlayerGameData data = playerData;
            // Pays the round's score again: with score 150 the player gets another 150 coins.
            data.currency += score;
            playerData = data;
            MenuManager.Instance.UpdateCurrency();
        }

        // Raised for every close, rewarded or not, finished or not.
        Instance.RaiseAdState(AdState.Finished);
    }

    void RaiseAdState(AdState state)
    {
        // Null when nobody listens.
        if (OnAdStateChanged != null)
        {
            OnAdStateChanged(state);
        }
    }

    #endregion

    #region STORE

    public static bool HasPurchasedItem(string itemId)
    {
        // Reads the saved data afresh on each call.
        return playerData.purchasedProducts.Contains(itemId);
    }

    public static void GiveItem(string itemId)
    {
        PlayerGameData data = playerData;
        // No duplicates, so giving an owned item again changes nothing but still rewrites the
        // saved data.
        if (!data.purchasedProducts.Contains(itemId))
        {
            data.purchasedProducts.Add(itemId);
        }
        playerData = data;
    }

    /// <summary>
    /// The item's market price, e.g. "$0.99".
    /// </summary>
    public static string GetItemCost(string itemId)
    {
        // Builds fresh store assets on each call and scans their goods; an unknown id gives an
        // empty string.
        foreach (VirtualGood good in new WonkyShipStoreAssets().GetGoods())
        {
            if (good.ItemId == itemId)
            {
                // Two decimals: a price of 1.5 gives "$1.50".
                return string.Format("${0:0.00}", ((PurchaseWithMarket)good.PurchaseType).MarketItem.Price);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Buys through the store; onComplete gets (true, item id) when paid, else (false, the error).
    /// </summary>
    public static void InitializePurchase(string itemId, Action<bool, string> onComplete)
    {
        // The result comes later through the store events wired in Start.
        purchaseCallback = onComplete;
        StoreInventory.BuyItem(itemId);
    }

    static void CompletePurchase(bool completed, string itemOrError)
    {
        Logger.Log(string.Format("Purchase {0}: {1}", completed ? "completed" : "failed", itemOrError));

        // Taken and cleared before the call, so a callback that starts another purchase keeps the
        // new one, and a store event with no pending purchase does nothing.
        Action<bool, string> callback = purchaseCallback;
        purchaseCallback = null;
        if (callback != null)
        {
            callback(completed, itemOrError);
        }
    }

    public static bool HasRestoredPurchases()
    {
        return PlayerPrefs.GetInt(restoredPurchasesKey, 0) == 1;
    }

    public static void RestorePurchases()
    {
        SoomlaStore.RestoreTransactions();
    }

    /// <summary>
    /// A failed restore leaves the flag unset and shows nothing.
    /// </summary>
    static void OnRestoreTransactionsFinished(bool success)
    {
        if (success)
        {
            PlayerPrefs.SetInt(restoredPurchasesKey, 1);
            MenuManager.Instance.ShowPopup(Localization.IAP_RESTORED, Localization.COMPLETE);
        }
    }

    #endregion

    #region LEADERBOARD

    static string Query(string name)
    {
        // Both values are URL-escaped, so a name with spaces or & keeps the query intact; every
        // per-name request also sends this device's id.
        return "name=" + WWW.EscapeURL(name) + "&device=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier);
    }

    static byte[] Json(object body)
    {
        return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
    }

    static Action<string> Parse<T>(Action<T> onSuccess)
    {
        // Turns the client's text reply into the typed value the caller expects.
        return text => onSuccess(JsonConvert.DeserializeObject<T>(text));
    }

    public static void GetUser(string name, Action<bool> onSuccess, Action<string> onFailure)
    {
        WebAPIClient.Instance.Get("users?" + Query(name), onSuccess, onFailure);
    }

    /// <summary>
    /// True when the name belongs to this device.
    /// </summary>
    public static void AuthenticateUser(string name, Action<bool> onSuccess, Action<string> onFailure)
    {
        WebAPIClient.Instance.Get("users/authenticate?" + Query(name), onSuccess, onFailure);
    }

    public static void RegisterUser(string name, Action<bool> onSuccess, Action<string> onFailure)
    {
        // Registers the name together with this device's id.
        WebAPIClient.Instance.Post(Json(new { name = name, device = SystemInfo.deviceUniqueIdentifier }), "users", Parse(onSuccess), onFailure);
    }

    /// <summary>
    /// Posts the player's best score under its name.
    /// </summary>
    public static void PostLeaderboardScore(Action<string> onSuccess, Action<string> onFailure)
    {
        // Sends the saved best score, not this round's score.
        WebAPIClient.Instance.Post(Json(new { name = playerData.name, device = SystemInfo.deviceUniqueIdentifier, score = bestScore }), "scores", onSuccess, onFailure);
    }

    /// <summary>
    /// Rows of "name,score", best first, from offset.
    /// </summary>
    public static void GetLeaderboardScores(int count, int offset, Action<string[]> onSuccess, Action<string> onFailure)
    {
        // E.g. count 10 and offset 20 ask "scores?count=10&offset=20", the third page of ten.
        WebAPIClient.Instance.Get(string.Format("scores?count={0}&offset={1}", count, offset), onSuccess, onFailure);
    }

    public static void GetLeaderboardScoresWeekly(int count, int offset, Action<string[]> onSuccess, Action<string> onFailure)
    {
        // The same query against the weekly board.
        WebAPIClient.Instance.Get(string.Format("scores/weekly?count={0}&offset={1}", count, offset), onSuccess, onFailure);
    }

    /// <summary>
    /// The zero-based position of the name, or -1 when it has no score.
    /// </summary>
    public static void GetLeaderboardPosition(string name, Action<int> onSuccess, Action<string> onFailure)
    {
        WebAPIClient.Instance.Get("scores/position?" + Query(name), onSuccess, onFailure);
    }

    public static void GetLeaderboardPositionWeekly(string name, Action<int> onSuccess, Action<string> onFailure)
    {
        WebAPIClient.Instance.Get("scores/weekly/position?" + Query(name), onSuccess, onFailure);
    }

    /// <summary>
    /// onSuccess gets the image's address as a JSON string.
    /// </summary>
    public static void UploadImage(string name, byte[] image, Action<string> onSuccess, Action<string> onFailure)
    {
        // A null name is sent as an empty one before Query escapes it.
        WebAPIClient.Instance.Post(image, "images?" + Query(name ?? string.Empty), onSuccess, onFailure);
    }

    #endregion
}
