/*
 * Drives the main menu. It shows the coin total and best score, lets the player step through ship
 * skins with buttons or a background swipe, runs the bonus countdown and starts a game. Initialize
 * ties show and hide to game-manager events, and OnDestroy removes the same handlers. Start builds
 * each skin once under the rocket panel. Changing skin turns the current skin edge-on with a tween
 * and swaps in the new one when that tween completes. Pressing play stores the chosen ship in the
 * profile, triggers the rocket animation and tells the game manager to begin a second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ViewMainMenuWindow : WindowViewBase {
    [SerializeField] private Transform _moneyIcon;
    [SerializeField] private Text      _moneyText;
    [SerializeField] private Text      _bestScoreText;
    [SerializeField] private Button    _leaderboardBtn;
    [SerializeField] private Button    _planetsBtn;
    [SerializeField] private Button    _dailyBonusBtn;
    [SerializeField] private GameObject _dailyBonusTimerPanel;
    [SerializeField] private Text       _dailyBonusTimerText;
    [SerializeField] private Button     _settingsBtn;
    [SerializeField] private PointerOnObject _backgroundEvents;

    [SerializeField] private Button _prevSkinBtn;
    [SerializeField] private Button _nextSkinBtn;

    [Header("Rocket")]
    [SerializeField] private Animator _rocketAnim;
    [SerializeField] private Transform _rocketPanel;
    [SerializeField] private Transform _rocketNozzle;

    /// <summary>
    /// OnDisable deactivates these emitters, so they are off whenever the menu appears again.
    /// </summary>
    [SerializeField] private CloudsEmiter[] _smokeParticlesForStart;

    [Header("Bottom Buttons")]
    [SerializeField] private Transform _skinButtonsPanel;

    [SerializeField] private Button _playBtn;

    [SerializeField] private AudioClip _clickClip;
    [SerializeField] private AudioClip _swipeSkinsClip;
    [SerializeField] private AudioClip _startBtnClickClip;
    [SerializeField] private AudioClip _starPickUpClip;
    
    /// <summary>
    /// The selected skin, which is written to the profile only when play is pressed.
    /// </summary>
    private eShipName _currShipSkin;
    /// <summary>
    /// Position of _currShipSkin in SkinsOrder, kept within 0 to count minus 1 by ChangeSkin.
    /// </summary>
    private int _currSkinIndex;
    
    /// <summary>
    /// The skin object on screen. It lags behind _currShipSkin until the turn tween finishes.
    /// </summary>
    private ShipSkin _shipSkin;

    private TimeSpan _dailyBonusTimer;

    /// <summary>
    /// One instantiated skin for each SkinsOrder entry, keyed by ship name and reused on every
    /// switch.
    /// </summary>
    private Dictionary<eShipName, ShipSkin> _skins;

    /// <summary>
    /// Re-enables play, which PlayPressed and ChangeSkin turn off, and refreshes both labels each
    /// time the window appears. The agreement window opens whenever the profile has not recorded it
    /// as shown.
    /// </summary>
    protected override void OnEnable(){
        base.OnEnable();
        _playBtn.interactable = true;
        
        SetMoneyAmountTotal();
        SetBestScore();
        
        if(!PlayerProfile.ShownAgreement) {
            UIController.OpenWindow(eWindowName.Agreement);
        }
    }

    protected override void Start() {
        base.Start();

        _playBtn.onClick.AddListener(PlayPressed);
        
        InitSkins();
        
        _dailyBonusBtn.onClick.AddListener(GetDailyBonusPressed);
        _settingsBtn  .onClick.AddListener(SettingsPressed);
        _leaderboardBtn   .onClick.AddListener(LeaderboardPressed);
        _planetsBtn   .onClick.AddListener(PlanetsPressed);

        _prevSkinBtn.onClick.AddListener(PrevSkinPressed);
        _nextSkinBtn.onClick.AddListener(NextSkinPressed);
        
        // Only the sign of the first drag delta is read, so one drag moves at most one skin.
        _backgroundEvents.onBeginDrag.AddListener(v => {
                                                      SwipeSkins(v.delta);
                                                  });
    }

    private void LeaderboardPressed(){
        AudioController.PlaySound(_clickClip);
        // The leaderboard opens only if the check reports a connection; otherwise the menu stays
        // open.
        NetworkController.Instance.CheckInternetConnection(true, isConnected => {
                                                                  if(!isConnected) return;
                                                                  
                                                                  UnityPoolManager.Instance.Pop(eWindowName.Leaderboard);
                                                                  Hide();
                                                              });
    }

    private void PlanetsPressed(){
        AudioController.PlaySound(_clickClip);
        UnityPoolManager.Instance.Pop(eWindowName.Planets);
        Hide();
    }

    private void SettingsPressed(){
        AudioController.PlaySound(_clickClip);
        UnityPoolManager.Instance.Pop(eWindowName.Settings);
        Hide();
    }

    public override void OnDisable() {
        base.OnDisable();
        
        _smokeParticlesForStart.ForEach(p => {
                                            p.gameObject.SetActive(false);
                                        });
        
        // Puts the rocket back at the panel origin after a launch, so the menu shows it in place
        // next time.
        _rocketPanel.localPosition = Vector2.zero;
    }

    /// <summary>
    /// Removes exactly the handlers added in Initialize; otherwise the static events would keep
    /// calling into a destroyed window.
    /// </summary>
    private void OnDestroy() {
        DefaultObject<IGameManager>.Value.OnGameLoaded   -= Show;
        DefaultObject<IGameManager>.Value.OnGameBegin    -= Hide;
        DefaultObject<IGameManager>.Value.OnGameContinue -= Hide;
        DefaultObject<IGameManager>.Value.OnGameEnd      -= Hide;
        UIController.OnPlayedStarsAnim       -= PlayStarsAnim;
        PlayerProfile.OnMoneyChange          -= SetMoneyAmountTotal;
    }

    /// <summary>
    /// Starts hidden, shows on game load, and hides on game begin, continue and end. Money changes
    /// update the label live.
    /// </summary>
    public override void Initialize() {
        StartHide(eWindowName.MainMenu);
        DefaultObject<IGameManager>.Value.OnGameLoaded   += Show;
        DefaultObject<IGameManager>.Value.OnGameBegin    += Hide;
        DefaultObject<IGameManager>.Value.OnGameContinue += Hide;
        DefaultObject<IGameManager>.Value.OnGameEnd      += Hide;
        UIController.OnPlayedStarsAnim       += PlayStarsAnim;
        PlayerProfile.OnMoneyChange          += SetMoneyAmountTotal;
    }

    private void Hide() {
        Hide(eWindowName.MainMenu);
    }

    private void Show() {
        Show(eWindowName.MainMenu);
    }

    private void SetMoneyAmountTotal() {
        _moneyText.text = PlayerProfile.TotalMoney.ToString();
    }

    private void SetBestScore() {
        // The stored best score is shown times ten, so 37 displays as 370, the same factor the
        // save-progress window uses.
        _bestScoreText.text = (10* PlayerProfile.BestScore).ToString();
    }

    /// <summary>
    /// Every skin in SkinsOrder is instantiated once and hidden; _currSkinIndex becomes the profile
    /// ship's position in that order, or stays 0 if the ship is not listed.
    /// </summary>
    private void InitSkins() {
        _skins = new Dictionary<eShipName, ShipSkin>();
        int index = 0;
        foreach(eShipName shipName in ResourcesHolder.GetShipsProperties().SkinsOrder) {
            _skins.Add(shipName, Instantiate(ResourcesHolder.GetShipsProperties().GetSkinProperty(shipName).ShipSkinPrefab, _rocketPanel));
            _skins[shipName].gameObject.SetActive(false);
            if(shipName == PlayerProfile.ShipName) {
                _currSkinIndex = index;
            }
            index++;
        }
        
        _currShipSkin = PlayerProfile.ShipName;
        
        // Requires the profile ship to be listed in SkinsOrder, because a lookup of an unlisted
        // name in the dictionary throws.
        _shipSkin = _skins[_currShipSkin];
        _shipSkin.Activate(_currShipSkin, _skinButtonsPanel, _playBtn);
        
        CheckSkinBtnsStatus();
    }

    private void SwipeSkins(Vector2 dir) {
        // A positive x (swipe right) goes to the previous skin and a negative x to the next; zero
        // does nothing.
        if(dir.x > 0) PrevSkinPressed();
        else if(dir.x < 0) NextSkinPressed();
    }

    private void PrevSkinPressed() {
        ChangeSkin(-1);
    }

    private void NextSkinPressed() {
        ChangeSkin(+1);
    }

    /// <summary>
    /// value is -1 or +1. A step past either end is ignored, with no sound. For example, with 5
    /// skins at index 4, +1 gives 5, which is at least 5, so the method returns.
    /// </summary>
    private void ChangeSkin(int value) {
        if(_currSkinIndex + value >= _skins.Count 
           || _currSkinIndex + value < 0) return;
        
        AudioController.PlaySound(_swipeSkinsClip);
        
        _currSkinIndex += value;
        
        _currShipSkin = ResourcesHolder.GetShipsProperties().SkinsOrder[_currSkinIndex];
        
        _shipSkin.Deactivate();

        // Play stays off while the skin turns; SetNewSkin then passes the button to the new skin's
        // Activate.
        _playBtn.interactable = false;

        // The nozzle and the old skin both turn 90 degrees about Y in the step's direction over
        // 0.25 s, which leaves them edge-on. The swap happens only when the skin tween completes.
        _rocketNozzle.DORotate(90f * value * Vector3.up, .25f);
        _shipSkin.transform   .DORotate(90f * value * Vector3.up, .25f).OnComplete(SetNewSkin);
        
        // The arrow buttons update from the new index at once, before the swap finishes.
        CheckSkinBtnsStatus();
    }

    /// <summary>
    /// Runs from the turn tween. Copying position and rotation starts the new skin edge-on where
    /// the old one was, and then both turn back to zero.
    /// </summary>
    private void SetNewSkin() {
        GameObject oldSkin = _shipSkin.gameObject;
        
        _shipSkin.DestroyButtonsForOpenShip();

        oldSkin.SetActive(false);
        
        _shipSkin = _skins[_currShipSkin];
        _shipSkin.transform.position = oldSkin.transform.position;
        _shipSkin.transform.rotation = oldSkin.transform.rotation;
        
        _shipSkin.Activate(_currShipSkin, _skinButtonsPanel, _playBtn);

        _rocketNozzle.DORotate(Vector3.zero, .25f);
        _shipSkin.transform.DORotate(Vector3.zero, .25f);
    }

    private void CheckSkinBtnsStatus() {
        _prevSkinBtn.interactable = _currSkinIndex != 0;
        // Prev is off at index 0 and next is off at the last index; with a single skin, both are
        // off.
        _nextSkinBtn.interactable = _currSkinIndex + 1 < _skins.Count;
    }
    
    private void Update() {
        ChangeDailyBonusTimer();
    }
    
    private void ChangeDailyBonusTimer() {
        // HourBonusTimer is read as a UTC time; the remainder is how long until it arrives.
        _dailyBonusTimer = PlayerProfile.HourBonusTimer.Subtract(DateTime.UtcNow);
        
        if(_dailyBonusTimer.TotalSeconds > 0) {
            // Only the Minutes and Seconds parts are shown, so 1 h 5 m 3 s reads 05:03.
            _dailyBonusTimerText.text = string.Format("{0:00}:{1:00}", _dailyBonusTimer.Minutes, _dailyBonusTimer.Seconds);
        }
        
        // The panel hides once the time has been reached.
        _dailyBonusTimerPanel.SetActive(_dailyBonusTimer.TotalSeconds > 0);
    }

    private void GetDailyBonusPressed() {
        AudioController.PlaySound(_clickClip);
        
        NetworkController.Instance.CheckInternetConnection(true, isConnected => {
                                                                  if(!isConnected) return;
                                                                  
                                                                  // DailyBonusCallback runs only as the rewarded ad's
                                                                  // completion callback, after the connection check
                                                                  // has passed.
                                                                  AdsManager.ShowRewardedAd(DailyBonusCallback);
                                                              });
    }

    private void DailyBonusCallback() {
        // The new bonus time is saved first, so the next Update restarts the countdown, and then
        // 100 is awarded through the star animation.
        PlayerProfile.SaveHourBonusTimer();
        PlayStarsAnim(100);
    }

    /// <summary>
    /// Spawns ten coin icons at random viewport points between 10% and 90% on each axis. Each grows
    /// to double size after a random delay, shrinks back and flies to the money icon. Each arrival
    /// adds starsCount / 10 with integer division, so 100 gives ten payments of 10 and 95 gives ten
    /// payments of 9.
    /// </summary>
    private void PlayStarsAnim(int starsCount) {
        //stars pop up
        for(int i = 0; i < 10; i++) {
            Vector3   worldPos = DefaultObject<IGameSceneConfig>.Value.GameCamera.ViewportToWorldPoint(new Vector2(UnityEngine.Random.Range(0.1f, 0.9f), UnityEngine.Random.Range(0.1f, 0.9f)));
            Transform star     = Instantiate(_moneyIcon, worldPos, Quaternion.identity, _dailyBonusBtn.transform);

            star.localPosition = star.localPosition.ToXYVector3();
            star.localScale    = Vector3.zero;

            star.DOScale(Vector3.one * 2f, UnityEngine.Random.Range(0.3f, 0.5f)).SetDelay(UnityEngine.Random.Range(0.2f, 0.5f)).OnComplete(() => {
                                                                                                                                               star.DOScale(Vector3.one, UnityEngine.Random.Range(0.15f, 0.25f)).OnComplete(() => {
                                                                                                                                                                                                                                                // Reparenting to the money icon makes the local move
                                                                                                                                                                                                                                                // to zero end on the icon itself.
                                                                                                                                                                                                                                                star.parent = _moneyIcon;
                                                                                                                                                                                                                                                star.DOLocalMove(Vector3.zero, .5f).OnComplete(() => {
                                                                                                                                                                                                                                                                                                   Destroy(star.gameObject);
                                                                                                                                                                                                                                                                                                   AudioController.PlaySound(_starPickUpClip);
                                                                                                                                                                                                                                                                                                   PlayerProfile.TotalMoney += starsCount / 10;
                                                                                                                                                                                                                                                                                               });
                                                                                                                                                                                                                                            });
                                                                                                                                           });
        }
    }

    private void PlayPressed() {
        AudioController.PlaySound(_startBtnClickClip);
        // Disabling play blocks repeat presses. The profile ship changes only here, so browsing
        // skins alone leaves the profile unchanged.
        _playBtn.interactable = false;

        PlayerProfile.ShipName = _currShipSkin;
        UIController.PlayPressed();
        StartCoroutine(StartGame());
    }

    private IEnumerator StartGame() {
        _rocketAnim.SetTrigger("Start");

        // The one-second wait lets the rocket's start animation play before the game begins, which
        // then hides this window through OnGameBegin.
        yield return new WaitForSeconds(1f);
        DefaultObject<IGameManager>.Value.GameBegin();
    }
}
