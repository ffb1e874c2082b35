/*
 * Debug screen with two text fields and three buttons. Set writes both values through
 * KeyChainBinding, Get reads them back and logs them, and Reset deletes them, so the three can be
 * checked in any order.
 */
using UnityEngine;

public class KeyChainDebug : MonoBehaviour
{
    private string user = "username";
    private string pw = "password";

    private void OnGUI()
    {
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
        GUILayout.Label("Username:");
        user = GUILayout.TextField(user);
        GUILayout.Label("Password:");
        pw = GUILayout.TextField(pw);

        if (GUILayout.Button("Set"))
        {
            // The second field's text is stored as the uuid value.
            KeyChainBinding.SetKeyChainUser(user, pw);
        }

        if (GUILayout.Button("Get"))
        {
            string userId;
            string uuid;
            // Both values print as empty when nothing is stored.
            KeyChainBinding.GetKeyChainUser(out userId, out uuid);
            Debug.Log(string.Format("userId: {0}, uuid: {1}", userId, uuid));
        }

        if (GUILayout.Button("Reset"))
        {
            KeyChainBinding.DeleteKeyChainUser();
        }

        GUILayout.EndArea();
    }
}
