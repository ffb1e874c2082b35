using UnityEngine;

/// <summary>
/// Named by MenuManager; nothing calls it, so it holds nothing.
/// </summary>
public class PerformanceScaler : MonoBehaviour
{
}
