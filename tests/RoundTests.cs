/*
 * Tests of single-player rounds: Input.SetTouches, SetKey and SetAxis stand for the player, Run
 * advances game time, and StartRound and Die enter and end a run. The checks read the game state,
 * the HUD and game-over texts, the ship's Rigidbody2D and the saved profile.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests : GameTest
{
    [Fact]
    public void SinglePlayerSpawnsTheSelectedShipOnceAndShowsTheHelp()
    {
        ToMainMenu();
        Find<Menu_Main>().OnClickSinglePlayer();
        // 1.5 seconds covers the delay before a run can start; the round stays in
        // WaitingForPlayers, with the help shown, until the player gives input.
        Run(1.5f);

        Menu_HUD hud = Find<Menu_HUD>();
        Assert.Equal(MenuManager.Menus.HUD, Menus.CurrentMenu);
        Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom);
        Assert.Single(Game.clientShips);
        Assert.Equal("Ship0(Clone)", Game.myShip.name);
        Assert.Equal(SceneSetup.positionY, Game.myShip.transform.position.y, 2);
        Assert.False(Find<ShipSelector>().transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(1f, hud.helpPanel.GetComponent<CanvasGroup>().alpha);
        Assert.Equal("LEFT THRUSTER", hud.leftBoosterText.text);
        Assert.Equal(Game.GameState.WaitingForPlayers, Game.State);
    }

    [Fact]
    public void InvertedControlsSwapTheLabelsAndTheBoosters()
    {
        ToMainMenu();
        Find<Menu_Main>().OnInvertControlsClick();
        Find<Menu_Main>().OnClickSinglePlayer();
        Run(1.5f);
        // Inverting swaps the thruster labels as well as which half of the screen fires which
        // booster.
        Assert.Equal("RIGHT THRUSTER", Find<Menu_HUD>().leftBoosterText.text);

        Input.SetTouches(left);
        Run(0.5f);
        // The left half now fires the right booster, which turns the ship anticlockwise.
        Assert.True(Game.myShip.GetComponent<Rigidbody2D>().angularVelocity > 0);
    }

    [Fact]
    public void ATouchAfterTheDelayStartsTheRun()
    {
        ToMainMenu();
        Find<Menu_Main>().OnClickSinglePlayer();
        Input.SetTouches(left);
        // A touch held from 0.2 seconds does not start the run before the delay; by 1.5 seconds it
        // has, enabling the ship and every ShipBoundary collider.
        Run(0.2f);
        Assert.Equal(Game.GameState.WaitingForPlayers, Game.State);

        Run(1.3f);
        Assert.Equal(Game.GameState.Running, Game.State);
        Assert.Equal("GO!", Find<Menu_HUD>().countdownText.text);
        Assert.Equal(0f, Find<Menu_HUD>().helpPanel.GetComponent<CanvasGroup>().alpha);
        Assert.True(Game.myShip.enabled);
        Assert.All(Object.FindObjectsOfType<ShipBoundary>(), b => Assert.True(b.GetComponent<Collider2D>().enabled));
    }

    [Fact]
    public void AnArrowKeyOrAJoystickAlsoStartsTheRun()
    {
        ToMainMenu();
        Find<Menu_Main>().OnClickSinglePlayer();
        Run(1.5f);
        Input.SetKey(KeyCode.RightArrow, true);
        Run(0.02f);
        Assert.Equal(Game.GameState.Running, Game.State);
        // The key is released before Die so it cannot start the next round; after Retry the state
        // stays GameOver until the joystick axis starts the run.
        Input.SetKey(KeyCode.RightArrow, false);
        Die();

        Find<Menu_GameOver>().Retry();
        Run(1.5f);
        Assert.Equal(Game.GameState.GameOver, Game.State);
        Input.SetAxis("JoystickLeft", 1);
        Run(0.02f);
        Assert.Equal(Game.GameState.Running, Game.State);
    }

    [Fact]
    public void BoostersLiftTurnAndLightTheShip()
    {
        Ship ship = StartRound();
        Rigidbody2D body = ship.GetComponent<Rigidbody2D>();
        // Right after StartRound the ship rises with both boosters lit; a left touch then turns it
        // clockwise (negative angular velocity) and puts out the right booster's light and
        // objects.
        Run(2f);
        Assert.True(body.velocity.y > 0);
        Assert.True(ship.leftBoosterLight.enabled && ship.rightBoosterParticles.enableEmission);

        Input.SetTouches(left);
        Run(0.5f);
        Assert.True(body.angularVelocity < 0);
        Assert.False(ship.rightBoosterLight.enabled || ship.rightBoosterObjects[0].enabled);
        Assert.True(ship.leftBoosterObjects[0].enabled);

        // Two touches on the right half fire the right booster alone.
        Input.SetTouches(right, right);
        Run(0.1f);
        Assert.True(ship.rightBoosterLight.enabled && !ship.leftBoosterLight.enabled);

        // With no booster the black hole pulls it down.
        Input.SetTouches();
        Run(1.5f);
        Assert.True(body.velocity.y < 0);
    }

    [Fact]
    public void ScoreGrowsWithTimeAndTheDangerMultiplier()
    {
        StartRound();
        Run(1f);
        // About ten points a second: 9 to 11 after one second, while the HUD text may still lag,
        // anywhere from 1 up to that total.
        int perSecond = Game.score;
        Assert.InRange(perSecond, 9, 11);
        Assert.InRange(int.Parse(Find<Menu_HUD>().scoreText.text), 1, perSecond);

        // Within the danger radius the multiplier is one higher.
        Game.myShip.GetComponent<Rigidbody2D>().position = new Vector2(0, -7);
        // The 0.1-second run lets the move take effect before measuring; the next second then
        // scores 19 to 21, twice the normal rate, shown as DANGER 2x.
        Run(0.1f);
        int before = Game.score;
        Run(1f);
        Assert.InRange(Game.score - before, 19, 21);
        Assert.Equal("DANGER 2x", Find<Menu_HUD>().scoreMultiplier.text);
    }

    [Fact]
    public void AFullTurnIsAFlipBonus()
    {
        StartRound();
        Input.SetTouches(left);
        // Holding the left booster for 2.5 seconds turns the ship once round, counted as one flip
        // and worth 20 at game over.
        Run(2.5f);

        Assert.Equal(1, Game.flips);
        Assert.Equal("1X FLIP BONUS!", Find<Menu_HUD>().countdownText.text);
        Input.SetTouches();
        Die();
        Assert.Equal("FLIP BONUS: 20", Find<Menu_GameOver>().flipBonusText.text);
    }

    /// <summary>
    /// Spawns the Asteroid resource through Recycler and sets its velocity.
    /// </summary>
    static GameObject Asteroid(Vector2 position, Vector2 velocity)
    {
        GameObject asteroid = Recycler.Instantiate(Resources.Load<GameObject>("Asteroid"), position, Quaternion.identity);
        asteroid.GetComponent<Rigidbody2D>().velocity = velocity;
        return asteroid;
    }

    [Fact]
    public void AnAsteroidPassingCloseIsANearMissAndOneThatHitsKills()
    {
        Ship ship = StartRound();
        Vector2 at = ship.GetComponent<Rigidbody2D>().position;
        int score = Game.score;
        // Starting 3 units left and 1.5 up and moving right at 10, the asteroid crosses above the
        // ship's start about 0.3 seconds later; over the 0.8 seconds the score rises by at least
        // 13.
        Asteroid(at + new Vector2(-3, 1.5f), new Vector2(10, 0));
        Run(0.8f);
        Assert.Equal(1, Game.nearMiss);
        Assert.True(Game.score >= score + 5 + 8);
        Assert.Equal("NEAR MISS!", Find<Menu_HUD>().countdownText.text);

        // One aimed level with the ship hits it, and the hit ends the run without adding a near
        // miss.
        Asteroid(ship.GetComponent<Rigidbody2D>().position + new Vector2(-3, 0), new Vector2(10, 0));
        Run(0.5f);
        Assert.False(ship);
        Assert.Equal(Game.GameState.GameOver, Game.State);
        Assert.Equal(1, Game.nearMiss);
    }

    [Fact]
    public void AsteroidsComeEveryFewSecondsWithAnAlertAndFallIntoTheHole()
    {
        StartRound();
        // With touches cleared and the ship disabled, one obstacle has spawned within 5.4 seconds
        // with the warning image at full scale, and placing it on the black hole deactivates it.
        Input.SetTouches();
        Game.myShip.enabled = false;
        Run(5.4f);
        GravityObject asteroid = GravityObject.all.Single(g => g.tag == "Obstacle");
        Assert.Equal(Vector3.one, Find<Menu_HUD>().warningImage.transform.localScale);

        asteroid.body.position = Game.Instance.blackHole.transform.position;
        Run(0.1f);
        Assert.False(asteroid.gameObject.activeSelf);
    }

    [Fact]
    public void DyingRecordsTheRoundAndShowsTheFigures()
    {
        StartRound();
        Run(2f);
        Die();
        int score = Game.score;

        Assert.Equal(MenuManager.Menus.GameOver, Menus.CurrentMenu);
        Menu_GameOver gameOver = Find<Menu_GameOver>();
        // 1.5 seconds lets the game-over figures fill in; currency is paid equal to the score, and
        // the logo shows the best with n0 grouping.
        Run(1.5f);
        Assert.Equal(score.ToString(), gameOver.scoreText.text);
        Assert.Equal("HIGH SCORE: " + score, gameOver.highScoreText.text);
        Assert.Equal("NEAR MISS: 0", gameOver.nearMissBonusText.text);
        Assert.Equal("+" + score, gameOver.doubleCurrency.text);
        Assert.Equal("REMOVE ADS $0.99", gameOver.removeAdsButton.GetComponentInChildren<Text>().text);
        Assert.True(gameOver.watchAdButton.activeSelf);
        Assert.Equal(score, Game.playerData.currency);
        Assert.Equal(1, Game.playerData.shipPlayCount[0]);
        Assert.Equal(score.ToString("n0"), Menus.gameLogo.GetComponentInChildren<Text>().text);

        // A second start of the game finds the same profile.
        Load();
        Run(2.5f);
        Assert.Equal(score, Game.bestScore);
        Assert.Equal(score.ToString("n0"), Menus.gameLogo.GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void OnlyABetterScoreRaisesTheBest()
    {
        StartRound();
        Run(3f);
        Die();
        int best = Game.bestScore;
        Find<Menu_GameOver>().Retry();
        Run(1.5f);
        // Both touches start the retry run, which dies after 0.2 seconds with a lower score:
        // lastScore takes it and bestScore keeps the earlier one.
        Input.SetTouches(left, right);
        Run(0.2f);
        Die();

        Assert.True(Game.score < best);
        Assert.Equal(best, Game.bestScore);
        Assert.Equal(Game.score, Game.playerData.lastScore);
        Assert.Equal(2, Game.playerData.shipPlayCount[0]);
    }

    [Fact]
    public void ExplodingOutsideARunDoesNothing()
    {
        ToMainMenu();
        Find<Menu_Main>().OnClickSinglePlayer();
        Run(1.5f);
        // An Explode RPC while the round is still waiting leaves the ship alive and the HUD up.
        Game.myShip.photonView.RPC("Explode", PhotonTargets.All, -1);
        Run(0.1f);
        Assert.True(Game.myShip);
        Assert.Equal(MenuManager.Menus.HUD, Menus.CurrentMenu);
    }

    [Fact]
    public void RetryPlaysAgainWithANewShipAndTheMenuDisconnects()
    {
        StartRound();
        Ship first = Game.myShip;
        Die();
        Find<Menu_GameOver>().Retry();
        Run(1.5f);
        // Retry spawns a new ship at the start height with the score back to 0; escape from game
        // over returns to the main menu, disconnects and shows the name reminder.
        Assert.Equal(MenuManager.Menus.HUD, Menus.CurrentMenu);
        Assert.NotSame(first, Game.myShip);
        Assert.Equal(SceneSetup.positionY, Game.myShip.transform.position.y, 2);
        Assert.Equal(0, Game.score);

        Input.SetTouches(left, right);
        Run(0.2f);
        Die();
        PressEscape(1f);
        Assert.Equal(MenuManager.Menus.Main, Menus.CurrentMenu);
        Assert.Equal(Game.GameState.MainMenu, Game.State);
        Assert.False(PhotonNetwork.connected);
        Assert.True(Find<Menu_Main>().nameShipReminder.activeSelf);
    }
}
