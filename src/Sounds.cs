/*
 * Keeps a growing pool of AudioSource components on this object to play clips requested through
 * AudioController, reusing any source that has stopped and adding a new one when all are busy.
 * Mute follows PlayerProfile.SoundState, both when a source is created and whenever the state
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sounds : MonoBehaviour {

    private List<AudioSource> _audios;

    private void Awake() {
        _audios = new List<AudioSource>();

        AudioController.OnSoundPlay += PlaySound;
        PlayerProfile.OnSoundsStateChanged += SoundsState;

        // The list is still empty here, so this call changes nothing; new sources take their mute
        // state in AddNewSource.
        SoundsState();
    }

    private void SoundsState() {
        _audios.ForEach(a => a.mute = !PlayerProfile.SoundState);
    }

    private void PlaySound(AudioClip clip, float startTime) {
        var audio = GetNonPlayingAudio();
        
        audio.clip = clip;
        audio.time = startTime;
        audio.Play();
    }

    private AudioSource GetNonPlayingAudio() {
        for (int i = 0; i < _audios.Count; i++) {
            if (!_audios[i].isPlaying) {
                return _audios[i];
            }
        }

        return AddNewSource();
    }

    private AudioSource AddNewSource() {
        var audio = gameObject.AddComponent<AudioSource>();
        audio.mute = !PlayerProfile.SoundState;
        audio.playOnAwake = false;
        audio.loop = false;
        _audios.Add(audio);

        return audio;
    }

    private void OnDestroy() {
        AudioController.OnSoundPlay -= PlaySound;
        PlayerProfile.OnSoundsStateChanged -= SoundsState;
    }
}
