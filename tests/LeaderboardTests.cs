/*
 * Tests of the leaderboard menu against the local API server on port 43963. Rival players are
 * posted straight to that server, while the local player goes through the menu: ValidateInput
 * registers a name, SetLeaderboard switches tabs and SetPage moves between pages. Results are read
 * from the row texts, the rank label and the popup's message, and some tests stop the server or
 * move its clock to reach the failure paths.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests : GameTest
{
    /// <summary>
    /// xUnit builds a fresh instance per test, so each test starts with the server running and
    /// empty.
    /// </summary>
    public LeaderboardTests()
    {
        ApiServer.Start();
        ApiServer.Clear();
    }

    /// <summary>
    /// Several tests stop the server midway; it is started again before the base teardown.
    /// </summary>
    public override void Dispose()
    {
        ApiServer.Start();
        base.Dispose();
    }

    static readonly HttpClient http = new HttpClient();

    /// <summary>Another device registers a name and posts a score.</summary>
    static void OtherPlayer(string name, int score)
    {
        // There is no escaping, so names must not hold quotes; the closing brace is left off so
        // one prefix serves both bodies, e.g. ZED with 50 posts {"name":"ZED","device":"other"}
        // and then the same with ,"score":50 added.
        string user = "{\"name\":\"" + name + "\",\"device\":\"other\"";
        // Each post blocks on Result, and EnsureSuccessStatusCode throws on a failed status, so a
        // refused setup fails here rather than at a later assertion.
        http.PostAsync("http://localhost:43963/api/users", new StringContent(user + "}", Encoding.UTF8)).Result.EnsureSuccessStatusCode();
        http.PostAsync("http://localhost:43963/api/scores", new StringContent(user + ",\"score\":" + score + "}", Encoding.UTF8)).Result.EnsureSuccessStatusCode();
    }

    static Menu_Leaderboard Open()
    {
        ToMainMenu();
        Menus.ShowMenu(MenuManager.Menus.Leaderboard);
        return Find<Menu_Leaderboard>();
    }

    /// <summary>
    /// A filled row reads like "1. ACE 70"; an empty one is a lone space, hence the Trim in
    /// callers.
    /// </summary>
    static string Row(Menu_Leaderboard board, int i) { return board.items[i].playerName.text + " " + board.items[i].score.text; }
    /// <summary>
    /// Null while the dialog is hidden; otherwise the second active Text under it, which holds the
    /// message.
    /// </summary>
    static string Popup() { return Menus.PopupDialog.activeSelf ? Menus.PopupDialog.GetComponentsInChildren<Text>()[1].text : null; }

    [Fact]
    public void AnUnnamedPlayerIsAskedForANameOnTheWeeklyTab()
    {
        OtherPlayer("ZED", 50);
        Menu_Leaderboard board = Open();
        Assert.False(board.leaderboards[0].interactable);
        Assert.True(board.nameInput.gameObject.activeSelf);
        Assert.Equal(0f, board.leadersCanvas.alpha);

        board.ValidateInput(string.Empty);
        Assert.Same(board.nameInput.gameObject, EventSystem.current.currentSelectedGameObject);
        board.InputToUpper("ace");
        Assert.Equal("ACE", board.nameInput.text);
    }

    [Fact]
    public void ANewNameIsRegisteredAndItsBestScorePosted()
    {
        OtherPlayer("ZED", 50);
        Game.bestScore = 70;
        Menu_Leaderboard board = Open();
        // " ace " becomes "ACE"; its best of 70 beats ZED's 50, so only two rows fill and there is
        // no next page.
        board.ValidateInput(" ace ");

        Assert.Equal("ACE", Game.playerData.name);
        Assert.Equal("RANK: 1", board.currentRank.text);
        Assert.Equal("1. ACE 70", Row(board, 0));
        Assert.Equal("2. ZED 50", Row(board, 1));
        Assert.Equal(string.Empty, Row(board, 2).Trim());
        Assert.False(board.nextPageButton.gameObject.activeSelf);

        board.SetLeaderboard(1);
        Assert.Equal("RANK: 1", board.currentRank.text);
    }

    [Fact]
    public void BadWordsAndTakenNamesAreRefused()
    {
        OtherPlayer("ZED", 50);
        Menu_Leaderboard board = Open();
        board.ValidateInput("Shit");
        Assert.Equal("YOU CANNOT USE THAT NAME", Popup());
        Assert.Equal(string.Empty, board.nameInput.text);

        // Though ZED was registered in capitals from another device, "zed" is taken, and neither
        // refusal stores a name.
        board.ValidateInput("zed");
        Assert.Equal("THAT NAME IS ALREADY TAKEN", Popup());
        Assert.True(string.IsNullOrEmpty(Game.playerData.name));
        Assert.True(board.nameInput.interactable);
    }

    [Fact]
    public void ANamedPlayersBoardOutlastsAServerRestart()
    {
        Game.bestScore = 420;
        Open().ValidateInput("ACE");
        // The rows read after the restart and Load come from the server's stored data, not the
        // menu's earlier state.
        ApiServer.Stop();
        ApiServer.Start();
        Load();
        Menu_Leaderboard board = Open();
        board.SetLeaderboard(1);
        Assert.Equal("1. ACE 420", Row(board, 0));
        Assert.Equal("RANK: 1", board.currentRank.text);
    }

    [Fact]
    public void ThisDevicesOwnNameAuthenticatesAgain()
    {
        Menu_Leaderboard board = Open();
        board.ValidateInput("ACE");
        Find<Menu_Debug>().DeleteData();
        board.SetLeaderboard(1);
        board.ValidateInput("ACE");
        Assert.Equal("ACE", Game.playerData.name);
        Assert.Equal("RANK: 1", board.currentRank.text);
        Assert.Null(Popup());
    }

    [Fact]
    public void ASilentServerFailsTheAccount()
    {
        Menu_Leaderboard board = Open();
        ApiServer.Stop();
        board.ValidateInput("ACE");
        Assert.Equal("COULD NOT CREATE ACCOUNT", Popup());
        Assert.True(string.IsNullOrEmpty(Game.playerData.name));
    }

    [Fact]
    public void PagesRunAcrossRanksWithinTheirBounds()
    {
        // P01 to P24 score 999 down to 976; ACE, with no best set, posts 0 and is 25th.
        for (int i = 1; i <= 24; i++)
            OtherPlayer("P" + i.ToString("00"), 1000 - i);
        Menu_Leaderboard board = Open();
        board.ValidateInput("ACE");
        board.SetLeaderboard(1);
        Assert.Equal("1. P01 999", Row(board, 0));
        Assert.Equal("RANK: 25", board.currentRank.text);
        Assert.False(board.previousPageButton.gameObject.activeSelf);

        // Pages hold ten rows: a step back from the first is ignored, page two opens at rank 11
        // (P11, 1000 - 11 = 989), page three ends with rank 25 in row 4, and one step further
        // shows the failure text.
        board.SetPage(-1);
        Assert.Equal("1. P01 999", Row(board, 0));
        board.SetPage(1);
        Assert.Equal("11. P11 989", Row(board, 0));
        Assert.True(board.nextPageButton.gameObject.activeSelf);
        board.SetPage(1);
        Assert.Equal("25. ACE 0", Row(board, 4));
        Assert.False(board.nextPageButton.gameObject.activeSelf);
        board.SetPage(1);
        Assert.Equal(Localization.LEADERBOARD_FAILED, Row(board, 0).Trim());

        // SetPage takes a relative step; OnClickCurrentRank jumps back to the page holding the
        // player's rank.
        board.SetPage(-3);
        board.OnClickCurrentRank();
        Assert.Equal("25. ACE 0", Row(board, 4));
    }

    [Fact]
    public void APlayerWithoutAScoreHasNoRank()
    {
        Menu_Leaderboard board = Open();
        Profile(data => data.name = "NOBODY");
        board.SetLeaderboard(1);
        Assert.Equal("RANK: ERROR", board.currentRank.text);
        Assert.Equal(Localization.LEADERBOARD_FAILED, Row(board, 0).Trim());
    }

    [Fact]
    public void TheBestScoreIsPostedAtGameOverAndWeeklyKeepsThisWeek()
    {
        Open().ValidateInput("ACE");
        Menus.ShowMenu(MenuManager.Menus.Main);
        StartRound();
        Run(1f);
        Die();
        int best = Game.bestScore;

        // Eight days on, the posted score lies outside the current week, so the weekly tab shown
        // first is empty while tab 1 keeps it.
        ApiServer.now = () => DateTime.UtcNow.AddDays(8);
        Menus.ShowMenu(MenuManager.Menus.Leaderboard);
        Menu_Leaderboard board = Find<Menu_Leaderboard>();
        Assert.Equal(Localization.LEADERBOARD_FAILED, Row(board, 0).Trim());
        board.SetLeaderboard(1);
        Assert.Equal("1. ACE " + best, Row(board, 0));
    }

    [Fact]
    public void TheFriendsTabNeedsAFacebookLogin()
    {
        Menu_Leaderboard board = Open();
        board.SetLeaderboard(2);
        Assert.True(board.fbLogin.activeSelf);

        // A failed login keeps the panel up and leaves the EventSystem enabled, so UI input is not
        // left blocked.
        FB.loginFails = true;
        board.LoginToFacebook();
        Assert.True(board.fbLogin.activeSelf);
        Assert.True(EventSystem.current.enabled);

        FB.loginFails = false;
        Game.bestScore = 42;
        board.LoginToFacebook();
        Assert.False(board.fbLogin.activeSelf);
        Assert.Equal(string.Empty, Row(board, 0).Trim());

        // The next PostScore also reaches Facebook.
        Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.PostScore));
        board.SetLeaderboard(2);
        Assert.Equal("1. LOCAL PILOT 42", Row(board, 0));
    }

    [Fact]
    public void SharingTheGameLogsInFirst()
    {
        ToMainMenu();
        Find<Menu_Main>().OnFacebookShare();
        Assert.True(FB.IsLoggedIn);
        Assert.Contains(logs, l => l.StartsWith("Facebook feed: Wonky Ship | I'm flying"));
        Assert.True(EventSystem.current.enabled);
        Find<Menu_Leaderboard>().ChallengeFriend();
        Assert.Contains(logs, l => l.Contains("challenge_brag=1"));
    }

    [Fact]
    public void ASharedScoreUploadsTheScreenOnceAndFallsBackToTheIcon()
    {
        StartRound();
        Die();
        Menu_GameOver gameOver = Find<Menu_GameOver>();
        // The Twitter share uploads the screen to /api/images/ and saves share.png, and the tweet
        // link carries the upload's URL.
        gameOver.ShareScoreTwitter();
        Run(0.1f);
        string url = logs.Single(l => l.StartsWith("OpenURL https://twitter.com/intent/tweet"));
        Assert.Contains("url=http%3A%2F%2Flocalhost%3A43963%2Fapi%2Fimages%2F", url);
        Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/share.png"));

        gameOver.ShareScoreFacebook();
        // The Facebook share reuses that upload: the last " | " part of its log, escaped, is
        // inside the tweet URL, and a later run adds no second feed entry.
        Assert.Contains(logs, l => l.StartsWith("Facebook feed") && l.EndsWith(".png") && url.Contains(Uri.EscapeDataString(l.Split(" | ").Last())));
        Run(0.1f);
        Assert.Single(logs, l => l.StartsWith("Facebook feed"));

        ApiServer.Stop();
        Load();
        StartRound();
        Die();
        // With the server down, Google sharing falls back to the app icon URL and shows SHARING
        // FAILED.
        Find<Menu_GameOver>().ShareScoreGoogle();
        Run(0.1f);
        Assert.Contains("OpenURL https://plus.google.com/share?url=" + WWW.EscapeURL(Game.AppIconUrl), logs);
        Assert.Equal("SHARING FAILED", Popup());

        Find<Menu_GameOver>().RateGameClick();
        Assert.Contains("OpenURL " + Game.AppStorePage, logs);
    }
}
