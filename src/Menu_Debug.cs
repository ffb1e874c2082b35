using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using KDate = Torlanex.Util.Date;

/// <summary>
/// These handlers are wired to UI events: they wipe the saved data, unlock every ship, set how many
/// games pass between ads and step through the languages.
/// </summary>
public class Menu_Debug : Menu 
{
    public Text languageText;

    public void DeleteData()
    {
        PlayerPrefs.DeleteAll();
        Game.playerData = new PlayerGameData();
    }

    public void GetAllShips()
    {
        PlayerGameData data = Game.playerData;
        for (int id = 1; id <= 6; id++)
        {
            if (!data.unlockedShips.Contains(id))
                data.unlockedShips.Add(id);
        }
        Game.playerData = data;
    }

    public void SetGameAdCount(string numberOfGames)
    {
        Game.Instance.gamesBetweenAds = int.Parse(numberOfGames);
    }

    public void NextLanguage()
    {
        FindObjectOfType<LocalizationSetter>().SetNextLanguage();
        languageText.text = Localization.currentLanguage.ToString();
    }
}
