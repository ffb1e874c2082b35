/*
 * Checks localization, language choice and switching, credits, the audio and invert toggles, the
 * speech bubble, popups, the keychain screen, the ThreadedDelegate scheduler and threaded jobs,
 * the Logger, and network transform smoothing. Each test drives the scene through GameTest helpers
 * such as ToMainMenu, Load, Run, Find and Profile. It then asserts on component state or on the
 * shared logs list. The culture test changes process-wide culture and restores the UI culture in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : GameTest
{
    [Fact]
    public void EveryLanguageHasEveryKeyItsPlaceholdersAndItsDialog()
    {
        // Dialog files sit under Resources next to the test binaries, one per language, each named
        // after its enum value.
        string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        foreach (Localization.Languages language in Enum.GetValues(typeof(Localization.Languages)))
        {
            Localization.InitializeLanguage(language);
            foreach (Localization.Keys key in Enum.GetValues(typeof(Localization.Keys)))
            {
                string text = Localization.GetString(key);
                // Only these four keys take a format argument. The check runs both ways: a
                // placeholder missing from one of them, or present in any other key, fails with
                // the language and key as the message.
                bool placeholder = key == Localization.Keys.REMOVE_ADS || key == Localization.Keys.RANK
                    || key == Localization.Keys.WINNER || key == Localization.Keys.FB_SHARE_SCORE;
                Assert.True(text.Length > 0 && placeholder == text.Contains("{0}"), language + " " + key);
            }
            // The two bonus strings must end in an ASCII or a full-width exclamation mark, so CJK
            // punctuation passes.
            Assert.Matches("[!！]$", Localization.FLIP_BONUS);
            Assert.Matches("[!！]$", Localization.NEAR_MISS);

            string dialog = File.ReadAllText(Path.Combine(folder, "Dialog", language + ".txt"));
            // Every line needs a second '|' field that parses as a positive integer. A line
            // without '|' or with a non-number there throws inside the lambda and fails the test,
            // and so does an empty trailing line.
            Assert.All(dialog.Split('\n'), line => Assert.True(int.Parse(line.Split('|')[1]) > 0));
        }
        // No language load in the loop above may log a parse error.
        Assert.DoesNotContain(logs, l => l.StartsWith("Error parsing"));
        // A raw integer passed to GetString gets no fallback text; the lookup must throw.
        Assert.Throws<KeyNotFoundException>(() => Localization.GetString(1));
    }

    [Fact]
    public void TheDeviceLanguagePicksTheStartLanguage()
    {
        // Saved so the finally block can put the UI culture back for later tests.
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            // With formatting set to German, 2500 would print as "2.500"; the expected "2,500"
            // below shows that the coin label ignores CurrentCulture.
            CultureInfo.CurrentUICulture = CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // Profile seeds the saved data that the following Load reads.
            Profile(data => data.currency = 2500);
            Load();
            ToMainMenu();
            Assert.Equal(Localization.Languages.German, Localization.currentLanguage);
            Assert.Equal("SPIELEN", Find<Menu_Main>().playButtonLayout.GetComponentInChildren<Text>().text);
            // The scripts' numbers keep the engine's invariant format.
            Assert.Equal("2,500", Menus.gameLogo.GetComponentInChildren<Text>().text);

            // Only the UI culture changes here, and reloading with Dutch must end up in English.
            CultureInfo.CurrentUICulture = new CultureInfo("nl-NL");
            Load();
            Assert.Equal(Localization.Languages.English, Localization.currentLanguage);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void NextLanguageRelabelsTheSceneAndWraps()
    {
        ToMainMenu();
        Menus.ShowMenu(MenuManager.Menus.Debug);
        Menu_Debug debug = Find<Menu_Debug>();
        Text play = Find<Menu_Main>().playButtonLayout.GetComponentInChildren<Text>();
        // The first LocalizedFont's Text shows that the font size also changes on components other
        // than the menu labels.
        Text support = Find<LocalizedFont>().GetComponent<Text>();

        // NextLanguage steps through Languages in order from English: one step reaches French,
        // three more reach Japanese, six more reach TraditionalChinese, and the next wraps to
        // English.
        debug.NextLanguage();
        Assert.Equal("French", debug.languageText.text);
        Assert.Equal("JOUER", play.text);
        for (int i = 0; i < 3; i++)
            debug.NextLanguage();
        Assert.Equal("Japanese", debug.languageText.text);
        // For Japanese, the play label grows to 48 and the LocalizedFont text becomes 30, and both
        // use the font named CJK.
        Assert.Equal(48, play.fontSize);
        Assert.Equal(30, support.fontSize);
        Assert.Equal("CJK", play.font.name);

        for (int i = 0; i < 6; i++)
            debug.NextLanguage();
        Assert.Equal("TraditionalChinese", debug.languageText.text);
        debug.NextLanguage();
        Assert.Equal("English", debug.languageText.text);
        Assert.Equal("PLAY", play.text);
        // Back in English, the size returns to 40 and the font is cleared to null, so each switch
        // replaces the CJK settings rather than stacking on them.
        Assert.Equal(40, play.fontSize);
        Assert.Null(play.font);
    }

    [Fact]
    public void CreditsSlideInOpenAddressesAndGoBack()
    {
        ToMainMenu();
        Find<Menu_Main>().OnCreditsClick();
        Menus.ShowMenu(MenuManager.Menus.Credits);
        // After 0.5 s the credits panel has slid to y = -250 and its first image is fully opaque.
        Run(0.5f);
        Menu_Credits credits = Find<Menu_Credits>();
        Assert.Equal(-250f, ((RectTransform)credits.transform).anchoredPosition.y, 1);
        Assert.Equal(1f, credits.image1.color.a);

        // OnOpenUrl hands the address to the engine's OpenURL, which appears in logs.
        credits.OnOpenUrl("http://www.wonkyship.example/credits");
        Assert.Contains("OpenURL http://www.wonkyship.example/credits", logs);
        // Escape returns to Main, and the panel slides back down to y = -405.
        PressEscape(0.5f);
        Assert.Equal(MenuManager.Menus.Main, Menus.CurrentMenu);
        Assert.Equal(-405f, ((RectTransform)credits.transform).anchoredPosition.y, 1);
    }

    [Fact]
    public void TheAudioToggleIsSavedAndSilencesTheMenusAndInvertTurnsItsButton()
    {
        ToMainMenu();
        Menu_Main main = Find<Menu_Main>();
        AudioSource audio = Menus.GetComponent<AudioSource>();
        // Turning audio off has three effects: PlaySound plays nothing, the "audio" preference is
        // saved as 0, and the button dims to alpha 0.5.
        main.OnAudioToggle(false);
        Menus.PlaySound(main.countDownAudio);
        Assert.Equal(0, audio.playCount);
        Assert.Equal(0, PlayerPrefs.GetInt("audio", 1));
        Assert.Equal(0.5f, main.audioButton.image.color.a);

        // The reload reads the saved 0 and starts with the menu AudioSource disabled.
        Load();
        ToMainMenu();
        Assert.False(Menus.GetComponent<AudioSource>().enabled);
        Find<Menu_Main>().OnAudioToggle(true);
        Menus.PlaySound(main.countDownAudio);
        Assert.Equal(1, Menus.GetComponent<AudioSource>().playCount);

        Find<Menu_Main>().OnInvertControlsClick();
        // A y component of 1 in the rotation quaternion means the button has turned 180 degrees
        // about y within 0.6 s.
        Run(0.6f);
        Assert.True(Game.Instance.controlsInverted);
        Assert.Equal(1f, Math.Abs(Find<Menu_Main>().invertControlsButton.transform.rotation.y), 2);
    }

    [Fact]
    public void TheSpeechBubbleFollowsTheArrivedShipUntilHidden()
    {
        ToMainMenu();
        Find<Menu_Main>().OnClickSinglePlayer();
        Run(0.6f);
        GameObject bubble = Menus.speechBubble;
        // The expected bubble texts are the first '|' field of each English dialog line,
        // upper-cased.
        string[] lines = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Dialog/English.txt"))
            .Split('\n').Select(l => l.Split('|')[0].ToUpper()).ToArray();
        Assert.True(bubble.activeSelf);
        Assert.Contains(bubble.GetComponentInChildren<Text>().text, lines);

        RectTransform rect = (RectTransform)bubble.transform;
        Vector2 at = rect.anchoredPosition;
        Game.myShip.transform.position += new Vector3(2, 0);
        Run(0.02f);
        // Moving the ship 2 world units right must move the bubble 2 * 720 / 11.25 = 128 anchored
        // units right.
        Assert.Equal(at.x + 2 * 720 / 11.25f, rect.anchoredPosition.x, 1);

        bubble.SetActive(false);
        Run(0.02f);
        bubble.SetActive(true);
        Game.myShip.transform.position += new Vector3(2, 0);
        Run(0.02f);
        // Once hidden, the bubble stops following. Reactivating it with SetActive alone leaves it
        // at at.x + 128, even though the ship has moved 2 more units.
        Assert.Equal(at.x + 2 * 720 / 11.25f, rect.anchoredPosition.x, 1);

        // Shown again for another transform, it follows that one alone.
        Transform first = new GameObject("First").transform;
        // If First were still followed, the bubble would sit 128 units right of at.x.
        first.position = new Vector3(2, 0);
        Menus.ShowSpeechBubble(first, "HI");
        Menus.ShowSpeechBubble(new GameObject("Second").transform, "HI");
        Run(0.02f);
        Assert.Equal(at.x, rect.anchoredPosition.x, 1);
    }

    [Fact]
    public void APopupShowsItsHeaderAndBodyInCapitalsAndCloses()
    {
        // A one-argument popup gets the header ERROR, and both header and body are upper-cased.
        Menus.ShowPopup("Body text");
        Text[] texts = Menus.PopupDialog.GetComponentsInChildren<Text>();
        Assert.Equal("ERROR", texts[0].text);
        Assert.Equal("BODY TEXT", texts[1].text);
        // The Text array taken from the first popup still shows the new header, so the same popup
        // objects are reused.
        Menus.ShowPopup("b", "Done");
        Assert.Equal("DONE", texts[0].text);

        // The first Button under the popup closes it.
        Menus.PopupDialog.GetComponentInChildren<Button>().onClick.Invoke();
        Assert.False(Menus.PopupDialog.activeSelf);
    }

    [Fact]
    public void TheKeychainScreenStoresReadsAndResets()
    {
        // Field 0 takes the user id and field 1 the uuid. Set stores them and Get logs what was
        // read back.
        GUILayout.Type(0, "ace");
        GUILayout.Type(1, "secret");
        GUILayout.Click("Set");
        Run(0.02f);
        GUILayout.Click("Get");
        Run(0.02f);
        Assert.Contains("userId: ace, uuid: secret", logs);
        Assert.Contains("[secret]", GUILayout.lastPass);

        // After Reset, both values read back as empty strings.
        GUILayout.Click("Reset");
        Run(0.02f);
        GUILayout.Click("Get");
        Run(0.02f);
        Assert.Contains("userId: , uuid: ", logs);
    }

    [Fact]
    public void TheSchedulerRunsDelayedNextFrameAndLoopCalls()
    {
        var calls = new List<string>();
        // Nothing runs when the calls are scheduled. The cancelled delayed call must never run.
        ThreadedDelegate.ExecuteDelayed(0.5f, () => calls.Add("delayed"));
        ThreadedDelegate.ExecuteDelayed(0.5f, () => calls.Add("cancelled")).Cancel();
        ThreadedDelegate.CancelableRoutine next = ThreadedDelegate.ExecuteNextFrame(() => calls.Add("next"));
        ThreadedDelegate.ExecuteAfterRoutine(next.routine, () => calls.Add("after"));
        int updates = 0, fixedUpdates = 0, lateUpdates = 0;
        // A loop repeats while its delegate returns true. ++updates < 3 is false on the third
        // call, so updates ends at 3; the fixed and late loops end at 4 and 5 the same way.
        ThreadedDelegate.ExecuteUpdateLoop(() => ++updates < 3);
        ThreadedDelegate.ExecuteFixedUpdateLoop(() => ++fixedUpdates < 4);
        ThreadedDelegate.ExecuteLateUpdateLoop(() => ++lateUpdates < 5);
        int throws = 0;
        // A throwing loop runs exactly once, and its exception stops neither it from ending nor
        // the other calls.
        ThreadedDelegate.ExecuteUpdateLoop(() => { ++throws; throw new InvalidOperationException(); });

        Assert.Empty(calls);
        Run(0.2f);
        // After 0.2 s the next-frame call and the call chained after its routine have run, in that
        // order; the 0.5 s delay has not yet passed.
        Assert.Equal(new[] { "next", "after" }, calls);
        Assert.Equal(new[] { 3, 4, 5, 1 }, new[] { updates, fixedUpdates, lateUpdates, throws });
        Run(0.3f);
        // At 0.5 s in total, the delayed call runs.
        Assert.Equal(new[] { "next", "after", "delayed" }, calls);
    }

    [Fact]
    public void ThreadedJobsRunUntilStoppedOrQuit()
    {
        int runs = 0;
        // Interlocked is used because the job runs on its own thread.
        ThreadedDelegate.ThreadedJob job = ThreadedDelegate.AddThreadedJob("test-job", () => { Interlocked.Increment(ref runs); Thread.Sleep(1); });
        // Adding a job under an existing name returns the existing job and drops the new delegate.
        Assert.Same(job, ThreadedDelegate.AddThreadedJob("test-job", () => { }));
        ThreadedDelegate.ThreadedJob other = ThreadedDelegate.AddThreadedJob("test-job-2", () => Thread.Sleep(1));
        // More than two runs within 2 s shows that the job repeats.
        SpinWait.SpinUntil(() => runs > 2, 2000);
        Assert.True(runs > 2);

        ThreadedDelegate.StopThreadedJob("test-job");
        // Stopping by name ends only that job's thread.
        Assert.True(job.thread.Join(2000));
        // Quitting ends the job that was never stopped.
        Engine.Quit();
        Assert.True(other.thread.Join(2000));
    }

    [Fact]
    public void TheLoggerEchoesOnlyWithItsAndroidFlagAndOnce()
    {
        // With no Logger component present, the static calls do not reach logs.
        Logger.Log("unheard");
        Assert.DoesNotContain("unheard", logs);

        GameObject holder = new GameObject("Logger");
        // The object stays inactive while the flags are set, so the component's enable-time code
        // already sees android and releaseMode.
        holder.SetActive(false);
        Logger logger = holder.AddComponent<Logger>();
        logger.android = true;
        logger.releaseMode = true;
        holder.SetActive(true);
        Logger.LogWarning("heard");
        Logger.LogError("heard too");
        // The warning is echoed exactly once.
        Assert.Equal(1, logs.Count(l => l == "heard"));
        Assert.Contains("heard too", logs);
        Assert.False(logger.udpBroadcast);
    }

    [Fact]
    public void NetworkSmoothingFollowsItsInterpolationOption()
    {
        var rotationModel = new PhotonTransformViewRotationModel { SynchronizeEnabled = true };
        var rotation = new PhotonTransformViewRotationControl(rotationModel);
        var write = new PhotonStream(true, null);
        // Writing a 90-degree z rotation and reading it back sets the control's target.
        rotation.OnPhotonSerializeView(Quaternion.Euler(0, 0, 90), write, new PhotonMessageInfo());
        rotation.OnPhotonSerializeView(Quaternion.identity, new PhotonStream(false, write.ToArray()), new PhotonMessageInfo());
        Run(0.02f);
        // By default each call moves toward the target: 3.6 degrees from identity. Lerp lands
        // between 8 and 9 degrees, and Disabled snaps straight to 90.
        Assert.Equal(3.6f, Quaternion.Angle(Quaternion.identity, rotation.GetRotation(Quaternion.identity)), 2);
        rotationModel.InterpolateOption = PhotonTransformViewRotationModel.InterpolateOptions.Lerp;
        Assert.InRange(Quaternion.Angle(Quaternion.identity, rotation.GetRotation(Quaternion.identity)), 8f, 9f);
        rotationModel.InterpolateOption = PhotonTransformViewRotationModel.InterpolateOptions.Disabled;
        Assert.Equal(90f, Quaternion.Angle(Quaternion.identity, rotation.GetRotation(Quaternion.identity)), 2);

        var scaleModel = new PhotonTransformViewScaleModel();
        var scale = new PhotonTransformViewScaleControl(scaleModel);
        // With synchronization off, GetScale returns Vector3.one whatever the input, and the
        // received (3,3,3) is ignored.
        Assert.Equal(Vector3.one, scale.GetScale(Vector3.zero));
        scale.OnPhotonSerializeView(Vector3.one, new PhotonStream(false, new object[] { new Vector3(3, 3, 3) }), new PhotonMessageInfo());
        Assert.Equal(Vector3.one, scale.GetScale(Vector3.zero));
        scaleModel.SynchronizeEnabled = true;
        scale.OnPhotonSerializeView(Vector3.one, new PhotonStream(false, new object[] { new Vector3(3, 3, 3) }), new PhotonMessageInfo());
        scaleModel.InterpolateOption = PhotonTransformViewScaleModel.InterpolateOptions.MoveTowards;
        // With MoveTowards, the scale moves 0.02 from 1 toward 3.
        Assert.Equal(0.02f, (scale.GetScale(Vector3.one) - Vector3.one).magnitude, 4);
        scaleModel.InterpolateOption = PhotonTransformViewScaleModel.InterpolateOptions.Lerp;
        // At the default lerp speed the scale does not move. At speed 5 it reaches 1.2, which
        // equals 1 + (3 - 1) * 5 * 0.02.
        Assert.Equal(Vector3.one, scale.GetScale(Vector3.one));
        scaleModel.InterpolateLerpSpeed = 5;
        Assert.Equal(1.2f, scale.GetScale(Vector3.one).x, 3);
    }
}
