using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup with one button that resumes the game and hides the window.
/// </summary>
public class ViewContinueGameWindow : WindowViewBase
{
    #region Inspector fields

    [SerializeField] private Button _continueBtn;

    [SerializeField] private AudioClip _clickClip;

    #endregion

    #region Unity

    protected override void Start()
    {
        base.Start();

        // The listener is added in Start, while Initialize only hides the window.
        _continueBtn.onClick.AddListener(ContinueGamePressed);
    }

    #endregion

    private void ContinueGamePressed()
    {
        // Plays the click sound, resumes through the game manager, then hides.
        AudioController.PlaySound(_clickClip, 0.05f);

        DefaultObject<IGameManager>.Value.GameContinue();
        Hide();
    }

    public override void Initialize()
    {
        StartHide(eWindowName.ContinueGame);
    }

    private void Hide()
    {
        Hide(eWindowName.ContinueGame);
    }
}
