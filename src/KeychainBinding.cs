using UnityEngine;

/// <summary>
/// The device's keychain is out of reach here, so the two values are kept in PlayerPrefs.
/// </summary>
public class KeyChainBinding
{
    private const string userIdKey = "keychain.userId";
    private const string uuidKey = "keychain.uuid";

    /// <summary>
    /// Reads what SetKeyChainUser stored; both outputs are string.Empty when nothing is stored.
    /// </summary>
    public static void GetKeyChainUser(out string userId, out string uuid)
    {
        userId = PlayerPrefs.GetString(userIdKey, string.Empty);
        uuid = PlayerPrefs.GetString(uuidKey, string.Empty);

        LogFormat("Retrieved userId={0} uuid={1}", new object[] { userId, uuid });
    }

    public static void SetKeyChainUser(string userId, string uuid)
    {
        PlayerPrefs.SetString(userIdKey, userId);
        PlayerPrefs.SetString(uuidKey, uuid);
        Log("Set keychain values");
    }

    public static void DeleteKeyChainUser()
    {
        PlayerPrefs.DeleteKey(userIdKey);
        PlayerPrefs.DeleteKey(uuidKey);
        Log("Cleared keychain values");
    }

    /// <summary>
    /// Both logging helpers have empty bodies, so nothing is output.
    /// </summary>
    private static void Log(string log)
    {
    }

    private static void LogFormat(string format, params object[] parms)
    {
    }
}
