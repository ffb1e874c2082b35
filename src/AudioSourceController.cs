using UnityEngine;

/// <summary>
/// Switches the AudioSource on its object: muted is off.
/// </summary>
public class AudioSourceController : MonoBehaviour
{
    public void Mute(bool mute)
    {
        GetComponent<AudioSource>().enabled = !mute;
    }
}
