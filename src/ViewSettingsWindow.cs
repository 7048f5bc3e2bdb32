/*
 * Settings window. Initialize reads the sound, music and remove-ads state from the profile, then
 * wires up the controls. The toggles write straight back to the profile, the name button opens the
 * user-name window, remove ads starts a store purchase and clear progress deletes all PlayerPrefs.
 * Back brings the main menu back from the pool before hiding.
 */
using Stores;
using UnityEngine;
using UnityEngine.UI;

public class ViewSettingsWindow : WindowViewBase {
    [SerializeField] private Toggle _soundTgl;
    [SerializeField] private Toggle _musicTgl;
    [SerializeField] private Button _changeNameBtn;
    [SerializeField] private Button _removeAdsBtn;
    [SerializeField] private Button _backBtn;
    [SerializeField] private Button _clearProgress;
    [SerializeField] private AudioClip _clickClip;
    [SerializeField] private AudioClip _closeClip;

    public override void Initialize() {
        StartHide(eWindowName.Settings);
        // The toggles are set before their listeners are added, so this first sync neither calls
        // the change handlers nor plays a click.
        _soundTgl.isOn = PlayerProfile.SoundState;
        _musicTgl.isOn = PlayerProfile.MusicState;

        _removeAdsBtn.gameObject.SetActive(!PlayerProfile.RemoveAds);

        _soundTgl       .onValueChanged.AddListener(ChangeSoundState);
        _musicTgl       .onValueChanged.AddListener(ChangeMusicState);
        _changeNameBtn  .onClick       .AddListener(ShowUserNameWindow);
        _removeAdsBtn   .onClick       .AddListener(RemoveAdsPressed);
        // Deletes every PlayerPrefs key directly, with no click sound or confirmation.
        _clearProgress  .onClick       .AddListener(PlayerPrefs.DeleteAll);
        _backBtn        .onClick       .AddListener(Hide);
    }

    private void Hide() {
        AudioController.PlaySound(_closeClip);
        UnityPoolManager.Instance.Pop(eWindowName.MainMenu);
        Hide(eWindowName.Settings);
    }

    private void ChangeSoundState(bool isOn) {
        AudioController.PlaySound(_clickClip);
        PlayerProfile.SoundState = isOn;
    }

    private void ChangeMusicState(bool isOn) {
        AudioController.PlaySound(_clickClip);
        PlayerProfile.MusicState = isOn;
    }

    private void ShowUserNameWindow() {
        AudioController.PlaySound(_clickClip);
        UnityPoolManager.Instance.Pop(eWindowName.UserName);
    }

    private void RemoveAdsPressed() {
        AudioController.PlaySound(_clickClip);
        
        Payments.Buy(eStoreProducts.RemoveAds, OnCompletePayment);
    }

    /// <summary>
    /// None means no purchase was completed, so nothing changes.
    /// </summary>
    private void OnCompletePayment(eStoreProducts product) {

        if(product == eStoreProducts.None) return;

        // Only the RemoveAds product changes state; any other product is ignored.
        if(product == eStoreProducts.RemoveAds) {
            PlayerProfile.RemoveAds = true;
        }
    }
}
