/*
 * Drives the main menu: showing and hiding it with fades, toggling audio and inverted controls,
 * restoring purchases, sharing to Facebook, and running multiplayer matchmaking over Photon.
 * Pressing multiplayer switches the game to WaitingForPlayers, connects or marks the player ready,
 * and animates the layout into a searching state. Photon callbacks then keep the status text
 * current. While this client is in a room, Update lets the master client decide when enough
 * players have joined and raise event 0 to everyone. OnStartRoom, subscribed in Start, answers
 * that event with a countdown coroutine that opens the HUD, while cancelling or disconnecting
 * reverses the layout animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Facebook;
using System;

public class Menu_Main : Menu
{
    public Button multiplayerButton;
    public Toggle audioButton;
    public Text multiplayerText;
    public LayoutElement playButtonLayout;
    public LayoutElement multiplayerLayout;
    public LayoutElement iconPanelLayout;
    public CanvasGroup backMenuButtonGroup;
    public Text searchingText;
    public AudioClip countDownAudio;
    public Button restorePurchaseButton;
    public Button invertControlsButton;
    public GameObject nameShipReminder;

    /// <summary>
    /// Blocks the start check in Update once a match is launching; it is cleared on joining a room
    /// and set either by the master client or by the start event.
    /// </summary>
    bool started;
    /// <summary>
    /// Time.time at which the room was joined, the base for the matchmaking timeout in Update.
    /// </summary>
    float searchStartTime;

    Dictionary<object, Vector2> positionStorage = new Dictionary<object, Vector2>();

    /// <summary>
    /// Persisted in PlayerPrefs under "audio" as 1 or 0; a missing key counts as enabled.
    /// </summary>
    bool audioEnabled
    {
        get
        {
            return PlayerPrefs.GetInt("audio", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("audio", value ? 1 : 0);
        }
    }

    void Start()
    {
        var pbt = (RectTransform)playButtonLayout.transform;
        var mt = (RectTransform)multiplayerLayout.transform;
        var it = (RectTransform)iconPanelLayout.transform;

        positionStorage.Add(pbt, pbt.anchoredPosition);
        positionStorage.Add(mt, mt.anchoredPosition);
        positionStorage.Add(it, it.anchoredPosition);

        // Any running tween on the searching text is completed first so it cannot overwrite the
        // instant zero alpha set next.
        searchingText.DOComplete();
        searchingText.DOFade(0f, 0f);

        backMenuButtonGroup.DOKill();
        // A zero-length fade hides the back button group, and its callback turns off interaction
        // so the invisible button cannot be pressed.
        backMenuButtonGroup.DOFade(0, 0f).OnComplete(() => backMenuButtonGroup.interactable = false);

        // Subscribing here lets the master client's start event reach OnStartRoom on this client.
        PhotonNetwork.OnEventCall += OnStartRoom;
    }

    public override void Show()
    {
        base.Show();

        // Each return to the main menu leaves any Photon session and puts the game back in the
        // MainMenu state.
        PhotonNetwork.Disconnect();
        Game.SwitchState(Game.GameState.MainMenu);

        // Killing the previous tween first keeps a pending Hide fade-out from finishing later and
        // calling base.Hide on a shown menu.
        GetComponent<CanvasGroup>().DOKill();
        GetComponent<CanvasGroup>().DOFade(1f, 0.25f).SetDelay(0.1f);

        // Audio state is shown as full or half alpha on the toggle image and applied by enabling
        // or disabling the MenuManager's AudioSource.
        audioButton.image.CrossFadeAlpha(audioEnabled ? 1f : 0.5f, 0.25f, true);
        MenuManager.Instance.GetComponent<AudioSource>().enabled = audioEnabled;
        multiplayerButton.interactable = true;
        restorePurchaseButton.gameObject.SetActive(!Game.HasRestoredPurchases());
        restorePurchaseButton.interactable = !Game.HasRestoredPurchases();

        // A 180° Y rotation flips the button to mark inverted controls; here it is set instantly,
        // while OnInvertControlsClick animates it.
        invertControlsButton.transform.localRotation = Quaternion.Euler(new Vector3(0, Game.Instance.controlsInverted ? 180 : 0, 0));

        // The name reminder is switched on only when the player has no name yet but at least one
        // ship has a play count above zero; nothing here switches it off.
        if (string.IsNullOrEmpty(Game.playerData.name))
        {
            bool showNameReminder = false;
            foreach (var c in Game.playerData.shipPlayCount)
            {
                if (c.Value > 0)
                {
                    showNameReminder = true;
                    break;
                }
            }

            if (showNameReminder)
            {
                nameShipReminder.gameObject.SetActive(true);
            }
        }
    }

    public override void Hide()
    {
        GetComponent<CanvasGroup>().DOKill();
        // base.Hide is deferred until the 0.25 s fade-out completes.
        GetComponent<CanvasGroup>().DOFade(0f, 0.25f).OnComplete(base.Hide);
    }

    public void OnClickSinglePlayer()
    {
        Game.InitiateSinglePlayer();
        Game.SwitchState(Game.GameState.WaitingForPlayers);
    }

    public void OnClickMultiplayer()
    {
        Game.SwitchState(Game.GameState.WaitingForPlayers);

        // Locked so a second press cannot start another connection; OnCancelMultiplayer and Show
        // unlock it.
        multiplayerButton.interactable = false;
        searchingText.text = Localization.CONNECTING;

        // Outside a room a new connection and matchmaking begin; inside one the player is only
        // marked ready through a Photon custom property, which Photon shares with the room.
        if (!PhotonNetwork.inRoom)
        {
            Game.InitiateMultiplayer();
        }
        else
        {
            var hash = new ExitGames.Client.Photon.Hashtable();
            hash.Add("ready", true);
            PhotonNetwork.player.SetCustomProperties(hash);
        }

        var pcg = playButtonLayout.GetComponent<CanvasGroup>();
        var icg = iconPanelLayout.GetComponent<CanvasGroup>();

        // Running tweens on every animated element are killed before new ones start, so a quick
        // cancel and retry never leaves two tweens fighting over one alpha or size.
        multiplayerLayout.DOKill();
        pcg.DOKill();
        icg.DOKill();
        searchingText.DOKill();

        pcg.interactable = false;
        icg.interactable = false;

        // The multiplayer block grows to a preferred height of 200 to make room for the status
        // text; OnCancelMultiplayer shrinks it back to 120.
        multiplayerLayout.DOPreferredSize(new Vector2(0f, 200f), 0.25f).SetEase(Ease.OutBack);
        pcg.DOFade(0f, 0.5f);
        icg.DOFade(0f, 0.5f);
        searchingText.DOFade(1f, 0.25f);
        backMenuButtonGroup.DOKill();
        // OnKill fires when the fade finishes and also when a later DOKill stops it, so the group
        // becomes interactable even if the fade is cut short.
        backMenuButtonGroup.DOFade(1f, 0.25f).OnKill(() => backMenuButtonGroup.interactable = true);
    }

    public void OnCancelMultiplayer()
    {
        Game.SwitchState(Game.GameState.MainMenu);
        // The string form is needed because OnStartRoom starts the coroutine by name, and Unity
        // stops a name-started coroutine only by that name.
        StopCoroutine("WaitToStart");

        var pcg = playButtonLayout.GetComponent<CanvasGroup>();
        var icg = iconPanelLayout.GetComponent<CanvasGroup>();

        multiplayerLayout.DOKill();
        pcg.DOKill();
        icg.DOKill();
        searchingText.DOKill();

        pcg.interactable = true;
        icg.interactable = true;

        multiplayerLayout.DOPreferredSize(new Vector2(0f, 120f), 0.25f).SetEase(Ease.OutBack);
        pcg.DOFade(1f, 0.5f);
        icg.DOFade(1f, 0.5f);
        searchingText.DOFade(0f, 0.1f);
        backMenuButtonGroup.DOKill();
        backMenuButtonGroup.DOFade(0f, 0.25f).OnKill(() => backMenuButtonGroup.interactable = false);

        multiplayerButton.interactable = true;
        PhotonNetwork.Disconnect();
        Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.ShowMenu) { message = this });
    }

    IEnumerator WaitToStart()
    {
        // The MenuManager's main menu button is faded and locked for the whole countdown.
        MenuManager.Instance.mainMenuButton.interactable = false;
        MenuManager.Instance.mainMenuButton.DOFade(0f, 0.25f);

        searchingText.text = Localization.PLAYERS_READY;
        // Timing: 2 s on the ready text, then 3, 2 and 1 one second apart, so the HUD opens 5 s
        // after the start event, with the countdown sound played four times.
        yield return new WaitForSeconds(2f);
        searchingText.text = "3";
        MenuManager.Instance.PlaySound(countDownAudio);
        yield return new WaitForSeconds(1f);
        searchingText.text = "2";
        MenuManager.Instance.PlaySound(countDownAudio);
        yield return new WaitForSeconds(1f);
        searchingText.text = "1";
        MenuManager.Instance.PlaySound(countDownAudio);
        yield return new WaitForSeconds(1f);
        MenuManager.Instance.ShowMenu(MenuManager.Menus.HUD);
        MenuManager.Instance.PlaySound(countDownAudio);
    }

    public void OnCreditsClick()
    {
        var pcg = playButtonLayout.GetComponent<CanvasGroup>();
        var mcg = multiplayerLayout.GetComponent<CanvasGroup>();

        pcg.interactable = false;
        mcg.interactable = false;
    }

    public void OnFacebookShare()
    {
        // Input is blocked through the event system until a Facebook callback turns it back on.
        eventSystem.enabled = false;
        if (FB.IsLoggedIn)
        {
            FacebookDelegate cb = r =>
            {
                eventSystem.enabled = true;
            };
            FB.Feed(string.Empty, Game.AppStoreShareUrl, Localization.WONKY_SHIP, Localization.FB_SHARE_GAME, string.Empty, Game.AppIconUrl, string.Empty, string.Empty, string.Empty, string.Empty, null, cb);
            UniversalAnalytics.LogEvent("Social", "Shared Game", "facebook", 0);
        }
        else
        {
            // When not logged in, login with these permissions comes first; on success with no
            // error the method calls itself and takes the share branch, while a failed login only
            // restores input.
            FB.Login("public_profile,user_friends,publish_actions,email", r =>
            {
                eventSystem.enabled = true;
                if (string.IsNullOrEmpty(r.Error) && FB.IsLoggedIn)
                {
                    OnFacebookShare();
                }
            });
        }
    }

    public void OnAudioToggle(bool v)
    {
        audioButton.image.CrossFadeAlpha(v ? 1f : 0.5f, 0.25f, true);
        // Saves the choice to PlayerPrefs; the alpha and AudioSource handling match Show.
        audioEnabled = v;
        MenuManager.Instance.GetComponent<AudioSource>().enabled = v;
    }

    public void OnRestorePurchasesClick()
    {
        // Locked against repeated requests; Show re-enables it only while purchases are not yet
        // restored.
        restorePurchaseButton.interactable = false;
        Game.RestorePurchases();
    }

    public void OnInvertControlsClick()
    {
        // Flips the stored setting and rotates the button to 180° or back to 0° over 0.5 s to
        // match.
        Game.Instance.controlsInverted = !Game.Instance.controlsInverted;
        invertControlsButton.transform.DORotate(new Vector3(0, Game.Instance.controlsInverted ? 180 : 0, 0), 0.5f);
    }

    void Update()
    {
        // Runs only while this menu is enabled, in a room and not started, rewriting the status
        // text every frame.
        if (isMenuEnabled && PhotonNetwork.inRoom && !started)
        {
            searchingText.text = Localization.FINDING_PILOTS.ToUpper();

            // A match starts when the room is full, or when two or more players are in and the
            // timeout has passed since joining. Example: maxPlayers 4, timeout 20, two players:
            // start 20 s after joining; with one player it keeps waiting.
            bool start = PhotonNetwork.room.playerCount == Game.Instance.maxPlayers;
            start |= PhotonNetwork.room.playerCount > 1 && Time.time - searchStartTime > Game.Instance.matchmakingTimeout;

            if (start)
            {
                // Only the master launches: it closes and hides the room so nobody else joins,
                // then raises event 0 to all players including itself, which triggers OnStartRoom
                // everywhere.
                if (PhotonNetwork.isMasterClient)
                {
                    PhotonNetwork.room.open = false;
                    PhotonNetwork.room.visible = false;

                    PhotonNetwork.RaiseEvent(0, null, true, new RaiseEventOptions()
                    {
                        Receivers = ExitGames.Client.Photon.ReceiverGroup.All
                    });

                    // Set here as well so the master does not raise the event again next frame
                    // before its own event arrives.
                    started = true;
                }
            }
        }
    }

    public void OnConnectedToPhoton()
    {
        searchingText.text = Localization.UPLINK_ESTABLISHED.ToUpper();
    }

    public void OnJoinedRoom()
    {
        searchStartTime = Time.time;
        started = false;
        // Without a saved name the Photon name becomes PLAYER plus a number from 1000 to 9999,
        // since the int Random.Range excludes its upper bound.
        PhotonNetwork.player.name = string.IsNullOrEmpty(Game.playerData.name) ? "PLAYER" + UnityEngine.Random.Range(1000, 10000) : Game.playerData.name;
        Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.SpawnShip));
    }

    public void OnJoinedLobby()
    {
        searchingText.text = Localization.SEARCHING_GALAXY.ToUpper();
    }

    public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // A SpawnShip message goes out when another player connects, as it does on this player's
        // own join.
        Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.SpawnShip));
    }

    public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {

    }

    public void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {

    }

    public void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        searchingText.text = Localization.FAILED_TO_CONNECT.ToUpper();
    }

    public void OnDisconnectedFromPhoton()
    {
        searchingText.text = Localization.DISCONNECTED.ToUpper();
        // Losing the connection also reverts the searching layout through OnCancelMultiplayer.
        OnCancelMultiplayer();
    }

    void OnStartRoom(byte eventCode, object content, int senderId)
    {
        // Only code 0, the start event raised in Update, is handled; setting started ends this
        // client's own start check.
        if (eventCode == 0)
        {
            started = true;
            StartCoroutine("WaitToStart");
        }
    }
}
