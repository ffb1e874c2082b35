/*
 * Presents newly unlocked ships one at a time from the static unlockedShips list, whose first
 * entry is the one on screen. Each advance removes that entry, then either replays the child
 * animations with the next image or, when none remain, opens the game over or main menu depending
 * on game state.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Menu_NewShipMenu : Menu
{
    public RawImage shipImage;
    public static List<int> unlockedShips = new List<int>();

    public override void Show()
    {
        base.Show();
        SetShipImage();
    }

    public override void Hide()
    {
        base.Hide();
        unlockedShips = null;
    }

    public void ShowNextShip()
    {
        if (unlockedShips.Count > 0)
        {
            unlockedShips.RemoveAt(0);
        }

        Logger.Log("Remaining ships: " + unlockedShips.Count + " ships!");

        if (unlockedShips.Count == 0)
        {
            if (Game.State == Game.GameState.GameOver)
            {
                MenuManager.Instance.ShowMenu(MenuManager.Menus.GameOver);
            }
            else
            {
                MenuManager.Instance.ShowMenu(MenuManager.Menus.Main);
            }
        }
        else
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                // Deactivating and reactivating each child reruns its enable logic so its
                // animations play again for the next ship.
                transform.GetChild(i).gameObject.SetActive(false);
                transform.GetChild(i).gameObject.SetActive(true);
            }
            SetShipImage();
        }
    }

    public void SetShipImage()
    {
        Logger.Log("Unlocked " + unlockedShips.Count + " ships!");

        if (unlockedShips.Count > 0)
        {
            // Images load from Resources by two-digit id: ship 7 loads ShipUnlockImages/07, ship
            // 12 loads ShipUnlockImages/12.
            shipImage.texture = Resources.Load<Texture2D>(string.Format("ShipUnlockImages/{0}", unlockedShips[0].ToString("00")));
        }
    }
}
