/*
 * Relays each non-null clip and its start time to every subscriber of the static OnSoundPlay
 * event, which starts with a no-op handler.
 */
using System; 
using UnityEngine;

public class AudioController : MonoBehaviour {

    public static event Action<AudioClip, float> OnSoundPlay = (clip, t) => { };

    public static void PlaySound(AudioClip clip, float startTime = 0.05f) {
        if (clip == null) {
            return;
        }

        OnSoundPlay(clip, startTime);
    }
}
