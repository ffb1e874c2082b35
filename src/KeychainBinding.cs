using UnityEngine;

public class KeyChainBinding
{
    /// <summary>
    /// Both outputs are always string.Empty. Nothing is read from storage.
    /// </summary>
    public static void GetKeyChainUser(out string userId, out string uuid)
    {
        userId = string.Empty;
        uuid = string.Empty;

        LogFormat("Retrieved userId={0} uuid={1}", new object[] { userId, uuid });
    }

    public static void SetKeyChainUser(string userId, string uuid)
    {
        // Only logs; the values given are not stored.
        Log("Set keychain values");
    }

    public static void DeleteKeyChainUser()
    {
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
