/*
 * Singleton canvas controller that switches between menus indexed by the Menus enum, where exactly
 * one panel is shown and the rest hidden, then restyles the shared logo header and main-menu
 * button for the new menu. It also counts the currency display up, wraps Facebook login while
 * blocking input, plays one-shot sounds, fills and restarts a popup dialog, and places a speech
 * bubble that keeps following a world transform. Awake sets Instance, subscribes to PostScore and
 * starts a repeating timer that cycles flashingColors, which currentFlashColor reads. Escape
 * returns to Main from a few menus.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using Facebook;

public class MenuManager : MonoBehaviour
{
    public enum Menus
    {
        Boot,
        Main,
        HUD,
        GameOver,
        Leaderboard,
        Credits,
        NewShip,
        Debug,
        MultiplayerResults
    }

	private const string fbPermissions = @"public_profile,user_friends,email";

	public static MenuManager Instance;

	public Menus CurrentMenu = Menus.Main;
    public float colorChangeSpeed = 0.1f;
    /// <summary>
    /// The index is advanced by ChangeColor every colorChangeSpeed seconds, so this needs Instance
    /// set and flashingColors non-empty.
    /// </summary>
    public static Color currentFlashColor { get { return Instance.flashingColors[Instance.currentColor]; } }
    public CanvasGroup gameLogo, mainMenuButton;
    /// <summary>
    /// Must be ordered to match the Menus values because ShowMenu indexes it by the enum cast; null
    /// slots are skipped.
    /// </summary>
    public Menu[] menus;
    public Color[] flashingColors;
    public GameObject PopupDialog;
    public Text fpsText;
    public GameObject speechBubble;
    private static string[] speechStrings;
    public Vector2 speechBubbleOffset;
    public Image[] logoImages;
    /// <summary>
    /// Returns the menu at that slot even when ShowMenu did nothing because it was already current.
    /// </summary>
    public Menu ShowMenu( Menus menu )
    {
        ShowMenu((int)menu);
        return Instance.menus[(int)menu];
    }

    public void ShowMenu( int index )
    {
        // CurrentMenu starts as Main, so a first ShowMenu(Main) is ignored entirely, including the
        // logo and button updates; Boot is exempt and can always be shown again.
        if ((int)Instance.CurrentMenu == index && index != (int)Menus.Boot)
            return; //we are already showing this menu.

        // Every other menu gets Hide on each switch, so each fires its OnMenuDisabled callback and
        // HideMenu broadcast even if it was already hidden.
        for( int i = 0; i < Instance.menus.Length; i ++ )
        {
            if( !Instance.menus[ i ] )
                continue;

            if( i == index )
                Instance.menus[ i ].Show( );
            else
                Instance.menus[ i ].Hide( );
        }

        Logger.Log(string.Format("Menu Transitioning {0}->{1}", CurrentMenu, (Menus)index));

        Instance.CurrentMenu = (Menus)index;
        // In-game menus fade the logo out and block its input but leave it active; every other
        // menu reactivates it, refreshes the currency and fades it in, with the logo images hidden
        // only on GameOver.
        switch (Instance.CurrentMenu)
        {
            case Menus.NewShip:
            case Menus.MultiplayerResults:
            case Menus.HUD:
                gameLogo.DOFade(0f, .25f);
                gameLogo.interactable = false;
                gameLogo.blocksRaycasts = false;
                for(int i = 0; i < logoImages.Length; i++)
                    logoImages[i].enabled = true;
                break;
            default:
                gameLogo.gameObject.SetActive( true );
                for(int i = 0; i < logoImages.Length; i++)
                    logoImages[i].enabled = Instance.CurrentMenu != Menus.GameOver;
                UpdateCurrency();
                gameLogo.DOFade(1f, .25f);
                gameLogo.interactable = true;
                gameLogo.blocksRaycasts = true;
                break;
        }

        switch( Instance.CurrentMenu )
        {
            case Menus.GameOver:
            case Menus.Leaderboard:
            case Menus.Credits:
                // Interactability changes only when the fade completes; on Main the button ends
                // fully transparent and is interactable only while Photon is connected.
                mainMenuButton.DOFade(1f, .25f).OnComplete(()=>
                    {
                        mainMenuButton.interactable = true;
                    });
                break;
            case Menus.Main:
                mainMenuButton.DOFade(0f, .25f).OnComplete(()=>
                    {
                        mainMenuButton.interactable = PhotonNetwork.connected;
                    });
                break;
            default:
                mainMenuButton.DOFade(0f, .25f).OnComplete(()=>
                    {
                        mainMenuButton.interactable = false;
                    });
                break;
        }
    }

    /// <summary>
    /// TOP MENU STUFF
    /// </summary>
    public void UpdateCurrency()
    {
        // The displayed text must be a whole number whose only separators are commas; for example
        // "1,250" parses to 1250 and then tweens to playerData.currency over one second,
        // reformatted with group separators.
        Text textComp = gameLogo.GetComponentInChildren<Text>();
        int current = int.Parse(textComp.text.Replace(",", string.Empty));
        DOTween.To(() => current, x => textComp.text = string.Format("{0:n0}", x), Game.playerData.currency, 1f).SetEase(Ease.OutQuad);
    }
    #region FACEBOOK
    #region LOGIN

    public void LoginToFacebook()
    {
        // Input is blocked for the whole login dialog and re-enabled in the callback whatever the
        // result; only an error-free result broadcasts FacebookLoginSuccess.
        Menu.eventSystem.enabled = false;
        FB.Login(fbPermissions, r =>
            {
                Menu.eventSystem.enabled = true;
                if(string.IsNullOrEmpty(r.Error))
                    Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.FacebookLoginSuccess));
            });
    }

    /// <summary>
    /// onLogin may be null. Input comes back before the callback runs, whatever the result; a login
    /// without error is announced first.
    /// </summary>
    public void LoginToFacebook(Action<FBResult> onLogin = null)
    {
        Menu.eventSystem.enabled = false;
        FB.Login(fbPermissions, r =>
            {
                Menu.eventSystem.enabled = true;
                if(string.IsNullOrEmpty(r.Error))
                    Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.FacebookLoginSuccess));
                if(onLogin != null)
                    onLogin(r);
            });
    }
    #endregion
    #endregion

    #region AUDIO

    public void PlaySound( AudioClip clip )
    {
        PlaySound( clip , 1f);
    }

    /// <summary>
    /// The clip plays only while this object's AudioSource is enabled; PlayOneShot lets clips
    /// overlap.
    /// </summary>
    public void PlaySound( AudioClip clip, float volume )
    {
        if(GetComponent<AudioSource>().enabled)
            GetComponent<AudioSource>().PlayOneShot( clip , volume);
    }
    #endregion

    public GameObject ShowPopup( string text, string header = "ERROR!" )
    {
        // The default header, or the same literal passed in, is replaced by the localized error
        // text.
        if (header == "ERROR!")
            header = Localization.GetString(Localization.Keys.ERROR);
        
        PopupDialog.SetActive( true );

        // The dialog needs at least two Text children: the first gets the header and the second
        // the body, both upper-cased.
        Text[] popupText = PopupDialog.GetComponentsInChildren<Text>( );
        popupText[ 0 ].text = header.ToUpper();
        popupText[ 1 ].text = text.ToUpper();
        // Turning the visual manager off and on restarts its tween animation on every popup.
        PopupDialog.GetComponentInChildren<DOTweenVisualManager>().enabled = false;
        PopupDialog.GetComponentInChildren<DOTweenVisualManager>().enabled = true;
        return PopupDialog;
    }

    public void ShowSpeechBubble( Transform transform, string textOverride = "" )
    {
        // Lines load once from Resources "Dialog/<language>" and stay cached for later calls; each
        // line is "text|count", added count times, so "HI|3" and "BYE|1" pick HI three times in
        // four. A missing file returns before anything is shown, and a line without an integer
        // after '|' throws.
        if(speechStrings == null && string.IsNullOrEmpty(textOverride))
        {
            var dialogText = Resources.Load<TextAsset>("Dialog/" + Localization.currentLanguage.ToString());
            if(dialogText == null)
                return;
            string[] dialogues = dialogText.text.Split ('\n');
            List<string> speechText = new List<string>();
            for (int i = 0; i < dialogues.Length; i++) {
                string[] dialog = dialogues[i].Split('|');
                int odds = int.Parse( dialog[ 1 ]);
                for(int j = 0; j < odds; j++)
                    speechText.Add(dialog[0]);
            }
            speechStrings = speechText.ToArray();
        }
        RectTransform speechRect = (RectTransform)speechBubble.transform;

        // Viewport coordinates run 0 to 1, so x = vx*w - w/2 centres them on the canvas; with
        // width 1080 and vx 0.75 this gives 810 - 540 = 270.
        Vector3 viewport_position = Camera.main.WorldToViewportPoint(transform.position);

        RectTransform canvas_rect = GetComponent<RectTransform>();

        Vector2 canvasPos = new Vector2(
            ((viewport_position.x * canvas_rect.sizeDelta.x) - (canvas_rect.sizeDelta.x * 0.5f)),
            ((viewport_position.y * canvas_rect.sizeDelta.y) - (canvas_rect.sizeDelta.y * 0.5f)));

        speechRect.anchoredPosition =  canvasPos + speechBubbleOffset;
        speechBubble.gameObject.SetActive( true );

        // Random lines are upper-cased, while an override is used exactly as given.
        string speech = string.IsNullOrEmpty(textOverride) ? speechStrings[ UnityEngine.Random.Range( 0, speechStrings.Length ) ].ToUpper() : textOverride;

        speechBubble.GetComponentInChildren<Text>().text = speech;
        // The bubble follows the transform every frame until it is hidden, the transform is
        // destroyed or the bubble is shown again, and then the loop returns false.
        int bubbleId = ++speechBubbleId;
        ThreadedDelegate.ExecuteUpdateLoop(()=>
            {

                if(speechBubble.activeSelf && transform && bubbleId == speechBubbleId)
                {
                    viewport_position = Camera.main.WorldToViewportPoint(transform.position);

                    canvasPos = new Vector2(
                        ((viewport_position.x * canvas_rect.sizeDelta.x) - (canvas_rect.sizeDelta.x * 0.5f)),
                        ((viewport_position.y * canvas_rect.sizeDelta.y) - (canvas_rect.sizeDelta.y * 0.5f)));

                    speechRect.anchoredPosition =  canvasPos + speechBubbleOffset;
                    return true;
                }
                return false;
            });
    }

    private int currentColor = 0;
    private int speechBubbleId = 0;
    PerformanceScaler performanceScaler;
	/// <summary>
	/// Setting Instance here makes it available before any Start, and InvokeRepeating with delay 0
	/// cycles colours from the first frame.
	/// </summary>
	void Awake () 
    {
		Instance = this;
        Game.Subscribe( Game.MessageType.PostScore , OnPostScore );
        InvokeRepeating("ChangeColor", 0f, colorChangeSpeed);
        fpsText.enabled = false;
	}
	
	void Start ()
    {
        PopupDialog.SetActive( false );
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Escape is only acted on from these four menus; elsewhere it is ignored.
        if(Input.GetKeyUp(KeyCode.Escape))
            switch(CurrentMenu)
            {
                case Menus.Leaderboard:
                case Menus.Credits:
                case Menus.GameOver:
                case Menus.Debug:
                    ShowMenu(Menus.Main);
                    break;
            }
	}

    void ChangeColor()
    {
        // Wraps back to 0 at the end, so the colours cycle in order.
        currentColor++;
        if(currentColor >= flashingColors.Length)
            currentColor = 0;
    }

    void OnPostScore( Game.GameMessage msg )
    {
        // When logged in, the best score is posted to the Graph API path /me/scores with the
        // access token; the request result is not inspected.
        if (FB.IsLoggedIn)
        {
            Dictionary<string,string> query = new Dictionary<string, string>()
                {{"access_token", FB.AccessToken},{"score", Game.bestScore.ToString()}
            };

            FB.API("/me/scores/" , Facebook.HttpMethod.POST, null, query);
        }

        // The leaderboard post happens only for a player with a non-empty name.
        if(!string.IsNullOrEmpty(Game.playerData.name) )
            Game.PostLeaderboardScore(
                result=>
                {

                },
                error=>
                {
                    
                });
    }
}
