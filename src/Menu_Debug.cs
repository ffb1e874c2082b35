using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using KDate = Torlanex.Util.Date;

/// <summary>
/// These handlers are wired to UI events and do nothing at present.
/// </summary>
public class Menu_Debug : Menu 
{
    public Text languageText;

    public void DeleteData()
    {
    }

    public void GetAllShips()
    {
    }

    public void SetGameAdCount(string numberOfGames)
    {
    }

    public void NextLanguage()
    {
    }
}
