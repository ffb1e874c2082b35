/*
 * Checks boot: the game starts on the Boot menu and is still there after 1.5 s. By 2.5 s it is on
 * Main in the MainMenu state, fully faded in, with English labels and 0 coins.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void BootGivesWayToTheMainMenuWithItsLabels()
    {
        Assert.Equal(MenuManager.Menus.Boot, Menus.CurrentMenu);

        Run(1.5f);
        Assert.Equal(MenuManager.Menus.Boot, Menus.CurrentMenu);
        Run(1f);

        Assert.Equal(MenuManager.Menus.Main, Menus.CurrentMenu);
        Assert.Equal(Game.GameState.MainMenu, Game.State);
        Menu_Main main = Find<Menu_Main>();
        Assert.Equal(1f, main.GetComponent<CanvasGroup>().alpha);
        Assert.Equal("PLAY", main.playButtonLayout.GetComponentInChildren<Text>().text);
        Assert.Equal("MULTIPLAYER", main.multiplayerText.text);
        Assert.Equal("0", Menus.gameLogo.GetComponentInChildren<Text>().text);
    }
}
