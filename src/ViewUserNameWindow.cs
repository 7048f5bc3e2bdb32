/*
 * Lets the player enter a name. Each edit collapses runs of whitespace to one space and drops
 * leading spaces, and save is enabled only while text remains. Saving trims the name into the
 * profile. For a first-time name it also sends the best score and, if the player is online, hides
 * any shown settings and main menu windows and opens the leaderboard.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class ViewUserNameWindow : WindowViewBase {
    [SerializeField] private InputField _playerNameInput;
    [SerializeField] private Button     _savePlayerNameBtn;
    [SerializeField] private AudioClip  _closeClip;

    protected override void OnEnable() {
        base.OnEnable();
        _playerNameInput.Select();
        // Save is re-evaluated on each show, because Initialize may have prefilled the field.
        SaveBtnStatus(_playerNameInput.text.Length > 0);
    }

    public override void Initialize() {
        StartHide(eWindowName.UserName);
        if(!string.IsNullOrEmpty(PlayerProfile.UserName)) {
            _playerNameInput.text = PlayerProfile.UserName;
        }
        _savePlayerNameBtn.onClick.AddListener(SavePlayerName);
        _playerNameInput.onValueChanged.AddListener(OnEditName);
        // The validator returns each character unchanged, so all input is accepted.
        _playerNameInput.onValidateInput += OnValidateName;
    }

    private void Hide() {
        Hide(eWindowName.UserName);
    }

    private char OnValidateName(string str, int pos, char validateChar) {
        return validateChar;
    }

    private void OnEditName(string playerName) {
        // For example, "  Ann   Lee " becomes "Ann Lee " here; the trailing space is removed only
        // when the name is saved.
        _playerNameInput.text = Regex.Replace(playerName, "\\s+", " ").TrimStart(' ');
        SaveBtnStatus(!string.IsNullOrEmpty(_playerNameInput.text));
    }

    private bool IsValidPlayerName() {
        return !string.IsNullOrEmpty(_playerNameInput.text);
    }

    private void SavePlayerName() {
        if(!IsValidPlayerName()) return;
        
        AudioController.PlaySound(_closeClip);
        // Disabling save blocks a second save while the connection check is pending.
        SaveBtnStatus(false);
        
        // The previous name is kept to tell a first save from a rename; only a first save sends
        // the score and opens the leaderboard.
        string playerName = PlayerProfile.UserName;
        PlayerProfile.UserName = _playerNameInput.text.Trim(' ');
        
        if(string.IsNullOrEmpty(playerName)) {
            NetworkController.Instance.SendBestScore();
            NetworkController.Instance.CheckInternetConnection(true, isConnected => {
                                                                      if(isConnected) {
                                                                          // Any shown settings and main menu windows are
                                                                          // pushed back to the pool, leaving the leaderboard
                                                                          // as the open window.
                                                                          if(UnityPoolManager.Instance.GetBaseWindowObject<WindowViewBase>(eWindowName.Settings).IsWindowShown) {
                                                                              UnityPoolManager.Instance.Push(eWindowName.Settings, UnityPoolManager.Instance.GetBaseWindowObject(eWindowName.Settings));
                                                                          }
                                                                          if(UnityPoolManager.Instance.GetBaseWindowObject<WindowViewBase>(eWindowName.MainMenu).IsWindowShown) {
                                                                              UnityPoolManager.Instance.Push(eWindowName.MainMenu, UnityPoolManager.Instance.GetBaseWindowObject(eWindowName.MainMenu));
                                                                          }
                                                                          
                                                                          UIController.OpenWindow(eWindowName.Leaderboard);
                                                                      }
                                                                      // The window hides whether or not the connection
                                                                      // check succeeded.
                                                                      Hide();
                                                                  });
        }
        else {
            Hide();
        }
    }

    private void SaveBtnStatus(bool interactable) {
        _savePlayerNameBtn.interactable = interactable;
    }
}
