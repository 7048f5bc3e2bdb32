using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The terms agreement popup. A toggle controls whether the confirm button or the close button is
/// usable. Both buttons record the choice in the profile and then close the window.
/// </summary>
public class ViewAgreementWindow : WindowViewBase
{
    #region Inspector fields

    [SerializeField] private Toggle _agreeTgl;
    [SerializeField] private Button _termsOfUseBtn;
    [SerializeField] private Button _privacyPolicyBtn;
    [SerializeField] private Button _confirmBtn;

    [SerializeField] private AudioClip _closeClip;

    [SerializeField] private Button _closeBtn;

    #endregion

    public override void Initialize()
    {
        // The window starts hidden and appears only when UIController dequeues it.
        StartHide(eWindowName.Agreement);

        _closeBtn.onClick.AddListener(RegectAndHide);
        _confirmBtn.onClick.AddListener(ConfirmAndHide);
        _termsOfUseBtn.onClick.AddListener(ShowTermsOfUse);
        _privacyPolicyBtn.onClick.AddListener(ShowPrivacyPolicy);
        _agreeTgl.onValueChanged.AddListener(AgreeTglChangeValue);

        // Set after the listener is added, so a change from off runs AgreeTglChangeValue and
        // brings the buttons in line.
        _agreeTgl.isOn = true;
    }

    private void AgreeTglChangeValue(bool isOn)
    {
        // The close button shows only while the toggle is off, and confirm works only while it is
        // on.
        _closeBtn.gameObject.SetActive(!isOn);

        _confirmBtn.interactable = isOn;
    }

    private void ShowPrivacyPolicy()
    {
        // Opens the privacy policy page outside the app.
        Application.OpenURL("https://www.norretor.example/page/privacy-policy/");
    }

    private void ShowTermsOfUse()
    {
        Application.OpenURL("https://www.norretor.example/page/terms-of-use/");
    }

    private void RegectAndHide()
    {
        // Closing without agreeing stores false.
        PlayerProfile.ApplyAgreement = false;
        Hide();
    }

    private void ConfirmAndHide()
    {
        PlayerProfile.ApplyAgreement = true;
        Hide();
    }

    private void Hide()
    {
        AudioController.PlaySound(_closeClip, 0.05f);

        // A player who has not played yet is started into the game as the window closes.
        if(!PlayerProfile.FirstPlayed)
        {
            DefaultObject<IGameManager>.Value.GameBegin();
        }

        // Marks the agreement as shown whichever choice was made.
        PlayerProfile.ShownAgreement = true;

        Hide(eWindowName.Agreement);
    }
}
