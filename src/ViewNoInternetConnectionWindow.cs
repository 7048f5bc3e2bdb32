/*
 * A no-connection notice that starts hidden; its OK button plays a close sound and hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ViewNoInternetConnectionWindow : WindowViewBase {
    [SerializeField] private Button    _okBtn;
    [SerializeField] private AudioClip _closeClip;

    public override void Initialize() {
        StartHide(eWindowName.NoInternetConnection);
        _okBtn.onClick.AddListener(Hide);
    }

    private void Hide() {
        AudioController.PlaySound(_closeClip);
        Hide(eWindowName.NoInternetConnection);
    }
}
