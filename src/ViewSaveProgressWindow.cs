/*
 * Shows the best score times ten, matching the main menu, in a coloured label each time the window
 * is enabled. Save opens the user-name window outside the normal window queue and hides this one;
 * close only hides it.
 */
using UnityEngine.UI;
using UnityEngine;

public class ViewSaveProgressWindow : WindowViewBase {
    [SerializeField] private Text      _scoreLable;
    [SerializeField] private Button    _saveBtn;
    [SerializeField] private Button    _closeBtn;
    [SerializeField] private AudioClip _closeClip;

    protected override void OnEnable() {
        base.OnEnable();
        _scoreLable.text = string.Format("Your score is <color='#F9D91CFF'>{0}</color>!", PlayerProfile.BestScore*10);
    }

    public override void Initialize() {
        StartHide(eWindowName.SaveProgress);
        _saveBtn.onClick .AddListener(Save);
        _closeBtn.onClick.AddListener(Hide);
    }

    private void Save() {
        UIController.OpenWindowOutOfQueue(eWindowName.UserName);
        Hide();
    }

    private void Hide() {
        AudioController.PlaySound(_closeClip);
        Hide(eWindowName.SaveProgress);
    }
}
