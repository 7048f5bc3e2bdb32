/*
 * Runs the lose screen that the game manager's OnGameEnd shows. It stores the run as the best
 * score, shows money, scores and galaxy progress, and offers a continue by rewarded ad or by
 * paying the continue price. A countdown closes the game when it runs out. OnEnable refreshes
 * every panel and restarts the timer, and Update runs the countdown. Only one rewarded ad is
 * allowed per run, since _adsWatched is cleared only on OnGameBegin.
 */
using UnityEngine;
using UnityEngine.UI;

public class ViewLoseWindow : WindowViewBase
{
	[SerializeField]
	private Text _moneyText = null;

	[SerializeField]
	private Text _lastScoreText = null;

	[SerializeField]
	private Text _bestScoreText = null;

	[Header("Continue Panel")]
	[SerializeField]
	private GameObject _continuePanel = null;
	[SerializeField]
	private Image _timerFill = null;
	[SerializeField]
	private Text _timerText = null;

    [SerializeField]
	private Button _watchAdBtn = null;
	[SerializeField]
	private Button _continueBtn = null;
	[SerializeField]
	private Text _continuePriceText = null;

	[Header("Try Again Panel")]
	[SerializeField]
	private GameObject _tryAgainPanel = null;
	[SerializeField]
	private Button _tryAgainBtn = null;

	[Header("Galaxies Panel")]
	[SerializeField]
	private RectTransform _galaxyPathFillParent = null;
	[SerializeField]
	private RectTransform _galaxyPathFill = null;
	[SerializeField]
	private Text _progressText = null;
	[SerializeField]
	private Image _currGalaxyIcon = null;
	[SerializeField]
	private Image _nextGalaxyIcon = null;
	[SerializeField]
	private Button _mainMenuBtn = null;

	[SerializeField]
	private AudioClip _clickClip = null;

	/// <summary>
	/// Countdown length in seconds, limited to 0 to 30 in the Inspector.
	/// </summary>
	[Range(0, 30)]
	[SerializeField]
	private int _timerDefault = 10;
	private bool _adsWatched = false;
	private float _timerCurr = 0;

	/// <summary>
	/// Set once either continue button is used, and cleared each time the window is enabled.
	/// </summary>
	private bool _continuePressed = false;

	/// <summary>
	/// Interstitial pacing is static, so it is shared by every instance. SetAdsStep draws the step
	/// from 2 to 5, since Unity's int Random.Range excludes its upper bound, hence the + 1.
	/// </summary>
	private static int _showAdsCountMin = 2;
	private static int _showAdsCountMax = 5;
	private static int _showAdsStep;
	private static int _showAdsCountCurr = 0;

	protected override void OnEnable()
	{
		base.OnEnable();
		// SetBestScore runs before SetPlanetsAmountBySession so the best score text shows the
		// value just written.
		SetBestScore();
		SetMoneyAmountTotal();
		SetPlanetsAmountBySession();
		SetInfoForContinueGame();
		SetGalaxiesIcons();
		_timerCurr = _timerDefault;
		_continuePressed = false;
		SetPlanetsProggressBar();

		PanelsActivity();
	}

	protected override void Start()
	{
		base.Start();
		SetAdsStep();
		_mainMenuBtn.onClick.AddListener(ToMainMenu);
		_watchAdBtn.onClick.AddListener(WatchAdAndContinuePressed);
		_continueBtn.onClick.AddListener(ContinueGamePressed);
		_tryAgainBtn.onClick.AddListener(TryAgainPressed);
	}

	private void OnDestroy()
	{
		// Removes the subscriptions made in Initialize.
		DefaultObject<IGameManager>.Value.OnGameBegin -= Hide;
		DefaultObject<IGameManager>.Value.OnGameBegin -= ResetAdsWatched;
		DefaultObject<IGameManager>.Value.OnGameContinue -= Hide;
		DefaultObject<IGameManager>.Value.OnGameEnd -= Show;
		DefaultObject<IGameManager>.Value.OnGameClose -= Hide;
		PlayerProfile.OnMoneyChange -= SetMoneyAmountTotal;
	}

	#region Window logic

	public override void Initialize()
	{
		base.StartHide(eWindowName.Lose);
		DefaultObject<IGameManager>.Value.OnGameBegin += Hide;
		DefaultObject<IGameManager>.Value.OnGameBegin += ResetAdsWatched;
		DefaultObject<IGameManager>.Value.OnGameContinue += Hide;
		DefaultObject<IGameManager>.Value.OnGameEnd += Show;
		DefaultObject<IGameManager>.Value.OnGameClose += Hide;
		PlayerProfile.OnMoneyChange += SetMoneyAmountTotal;
	}

	private void Hide()
	{
		base.Hide(eWindowName.Lose);
	}

	private void Show()
	{
		base.Show(eWindowName.Lose);
	}

	private void ResetAdsWatched()
	{
		_adsWatched = false;
	}
	#endregion

	private void Update()
	{
		// While no continue was pressed, ToMainMenu is called only in the frame the timer first
		// drops below zero, because later frames return here.
		if (_timerCurr < 0 && !_continuePressed)
			return;

		_timerCurr -= Time.deltaTime;
		// N0 rounds to whole seconds, and the fill is the remaining share: 4.2 s of 10 shows "4"
		// and fills 0.42, and because it is at most 5 but above 3, it turns yellow.
		_timerText.text = _timerCurr.ToString("N0");
		_timerFill.fillAmount = _timerCurr / _timerDefault;

		if (_timerCurr <= 3)
		{
			_timerFill.color = Color.red;
			_timerText.color = Color.red;
		}
		else if (_timerCurr <= 5)
		{
			_timerFill.color = Color.yellow;
			_timerText.color = Color.yellow;
		}
		else
		{
			_timerFill.color = Color.white;
			_timerText.color = Color.white;
		}

		if (_timerCurr < 0)
		{
			ToMainMenu();
		}
	}

	private void PanelsActivity()
	{
		// The continue panel appears if at least one way to continue is possible;
		// SetInfoForContinueGame enables the two buttons separately.
		_continuePanel.SetActive(AdsAvailable() || IsAnoughtMoneyForContinue());
	}

	private void SetPlanetsProggressBar()
	{
		// Fill width is the passed share of the galaxy: a 400-unit parent with 3 of 12 planets
		// gives a 100-unit fill and "25%".
		_galaxyPathFill.sizeDelta = new Vector2(_galaxyPathFillParent.rect.width * GalaxyController.PlanetPassedInGalaxy / GalaxyController.PlanetTotalCount, 0);
		_progressText.text = string.Format("{0:N0}%", (float)GalaxyController.PlanetPassedInGalaxy / GalaxyController.PlanetTotalCount * 100);
	}

	private void SetMoneyAmountTotal()
	{
		_moneyText.text = PlayerProfile.TotalMoney.ToString();
	}

	private void SetBestScore()
	{
		// The save-progress window opens only for a player with no name whose stored best is above
		// zero and below this run's planet count.
		if (string.IsNullOrEmpty(PlayerProfile.UserName) 
			&& PlayerProfile.BestScore > 0 
			&& PlayerProfile.BestScore < DefaultObject<IGameManager>.Value.PlanetPassedCount())
		{
			UIController.OpenWindow(eWindowName.SaveProgress);
		}
		// The profile keeps only a higher count, so a lower run leaves the best score as it is.
		PlayerProfile.BestScore = DefaultObject<IGameManager>.Value.PlanetPassedCount();
	}

	private void SetPlanetsAmountBySession()
	{
		_lastScoreText.text = (10 * DefaultObject<IGameManager>.Value.PlanetPassedCount()).ToString();
		_bestScoreText.text = (10 * PlayerProfile.BestScore).ToString();
	}

	private void SetInfoForContinueGame()
	{
		_continuePriceText.text = DefaultObject<IGameManager>.Value.ContinueGamePrice().ToString();
		_watchAdBtn.interactable = AdsAvailable();
		_continueBtn.interactable = IsAnoughtMoneyForContinue();
		// Each button's Animator runs only while that button can be pressed.
		_watchAdBtn.GetComponent<Animator>().enabled = _watchAdBtn.interactable;
		_continueBtn.GetComponent<Animator>().enabled = _continueBtn.interactable;
	}

	private bool AdsAvailable()
	{
		return AdsManager.IsRewardedAdsReady() && !_adsWatched;
	}

	private bool IsAnoughtMoneyForContinue()
	{
		return PlayerProfile.TotalMoney >= DefaultObject<IGameManager>.Value.ContinueGamePrice();
	}

	private void SetGalaxiesIcons()
	{
		_currGalaxyIcon.sprite = ResourcesHolder.GetGalaxiesProperties().Galaxies[GalaxyController.GalaxyIndex].GalaxyImage;
		_nextGalaxyIcon.sprite = ResourcesHolder.GetGalaxiesProperties().Galaxies[GalaxyController.NextGalaxyIndex].GalaxyImage;
	}

	private void ToMainMenu()
	{
		AudioController.PlaySound(_clickClip, 0.05f);
		DefaultObject<IGameManager>.Value.GameClose();
	}

    private void ShowInterstitionalAds()
    {
        // Counts calls and shows an interstitial when the count reaches the step (for example, on
        // the 3rd call for a step of 3), then resets the count and draws a new step.
        _showAdsCountCurr++;
        if (_showAdsCountCurr >= _showAdsStep)
        {
            _showAdsCountCurr = 0;
            SetAdsStep();
            AdsManager.ShowInterstitialAd();
        }
    }

    private void SetAdsStep()
    {
        _showAdsStep = Random.Range(_showAdsCountMin, _showAdsCountMax + 1);
    }

    private void WatchAdAndContinuePressed()
	{
		AudioController.PlaySound(_clickClip, 0.05f);
		_continuePressed = true;
		// _continuePressed is set before the ad plays; the window is hidden and the game continued
		// only in the callback passed to ShowRewardedAd.
		AdsManager.ShowRewardedAd(() => {
			_adsWatched = true;
			Hide();
			UnityPoolManager.Instance.Pop(eWindowName.ContinueGame);
			DefaultObject<IGameManager>.Value.PreGameContinue();
		});
	}

	private void ContinueGamePressed()
	{
		// The money is checked again here, because the button's interactable state is set only
		// when the window is enabled.
		if (IsAnoughtMoneyForContinue())
		{
			AudioController.PlaySound(_clickClip, 0.05f);
			_continuePressed = true;
			Hide();
			// Payment is taken before the continue window is popped and PreGameContinue is called.
			DefaultObject<IGameManager>.Value.PaidForContinueGame();
			UnityPoolManager.Instance.Pop(eWindowName.ContinueGame);
			DefaultObject<IGameManager>.Value.PreGameContinue();
		}
	}

	private void TryAgainPressed()
	{
		AudioController.PlaySound(_clickClip, 0.05f);
		// GameBegin is only a transition from a closed game, so the run is closed first and the
		// new one begins once the close has finished.
		System.Action begin = null;
		// begin is declared before it is assigned so that the lambda can unsubscribe itself, which
		// makes it run on the first OnGameClose only.
		begin = () => { DefaultObject<IGameManager>.Value.OnGameClose -= begin; DefaultObject<IGameManager>.Value.GameBegin(); };
		DefaultObject<IGameManager>.Value.OnGameClose += begin;
		DefaultObject<IGameManager>.Value.GameClose();
	}
}
