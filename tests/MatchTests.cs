/*
 * Tests of online play, where SimulatedPeers stand in for other pilots who join, leave or send
 * RPCs. Search runs 0.2 seconds after the multiplayer click, long enough to connect and join a
 * room, and Play runs until the countdown is over. The checks follow the searching panel's text,
 * the room's flags and the game and menu states.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests : GameTest
{
    static Menu_Main main { get { return Find<Menu_Main>(); } }

    static void Search()
    {
        ToMainMenu();
        main.OnClickMultiplayer();
        Run(0.2f);
    }

    /// <summary>Three pilots fill the room, so the match starts at once; the HUD follows the countdown.</summary>
    static void Play()
    {
        Search();
        SimulatedPeers.Join("BOB");
        SimulatedPeers.Join("EVE");
        Run(7f);
    }

    [Fact]
    public void SearchingConnectsJoinsAndSpawnsTheNamedShip()
    {
        ToMainMenu();
        main.OnClickMultiplayer();
        Assert.Equal(Game.GameState.WaitingForPlayers, Game.State);
        Assert.Equal("CONNECTING...", main.searchingText.text);
        // The panel text changes in 0.02-second steps; by 0.14 seconds the player is in a room
        // sized by the shared maxPlayers, named PLAYER plus four digits.
        Run(0.02f);
        Assert.Equal("UPLINK ESTABLISHED", main.searchingText.text);
        Run(0.02f);
        Assert.Equal("SEARCHING THE GALAXY...", main.searchingText.text);
        Run(0.1f);

        Assert.Equal(WonkyShip.Shared.Constants.maxPlayers, PhotonNetwork.room.maxPlayers);
        Assert.Matches("^PLAYER[0-9]{4}$", PhotonNetwork.player.name);
        Assert.True(Game.myShip.isMine);
        // The name label is a PointConstraint aimed at the own ship, and after a second it sits at
        // the ship's position.
        PointConstraint label = Find<PointConstraint>();
        Assert.Same(Game.myShip.transform, label.target);
        Assert.Equal(PhotonNetwork.player.name, label.GetComponentInChildren<TextMesh>().text);
        Run(1f);
        Assert.Equal(Game.myShip.transform.position, label.transform.position);
        Assert.Equal("FINDING PILOTS...", main.searchingText.text);
    }

    [Fact]
    public void AJoiningPilotBringsItsOwnShip()
    {
        Search();
        SimulatedPeers.Join("BOB");
        Run(0.1f);
        Ship bob = Game.clientShips.Single(s => !s.isMine);
        Assert.Equal("BOB", bob.photonView.owner.name);
        Assert.Equal(2, PhotonNetwork.room.playerCount);
    }

    [Fact]
    public void TwoPilotsStartOnlyAfterTheTimeout()
    {
        Search();
        SimulatedPeers.Join("BOB");
        // With two pilots the room stays open until matchmakingTimeout; running one second short,
        // then 1.2 more, crosses it by 0.2 seconds and closes and hides the room.
        Run(Game.Instance.matchmakingTimeout - 1);
        Assert.True(PhotonNetwork.room.open);
        Run(1.2f);
        Assert.False(PhotonNetwork.room.open || PhotonNetwork.room.visible);
        Assert.Equal("PLAYERS READY!", main.searchingText.text);
    }

    [Fact]
    public void AFullRoomCountsDownIntoTheRun()
    {
        Search();
        SimulatedPeers.Join("BOB");
        SimulatedPeers.Join("EVE");
        Run(0.1f);
        Assert.Equal("PLAYERS READY!", main.searchingText.text);
        // From PLAYERS READY! the countdown shows 3 after 2.1 seconds; three more seconds reach
        // the run, with the help hidden and the menus' AudioSource played four times.
        Run(2.1f);
        Assert.Equal("3", main.searchingText.text);
        Run(3f);

        Assert.Equal(MenuManager.Menus.HUD, Menus.CurrentMenu);
        Assert.Equal(Game.GameState.Running, Game.State);
        Assert.Equal(0f, Find<Menu_HUD>().helpPanel.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(4, Menus.GetComponent<AudioSource>().playCount);
    }

    [Fact]
    public void CancellingOrLosingTheConnectionResetsThePanel()
    {
        Search();
        main.OnCancelMultiplayer();
        Run(1f);
        Assert.Equal(Game.GameState.MainMenu, Game.State);
        Assert.False(PhotonNetwork.connected);
        // Cancelling disconnects and restores the panel height of 120 and the play button's full
        // alpha; failNextConnect fails just the next connect, and a disconnect while searching
        // sends the state back to MainMenu.
        Assert.Equal(120f, main.multiplayerLayout.preferredHeight);
        Assert.Equal(1f, main.playButtonLayout.GetComponent<CanvasGroup>().alpha);

        PhotonNetwork.failNextConnect = true;
        main.OnClickMultiplayer();
        Run(0.1f);
        Assert.Equal("FAILED TO CONNECT", main.searchingText.text);

        main.OnClickMultiplayer();
        Run(0.2f);
        PhotonNetwork.Disconnect();
        Assert.Equal("DISCONNECTED", main.searchingText.text);
        Assert.Equal(Game.GameState.MainMenu, Game.State);
    }

    [Fact]
    public void TheLastShipLeftWinsAndThenExplodes()
    {
        Play();
        string me = PhotonNetwork.player.name;
        // BOB's explosion alone raises scoreMult to 1.1 and keeps the HUD; once EVE explodes the
        // player is last left and wins, positions run winner first then in reverse order of death,
        // and 200 is paid.
        SimulatedPeers.RPC("BOB", "Explode");
        Run(0.1f);
        Assert.Equal(1.1f, Game.scoreMult, 3);
        Assert.Equal(MenuManager.Menus.HUD, Menus.CurrentMenu);

        SimulatedPeers.RPC("EVE", "Explode");
        Run(0.1f);
        Menu_MultiplayerResultMenu results = Find<Menu_MultiplayerResultMenu>();
        Assert.Equal(MenuManager.Menus.MultiplayerResults, Menus.CurrentMenu);
        Assert.Equal(me + " WINS!", results.playerNameText.text);
        Assert.Equal(new[] { me, "EVE", "BOB" }, results.playerPositions.Select(p => p.text));
        Assert.Equal(200, Game.playerData.currency);

        // GoToNextMenu does nothing until the own ship has exploded and the state is GameOver; the
        // next call shows GameOver and leaves the room.
        results.GoToNextMenu();
        Assert.Equal(MenuManager.Menus.MultiplayerResults, Menus.CurrentMenu);
        Run(3f);
        Assert.False(Game.myShip);
        Assert.Equal(Game.GameState.GameOver, Game.State);
        Assert.Equal(MenuManager.Menus.MultiplayerResults, Menus.CurrentMenu);
        results.GoToNextMenu();
        Assert.Equal(MenuManager.Menus.GameOver, Menus.CurrentMenu);
        Assert.False(PhotonNetwork.inRoom);
    }

    [Fact]
    public void DyingFirstEndsOnlyThisPlayersGame()
    {
        Play();
        // Dying while others still fly ends the round for this player at once, and it stays over.
        Die();
        Assert.Equal(MenuManager.Menus.GameOver, Menus.CurrentMenu);
        Assert.Equal(Game.GameState.GameOver, Game.State);
        Run(0.1f);
        Assert.Equal(MenuManager.Menus.GameOver, Menus.CurrentMenu);
    }

    [Fact]
    public void RetryingOnlineSearchesAgain()
    {
        Play();
        Die();
        // Retry after an online game searches again, and the fresh room holds just this player.
        Find<Menu_GameOver>().Retry();
        Assert.Equal(MenuManager.Menus.Main, Menus.CurrentMenu);
        Assert.Equal(Game.GameState.WaitingForPlayers, Game.State);
        Run(0.2f);
        Assert.True(PhotonNetwork.inRoom);
        Assert.Equal(1, PhotonNetwork.room.playerCount);
        Assert.Equal("FINDING PILOTS...", main.searchingText.text);
    }

    [Fact]
    public void ALeavingPilotTakesItsShip()
    {
        Search();
        SimulatedPeers.Join("BOB");
        Run(0.1f);
        // The leaver's ship goes with it, leaving only the own ship.
        SimulatedPeers.Leave("BOB");
        Run(0.1f);
        Assert.Single(Game.clientShips);
        Assert.Equal(1, PhotonNetwork.room.playerCount);
    }
}
