/*
 * Game-over screen. Show fills the score and bonus texts, broadcasts PostScore, listens for
 * Facebook logins while visible, counts the earned currency up, leaves an online room and sets up
 * the ad and rate buttons. Each share button runs UploadPNG, which captures the screen to a file,
 * uploads it through Game.UploadImage and hands the resulting URL to a platform-specific share
 * step; a successful URL is reused for later shares until the next Show. Rewarded ads are tracked
 * by a two-stage handler chain on Game.Instance.OnAdStateChanged.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.IO;
using System;
using System.Collections.Generic;

public class Menu_GameOver : Menu
{
    public Text replayButtonText, scoreHeader, scoreText, flipBonusText, nearMissBonusText, highScoreText;
    public Button retryButton;
    public GameObject rateButton, removeAdsButton, watchAdButton;
    public Text doubleCurrency;

    private string photoPath;
    private string screenShotUrl;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Show()
    {
        base.Show();

        // Clearing the cached URL makes the first share after each game-over take and upload a new
        // screenshot.
        screenShotUrl = string.Empty;
        photoPath = Application.persistentDataPath + "/share.png";
        // Killing tweens without completing them stops an unfinished Hide fade from running
        // base.Hide after this Show.
        DOTween.Kill(GetComponent<CanvasGroup>( ), false);
        GetComponent<CanvasGroup>().DOFade(1f, .25f);
        string bonusFormatStr = ": {0}";
        string flipBonusKey = Localization.FLIP_BONUS;
        // The label's last character is replaced by ": {0}", so a label "ABC." becomes "ABC: {0}";
        // the high-score label keeps all its characters.
        flipBonusKey = string.Concat(flipBonusKey.Remove(flipBonusKey.Length - 1, 1), bonusFormatStr);

        string nearMissKey = Localization.NEAR_MISS;
        nearMissKey = string.Concat(nearMissKey.Remove(nearMissKey.Length - 1, 1), bonusFormatStr);

        string highscoreKey = Localization.HIGH_SCORE;
        highscoreKey += bonusFormatStr;
        // Bonuses display as 20 per flip and 5 per near miss, so 3 flips show 60.
        flipBonusText.text = string.Format(flipBonusKey, Game.flips * 20);
        nearMissBonusText.text = string.Format(nearMissKey, Game.nearMiss * 5);
        highScoreText.text = string.Format(highscoreKey, Game.bestScore);

        Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.PostScore){message = Game.bestScore});

        // Paired with the UnSubscribe in Hide, so logins only count while this screen is up.
        Game.Subscribe(Game.MessageType.FacebookLoginSuccess, OnFacebookLoginSuccess);

		scoreText.text = Game.score.ToString();

        // Counts from 0 up to the score over one second.
        DOTween.To(()=> 0, x=> doubleCurrency.text = string.Format("+{0}", x), Game.score, 1f).SetEase(Ease.InOutCirc);

        if(!PhotonNetwork.offlineMode)
        {
            PhotonNetwork.LeaveRoom();
        }
        // Remove-ads appears only if not purchased; the rate button starts hidden and is revealed
        // later by a purchase or a finished ad.
        bool showAdsButton = true;
        if(Game.HasPurchasedItem("com.torlanex.wonkyship.disableads"))
        {
            showAdsButton = false;
        }
        removeAdsButton.SetActive(showAdsButton);
        watchAdButton.SetActive(true);
        rateButton.SetActive(false);
        if(showAdsButton)
            removeAdsButton.GetComponentInChildren<Text>().text = string.Format(Localization.REMOVE_ADS, Game.GetItemCost("com.torlanex.wonkyship.disableads"));
    }

    public override void Hide()
    {
        Game.UnSubscribe(Game.MessageType.FacebookLoginSuccess, OnFacebookLoginSuccess);
        DOTween.Kill(GetComponent<CanvasGroup>( ), false);
        // base.Hide runs only after this fade completes, so the menu stays interactive during the
        // fade.
        GetComponent<CanvasGroup>().DOFade(0f, .25f).OnComplete( base.Hide );
    }
    

    public void ShareScoreTwitter()
    {
        StartCoroutine(UploadPNG("twitter", (url)=>
            {
                Application.OpenURL(string.Format("https://twitter.com/intent/tweet?text={0}&url={1}&related={2}&via={3}&hashtags={4}", 
                WWW.EscapeURL(string.Format(Localization.FB_SHARE_SCORE, Game.score)), WWW.EscapeURL(url), "TorlaNex", "TorlaNex", "wonkyship" ));
            }));
    }

    public void ShareScoreFacebook()
    {
        StartCoroutine(UploadPNG("facebook", (url)=>
            {
                string description = string.Format(Localization.FB_SHARE_SCORE, Game.score);
                // Input is re-enabled whatever the feed result before the result is logged.
                Facebook.FacebookDelegate postResult = (resultFB)=>
                {
                    eventSystem.enabled = true;
                    OnShareScore(resultFB);
                };

                FB.Feed(
                    toId: string.Empty,
                    link: Game.AppStoreShareUrl,
                    linkName: Localization.WONKY_SHIP,
                    linkCaption: description,
                    linkDescription: string.Empty,
                    picture: url,
                    mediaSource: string.Empty,
                    actionName: string.Empty,
                    actionLink: string.Empty,
                    reference: string.Empty,
                    properties: null,
                    callback: postResult);
            }));
    }

    public void ShareScoreGoogle()
    {
        StartCoroutine(UploadPNG("google", (url)=>
            {
                Application.OpenURL(string.Format(
                    "https://plus.google.com/share?url={0}", WWW.EscapeURL(url)));
            }));
    }

    public void RateGameClick()
    {
        Application.OpenURL(Game.AppStorePage);
        UniversalAnalytics.LogEvent("Social", "Rate Game", Application.platform.ToString(), 0);
    }

    public void RemoveAdsClick()
    {
        if(Game.HasPurchasedItem("com.torlanex.wonkyship.disableads"))
        {
            return;
        }

        // When completed, the remove-ads button hides and the rate button shows only if the
        // watch-ad button is still visible.
        Game.InitializePurchase("com.torlanex.wonkyship.disableads",(completed,error)=>
        {
            rateButton.SetActive(completed && watchAdButton.activeSelf);
            removeAdsButton.SetActive(!completed);
        });
    }

    public void WatchAdsClick()
    {
        // The handler is subscribed before the ad is requested so the Showing state is not missed.
        Game.Instance.OnAdStateChanged += OnGetRewardedAd;
        
        Game.Instance.ShowAdvertisement(0, true);
    }

    public void Retry()
    {
        // Online play disconnects, returns to Main and starts multiplayer again from there;
        // offline play goes straight to the HUD.
        if(!PhotonNetwork.offlineMode)
        {
            PhotonNetwork.Disconnect();
            MenuManager.Instance.ShowMenu(MenuManager.Menus.Main);
            GameObject.FindObjectOfType<Menu_Main>().OnClickMultiplayer();
        }
        else
            MenuManager.Instance.ShowMenu(MenuManager.Menus.HUD);
    }
    
    IEnumerator UploadPNG(string platform, Action<string> onUploadComplete)
    {
        // An earlier upload URL is used again, and no new screenshot is taken or uploaded.
        if(!string.IsNullOrEmpty(screenShotUrl))
        {
            onUploadComplete(screenShotUrl);
            MenuManager.Instance.ShowPopup(Localization.COMPLETE,Localization.UPLOADING);
            yield break;
        }
        // We should only read the screen buffer after rendering is complete
        yield return new WaitForEndOfFrame();

        // Create a texture the size of the screen, RGB24 format  
        Texture2D snap = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

        snap.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        snap.Apply();
        
        byte[] screenshot = snap.EncodeToPNG();
        // The same file is overwritten on every capture, and UploadAndShare reads it back.
        File.WriteAllBytes(photoPath, screenshot);
        Destroy(snap);
        MenuManager.Instance.ShowPopup(Localization.UPLOAD_PLEASE_WAIT.ToUpper(),Localization.UPLOADING.ToUpper());
        UniversalAnalytics.LogEvent("Social", "Share Score", platform, 0);

        switch(platform)
        {
            case "facebook":
                // On a login error nothing is uploaded and onUploadComplete is never called.
                if(!FB.IsLoggedIn)
                    MenuManager.Instance.LoginToFacebook(result=>
                    {
                        if(string.IsNullOrEmpty(result.Error))
                            UploadAndShare(onUploadComplete);
                    });
                else
                    UploadAndShare(onUploadComplete);

                break;
            // Twitter falls through to the Google case and shares the same upload path.
            case "twitter":
                
            case "google":
                UploadAndShare(onUploadComplete);
                
                break;
        }
    }

    void UploadAndShare(Action<string> onUploadComplete)
    {
        var pic = File.ReadAllBytes(photoPath);

        Game.UploadImage(Game.playerData.name, pic, result=>
        {
            // The response is stripped of whitespace and then quotes, so "\"abc\"\n" becomes abc.
            result = result.Trim().Trim('"');
            Logger.Log("Uploaded " + pic.Length + " bytes to " + result);

            screenShotUrl = result;    //save photo to be used on reupload
            onUploadComplete(result);
            MenuManager.Instance.ShowPopup(Localization.COMPLETE,Localization.UPLOADING);
        }, error=>
        {
            // On failure the app icon URL is passed on so the share still goes ahead;
            // screenShotUrl stays empty, so the next share retries the upload.
            onUploadComplete(Game.AppIconUrl);
            MenuManager.Instance.ShowPopup(Localization.FB_SHARE_FAIL,"ERROR!");
        });
    }

    void OnFacebookLoginSuccess(Game.GameMessage msg)
    {
        // Best score is raised before the broadcast so the post after login sends the new best.
        if(Game.score > Game.bestScore)
        {
            Game.bestScore = Game.score;
        }
        Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.PostScore){message = Game.bestScore});
    }

    void OnShareScore(FBResult result)
    {
        if(string.IsNullOrEmpty(result.Error))
        {
            UniversalAnalytics.LogEvent("Social", "Share Score Success", "facebook", 0);
        }
        else
        {
            UniversalAnalytics.LogEvent("Social", "Share Score Cancelled", "facebook", 0);
            Logger.LogError(result.Error);
        }
    }

    void OnGetRewardedAd(Game.AdState state)
    {
        // Showing swaps this handler for OnAdStateFinished; reaching Finished without Showing just
        // unsubscribes.
        switch(state)
        {
            case Game.AdState.Showing:
                Game.Instance.OnAdStateChanged += OnAdStateFinished;
                Game.Instance.OnAdStateChanged -= OnGetRewardedAd;
                break;
            case Game.AdState.Finished:
                Game.Instance.OnAdStateChanged -= OnGetRewardedAd;
                break;
        }
    }

    void OnAdStateFinished(Game.AdState state)
    {
        if(state == Game.AdState.Finished)
        {
            Game.Instance.OnAdStateChanged -= OnAdStateFinished;
            // After a finished ad, the rate button appears only when the remove-ads button is
            // hidden.
            watchAdButton.SetActive(false);
            rateButton.SetActive(!removeAdsButton.activeSelf);
        }
    }
}
