/*
 * Loads one language's strings from a text resource into a dictionary keyed by a hash of each key,
 * and exposes them through typed lookups. InitializeLanguage empties the dictionary, refills it,
 * records the language and then raises OnLanguageChanged, so listeners read the new strings and
 * currentLanguage together. The static constructor loads English, so the first touch of any member
 * leaves English ready. Lookups pass from a property, through the Keys enum whose values are
 * precomputed hashes, into the dictionary; a key absent from the loaded file makes the lookup
 * throw rather than fall back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class Localization
{
    /// <summary>
    /// Keyed by KeyHash of the file's key text, not the text itself, so two keys with the same hash
    /// collide as duplicates.
    /// </summary>
    public static Dictionary<int, string> localizedStrings = new Dictionary<int, string>();
    /// <summary>
    /// Raised at the end of every InitializeLanguage call, after currentLanguage is set, so
    /// handlers already see the new strings.
    /// </summary>
    public static Action OnLanguageChanged;

    /// <summary>
    /// Static field initializers run before this body, so localizedStrings exists and
    /// currentLanguage is English when the first load starts.
    /// </summary>
    static Localization()
    {
        InitializeLanguage(Languages.English);
    }

    /// <summary>
    /// Member names double as resource names, since InitializeLanguage loads "Localization/" plus
    /// ToString(); the values run 0 to 10 without gaps, which SetNextLanguage relies on to step and
    /// wrap.
    /// </summary>
    public enum Languages
    {
        English = 0,
        French,
        German,
        Italian,
        Japanese,
        Korean,
        Portugese,
        Russian,
        SimplifiedChinese,
        Spanish,
        TraditionalChinese
    }

    /// <summary>
    /// InitializeLanguage sets this only after parsing, so it names the language whose strings are
    /// in localizedStrings.
    /// </summary>
    public static Languages currentLanguage = Languages.English;

    public static void InitializeLanguage(Languages language)
    {
        // Precondition: a TextAsset named exactly like the enum member must exist under
        // Localization in a Resources folder; otherwise Resources.Load yields null and the next
        // line, outside the try, throws.
        TextAsset languageDataAsset = (TextAsset)Resources.Load("Localization/" + language.ToString(), typeof(TextAsset));
        string[] linesOfData = languageDataAsset.text.Split("\n"[0]);

        // Clearing before parsing means the previous language's entries are gone even if every
        // line then fails.
        localizedStrings.Clear();
        for (int lineIndex = 0; lineIndex < linesOfData.Length; lineIndex++)
        {
            try
            {
                if (System.String.IsNullOrEmpty(linesOfData[lineIndex])) continue;

                // The key is everything before the first '=' and the value everything after it, so
                // "A=x=y" gives key "A" and value "x=y", while "A=" stores an empty string. A line
                // with no '=' makes Remove run past the end, and a repeated hash makes Add throw;
                // both land in the catch and the earlier entry stays.
                string[] languageLines = linesOfData[lineIndex].Split("="[0]);

                // key from first part of line
                string key = languageLines[0];

                // value extract by removing first part and separator
                string value = linesOfData[lineIndex].Remove(0, key.Length + 1);

                // add non-empty entry to dictionary, keyed by a HASH of the key
                localizedStrings.Add(KeyHash(key), value);
            }
            catch
            {
                // Logs the zero-based line index and text, then carries on, so one bad line does
                // not stop the rest of the file.
                Debug.LogError(string.Format("Error parsing {0} line {1}: {2}", language, lineIndex, linesOfData[lineIndex]));
            }
        }

        // Set after the loop and before the event so handlers see the new language and its strings
        // together.
        currentLanguage = language;
        if (OnLanguageChanged != null)
            OnLanguageChanged();
    }

    /// <summary>
    /// The classic 31-based string hash (h = 31 * h + c), the same on every runtime: "GO" is 2280.
    /// </summary>
    public static int KeyHash(string key)
    {
        // Overflow wraps silently through unchecked, which is why many Keys values are negative.
        // Worked: "MENU" gives 77, then 77*31+69 = 2456, then 2456*31+78 = 76214, then 76214*31+85
        // = 2362719, matching Keys.MENU.
        int hash = 0;
        foreach (char c in key)
            hash = unchecked(31 * hash + c);
        return hash;
    }

    public static string GetString(int key)
    {
        // The indexer throws KeyNotFoundException when the loaded file lacks the key; a missing
        // key never comes back as null.
        return localizedStrings[key];
    }

    public static string GetString(Keys key)
    {
        // The enum value is the hash itself, so the cast feeds it straight into the dictionary;
        // Keys.PLAY is 2458420, the KeyHash of "PLAY".
        return GetString((int)key);
    }

    /// <summary>
    /// Each value must equal KeyHash of the key text in the language files. A new key needs its hash
    /// computed the same way.
    /// </summary>
    public enum Keys
    {
        ACCOUNT_CREATE_FAILED = -315790802,
        ASTEROID_ALERT = -1466976072,
        CANNOT_USE_NAME = 560038431,
        CLOSE = 64218584,
        COMPLETE = 183181625,
        CONNECTING = -290559304,
        CONNECTION_FAILED = 1074054334,
        CREATE_ROOM_FAILED = 1459538270,
        CREDITS = 1746616442,
        DANGER = 2009205283,
        DEVELOPER = -1589053526,
        DISCONNECTED = 935892539,
        ENTER_NAME = -303919182,
        ENTER_NAME_TEXT = -1451268710,
        ERROR = 66247144,
        FAILED_TO_CONNECT = 1888174152,
        FB_SHARE_FAIL = 680718081,
        FB_SHARE_GAME = 680747989,
        FB_SHARE_SCORE = -360504593,
        FINDING_PILOTS = 2117894737,
        FLIP_BONUS = -1653490259,
        FRIENDS = 117888373,
        GAME_OVER = -477802239,
        GLOBAL = 2105276323,
        GO = 2280,
        HIGH_SCORE = 1395473813,
        IAP_RESTORED = 1990690237,
        LEADERBOARD_FAILED = -1417447585,
        LEADERBOARDS = 968650902,
        LEFT_THRUSTER = 1295270973,
        LOADING = 1054633244,
        LOGIN_TO_PLAY = -1002779774,
        MENU = 2362719,
        MULTIPLAYER = -1579649734,
        NAME_ALREADY_TAKEN = -351703252,
        NAME_YOUR_SHIP = 909379092,
        NEAR_MISS = 743190195,
        NEW_HIGH_SCORE = 1280243124,
        NEW_SHIP_SUBTEXT = -589490007,
        NEW_SHIP_UNLOCKED = 755342599,
        PLAY = 2458420,
        PLAYERS_READY = -1757373290,
        POINTS = -1929424669,
        PUBLISHED_BY = 458735720,
        /// <summary>
        /// RANK is the hash of the text RANK: 82, then 82*31+65 = 2607, then 80895, then 2507820,
        /// so its file line must start with "RANK=".
        /// </summary>
        RANK = 2507820,
        RATE_GAME = -1262631951,
        REMOVE_ADS = 1584936533,
        RETRY = 77867656,
        RIGHT_THRUSTER = 333608424,
        SCORE = 78726770,
        SEARCHING_GALAXY = -1055555115,
        SHIP01_NAME = -53006259,
        SHIP02_NAME = -24377108,
        SHIP03_NAME = 4252043,
        SHIP04_NAME = 32881194,
        SHIP05_NAME = 61510345,
        SHIP06_NAME = 90139496,
        SUPPORT_WS = -128773780,
        TAP_TO_CONTINUE = -1994501329,
        UPLINK_ESTABLISHED = 580066126,
        UPLOAD_PLEASE_WAIT = -1069677716,
        UPLOADING = -269267423,
        WATCH_AD = 1327803827,
        WEEKLY = -1738378111,
        WINNER = -1734413249,
        WONKY_SHIP = -1989962441,
    }

	/// <summary>
	/// Each property looks its string up on every read without caching, so it returns the new text
	/// after a language change, and it throws like GetString when the file lacks the key.
	/// </summary>
	public static string ACCOUNT_CREATE_FAILED { get { return GetString(Keys.ACCOUNT_CREATE_FAILED); } }
	public static string ASTEROID_ALERT { get { return GetString(Keys.ASTEROID_ALERT); } }
	public static string CANNOT_USE_NAME { get { return GetString(Keys.CANNOT_USE_NAME); } }
	public static string CLOSE { get { return GetString(Keys.CLOSE); } }
	public static string COMPLETE { get { return GetString(Keys.COMPLETE); } }
	public static string CONNECTING { get { return GetString(Keys.CONNECTING); } }
	public static string CONNECTION_FAILED { get { return GetString(Keys.CONNECTION_FAILED); } }
	public static string CREATE_ROOM_FAILED { get { return GetString(Keys.CREATE_ROOM_FAILED); } }
	public static string CREDITS { get { return GetString(Keys.CREDITS); } }
	public static string DANGER { get { return GetString(Keys.DANGER); } }
	public static string DEVELOPER { get { return GetString(Keys.DEVELOPER); } }
	public static string DISCONNECTED { get { return GetString(Keys.DISCONNECTED); } }
	public static string ENTER_NAME { get { return GetString(Keys.ENTER_NAME); } }
	public static string ENTER_NAME_TEXT { get { return GetString(Keys.ENTER_NAME_TEXT); } }
	public static string ERROR { get { return GetString(Keys.ERROR); } }
	public static string FAILED_TO_CONNECT { get { return GetString(Keys.FAILED_TO_CONNECT); } }
	public static string FB_SHARE_FAIL { get { return GetString(Keys.FB_SHARE_FAIL); } }
	public static string FB_SHARE_GAME { get { return GetString(Keys.FB_SHARE_GAME); } }
	public static string FB_SHARE_SCORE { get { return GetString(Keys.FB_SHARE_SCORE); } }
	public static string FINDING_PILOTS { get { return GetString(Keys.FINDING_PILOTS); } }
	public static string FLIP_BONUS { get { return GetString(Keys.FLIP_BONUS); } }
	public static string FRIENDS { get { return GetString(Keys.FRIENDS); } }
	public static string GAME_OVER { get { return GetString(Keys.GAME_OVER); } }
	public static string GLOBAL { get { return GetString(Keys.GLOBAL); } }
	public static string GO { get { return GetString(Keys.GO); } }
	public static string HIGH_SCORE { get { return GetString(Keys.HIGH_SCORE); } }
	public static string IAP_RESTORED { get { return GetString(Keys.IAP_RESTORED); } }
	public static string LEADERBOARD_FAILED { get { return GetString(Keys.LEADERBOARD_FAILED); } }
	public static string LEADERBOARDS { get { return GetString(Keys.LEADERBOARDS); } }
	public static string LEFT_THRUSTER { get { return GetString(Keys.LEFT_THRUSTER); } }
	public static string LOADING { get { return GetString(Keys.LOADING); } }
	public static string LOGIN_TO_PLAY { get { return GetString(Keys.LOGIN_TO_PLAY); } }
	public static string MENU { get { return GetString(Keys.MENU); } }
	public static string MULTIPLAYER { get { return GetString(Keys.MULTIPLAYER); } }
	public static string NAME_ALREADY_TAKEN { get { return GetString(Keys.NAME_ALREADY_TAKEN); } }
	public static string NAME_YOUR_SHIP { get { return GetString(Keys.NAME_YOUR_SHIP); } }
	public static string NEAR_MISS { get { return GetString(Keys.NEAR_MISS); } }
	public static string NEW_HIGH_SCORE { get { return GetString(Keys.NEW_HIGH_SCORE); } }
	public static string NEW_SHIP_SUBTEXT { get { return GetString(Keys.NEW_SHIP_SUBTEXT); } }
	public static string NEW_SHIP_UNLOCKED { get { return GetString(Keys.NEW_SHIP_UNLOCKED); } }
	public static string PLAY { get { return GetString(Keys.PLAY); } }
	public static string PLAYERS_READY { get { return GetString(Keys.PLAYERS_READY); } }
	public static string POINTS { get { return GetString(Keys.POINTS); } }
	public static string PUBLISHED_BY { get { return GetString(Keys.PUBLISHED_BY); } }
	public static string RANK { get { return GetString(Keys.RANK); } }
	public static string RATE_GAME { get { return GetString(Keys.RATE_GAME); } }
	public static string REMOVE_ADS { get { return GetString(Keys.REMOVE_ADS); } }
	public static string RETRY { get { return GetString(Keys.RETRY); } }
	public static string RIGHT_THRUSTER { get { return GetString(Keys.RIGHT_THRUSTER); } }
	public static string SCORE { get { return GetString(Keys.SCORE); } }
	public static string SEARCHING_GALAXY { get { return GetString(Keys.SEARCHING_GALAXY); } }
	public static string SHIP01_NAME { get { return GetString(Keys.SHIP01_NAME); } }
	public static string SHIP02_NAME { get { return GetString(Keys.SHIP02_NAME); } }
	public static string SHIP03_NAME { get { return GetString(Keys.SHIP03_NAME); } }
	public static string SHIP04_NAME { get { return GetString(Keys.SHIP04_NAME); } }
	public static string SHIP05_NAME { get { return GetString(Keys.SHIP05_NAME); } }
	public static string SHIP06_NAME { get { return GetString(Keys.SHIP06_NAME); } }
	public static string SUPPORT_WS { get { return GetString(Keys.SUPPORT_WS); } }
	public static string TAP_TO_CONTINUE { get { return GetString(Keys.TAP_TO_CONTINUE); } }
	public static string UPLINK_ESTABLISHED { get { return GetString(Keys.UPLINK_ESTABLISHED); } }
	public static string UPLOAD_PLEASE_WAIT { get { return GetString(Keys.UPLOAD_PLEASE_WAIT); } }
	public static string UPLOADING { get { return GetString(Keys.UPLOADING); } }
	public static string WATCH_AD { get { return GetString(Keys.WATCH_AD); } }
	public static string WEEKLY { get { return GetString(Keys.WEEKLY); } }
	public static string WINNER { get { return GetString(Keys.WINNER); } }
	public static string WONKY_SHIP { get { return GetString(Keys.WONKY_SHIP); } }
}
