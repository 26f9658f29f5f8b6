/*
 * Plays the music manager's unit idle sound when PlayMusic is called.
 */
using UnityEngine;

public class PlayMusciOnReleaseSlider : MonoBehaviour
{
    public void PlayMusic()
    {
        MusicManager.Instance.PlayUnitIdleForSoundSettings();
    }
}
