/*
 * Plays background music on one AudioSource, swapping between a menu clip and a game clip in
 * response to static game-manager and UI events. It fades out when play is pressed and pauses at
 * game end, while mute follows the player's stored music setting.
 */
using UnityEngine;
using DG.Tweening;

// Game - Music
[RequireComponent(typeof(AudioSource))]
public class Music : MonoBehaviour
{
  [SerializeField]
  private AudioSource _audio;
  [SerializeField]
  private AudioClip _menuClip;
  [SerializeField]
  private AudioClip _gameClip;

  private void Awake()
  {
    PlayerProfile.OnMusicStateChanged += MusicState;

    DefaultObject<IGameManager>.Value.OnGameLoaded += SetMenuMusic;
    DefaultObject<IGameManager>.Value.OnGameClose += SetMenuMusic;
    UIController.OnPlayPressed += FadeMusic;
    DefaultObject<IGameManager>.Value.OnGameBegin += SetGameMusic;
    DefaultObject<IGameManager>.Value.OnGameContinue += SetGameMusic;
    DefaultObject<IGameManager>.Value.OnGameEnd += StopMusic;

    // Applies the current music setting right away rather than waiting for the first change event.
    MusicState();
  }

  private void MusicState()
  {
    _audio.mute = !PlayerProfile.MusicState;
  }

  private void SetMenuMusic()
  {
    _audio.clip = _menuClip;
    PlayMusic();
  }

  private void SetGameMusic()
  {
    _audio.clip = _gameClip;
    PlayMusic();
  }

  private void PlayMusic()
  {
    // Volume goes back to full because an earlier FadeMusic may have tweened it down to zero.
    _audio.volume = 1f;
    _audio.Play();
  }

  private void StopMusic()
  {
    _audio.Pause();
  }

  private void FadeMusic()
  {
    _audio.DOFade(0f, 1f);
  }

  private void OnDestroy()
  {
    PlayerProfile.OnMusicStateChanged -= MusicState;

    DefaultObject<IGameManager>.Value.OnGameLoaded -= SetMenuMusic;
    DefaultObject<IGameManager>.Value.OnGameClose -= SetMenuMusic;
    UIController.OnPlayPressed -= FadeMusic;
    DefaultObject<IGameManager>.Value.OnGameBegin -= SetGameMusic;
    DefaultObject<IGameManager>.Value.OnGameContinue -= SetGameMusic;
    DefaultObject<IGameManager>.Value.OnGameEnd -= StopMusic;
  }
}
