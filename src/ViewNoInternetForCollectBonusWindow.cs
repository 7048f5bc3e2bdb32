/*
 * Follows the same pattern as the no-connection window under the NoInternetForCollectBonus name:
 * it starts hidden, and OK plays a close sound and hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ViewNoInternetForCollectBonusWindow : WindowViewBase {
    [SerializeField] private Button    _okBtn;
    [SerializeField] private AudioClip _closeClip;

    public override void Initialize() {
        StartHide(eWindowName.NoInternetForCollectBonus);
        _okBtn.onClick.AddListener(Hide);
    }

    private void Hide() {
        AudioController.PlaySound(_closeClip);
        Hide(eWindowName.NoInternetForCollectBonus);
    }
}
