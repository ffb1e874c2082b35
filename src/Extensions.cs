using UnityEngine;

public static class Extensions
{
    public static void SetLayersRecursively(this GameObject gameObject, int layer)
    {
        gameObject.layer = layer;

        foreach (Transform child in gameObject.transform)
        {
            child.gameObject.SetLayersRecursively(layer);
        }
    }

    /// <summary>
    /// Wraps the text in a rich-text colour tag, e.g. "<color=grey>500</color>".
    /// </summary>
    public static string UIColorString(this string text, string color)
    {
        return string.Format("<color={0}>{1}</color>", color, text);
    }
}
