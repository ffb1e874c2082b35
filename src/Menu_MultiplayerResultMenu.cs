/*
 * Shows the results of a multiplayer round: the winner's name, the finishing order from the static
 * playerWinOrder list, and a coin reward for the local player based on place. Skipping on to the
 * game over menu is held back until a delayed callback has exploded the local ship over the
 * network. The static winner and order are cleared so the next round starts empty.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Menu_MultiplayerResultMenu : Menu
{
    /// <summary>
    /// Static so other code can fill winner and finishing order before this menu shows; Show
    /// consumes and clears the order, GoToNextMenu clears the winner.
    /// </summary>
    public static string winner;
    [HideInInspector]
    public static List<string> playerWinOrder = new List<string>();
    public Text playerNameText;
    public Text[] playerPositions;
    private bool readyToSkip = false;

    public override void Show()
    {
        base.Show();
        // Switching the DOTween visual manager off and on reruns its enable handling each time the
        // menu opens.
        GetComponentInChildren<DOTweenVisualManager>().enabled = false;
        GetComponentInChildren<DOTweenVisualManager>().enabled = true;

        if (string.IsNullOrEmpty(Menu_MultiplayerResultMenu.winner))
        {
            Menu_MultiplayerResultMenu.winner = "PLAYER" + UnityEngine.Random.Range(1000, 10000);
        }
        this.playerNameText.text = string.Format(Localization.WINNER, Menu_MultiplayerResultMenu.winner).ToUpper();

        var ship = Game.myShip;
        // Without a local ship skipping is allowed at once; otherwise the delayed callback allows
        // it and sends the Explode RPC to all only if the ship still exists.
        readyToSkip = ship == null;
        if (!readyToSkip)
        {
            ThreadedDelegate.ExecuteDelayed(3, delegate
            {
                readyToSkip = true;
                if (ship)
                {
                    ship.photonView.RPC("Explode", PhotonTargets.All, new object[] { ship.photonView.viewID });
                }
            });
        }

        for (int i = 0; i < this.playerPositions.Length; i++)
        {
            if (playerWinOrder.Count > i)
            {
                // Rows are shown or hidden through the text's parent, so only as many rows appear
                // as there are names.
                playerPositions[i].transform.parent.gameObject.SetActive(true);
                playerPositions[i].text = playerWinOrder[i];

                // The reward goes to the row whose name equals the local Photon player name.
                if (playerWinOrder[i] == PhotonNetwork.player.name)
                {
                    PlayerGameData data = Game.playerData;
                    // The coins fall with list index: with three places, index 0 gets 200, index 2 gets 0.
                    data.currency += (playerPositions.Length - 1 - i) * 100;
                    Game.playerData = data;
                }
            }
            else
            {
                playerPositions[i].transform.parent.gameObject.SetActive(false);
            }
        }

        playerWinOrder.Clear();
    }

    public void GoToNextMenu()
    {
        if (!readyToSkip) { return; }

        Menu_MultiplayerResultMenu.winner = string.Empty;
        // Outside the GameOver state only the winner is reset.
        if (Game.State == Game.GameState.GameOver)
        {
            MenuManager.Instance.ShowMenu(MenuManager.Menus.GameOver);
        }
    }
}
