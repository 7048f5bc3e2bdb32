/*
 * Keeps the player's saved progress, settings, ad counters, timers and ship unlocks in static
 * fields, loading them from PlayerPrefs in the static constructor the first time the class is
 * touched. Each setter or Save method updates its field, writes the matching PlayerPrefs key and
 * calls PlayerPrefs.Save right away. Many setters then raise a static event, or send analytics or
 * network statistics, so listeners always read the already-stored value. Unlocked ships and
 * per-ship collected item counts live in small serializable classes stored as JSON strings, and
 * collecting enough items for a ship unlocks it through OpenShip. Dates are stored as the decimal
 * string of DateTime.ToBinary and read back with DateTime.FromBinary.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class PlayerProfile
{
	#region Data

	private static string _userName;

	private static int _bestScore;
	private static int _lastScore;
	private static int _totalMoney;
	private static int _totalStartLevelCount;
	private static int _totalContinueLevelCount;
	private static bool _soundState;
	private static bool _musicState;
	private static bool _removeAds;
	private static int _passedPlanetsCount;
	private static int _passedGalaxiesCount;
	private static string _registrationId;
	private static string _advertisingId;
	private static int _watchAdsCountForOpenShips;
	private static int _rewardedAdsCountShown;
	private static int _interstitialAdsCountShown;
	private static int _bannerAdsCountShown;
	private static int _rewardedAdsCountFailed;
	private static int _interstitialAdsCountFailed;
	private static int _bannerAdsCountFailed;
	private static int _sessionsCount;
	private static int _totalEndLevelCount;
	private static int _visitDayByDayCount;
	/// <summary>
	/// Filled through the VisitDayByDayTime setter in the static constructor, so the loaded or
	/// default value is written back to PlayerPrefs at once.
	/// </summary>
	private static DateTime _visitDayByDayTime;
	private static bool _visitDayByDayThreeDays;
	private static bool _visitDayByDayFiveDays;

	/// <summary>
	/// Despite the name, SaveHourBonusTimer stores the current UTC time plus 30 minutes here, not
	/// the time of the grab; on first load it defaults to the current UTC time.
	/// </summary>
	private static DateTime _lastTimeGrabHourBonus;
	private static DateTime _lastTimeGrabDailyBonus;
	private static DateTime _lastTimePlayed;
	private static DateTime _serverTime;
	/// <summary>
	/// Kept in the range 0 to 9 by the DailyBonusStep setter.
	/// </summary>
	private static int _dailyBonusStep;

	private static eShipName _shipName;

	[System.Serializable]
	public class OpenShipsData
	{
		/// <summary>
		/// This default list, holding only Rocket, is what a first run gets, because the static
		/// constructor uses the JSON of a fresh instance as the fallback string.
		/// </summary>
		public List<eShipName> OpenShips = new List<eShipName>() { eShipName.Rocket };
	}
	private static OpenShipsData _openShips;

	[System.Serializable]
	public class CollectedShipsItems
	{
		/// <summary>
		/// Starts with a Robot entry at count 0, so the first collected Robot item increments this
		/// entry rather than adding a new one.
		/// </summary>
		public List<CollectedShipItem> ShipItems = new List<CollectedShipItem>() { new CollectedShipItem(eShipName.Robot, 0) };
	}

	[System.Serializable]
	public class CollectedShipItem
	{
		public eShipName Ship;
		public int Count;

		public CollectedShipItem()
		{

		}

		public CollectedShipItem(eShipName ship, int count)
		{
			Ship = ship;
			Count = count;
		}
	}

	private static CollectedShipsItems _collectedShipItems;

	private static bool _firstPlayed;
	private static bool _tutorialPassed;
	private static bool _shownAgreement;
	private static bool _applyAgreement;

	#endregion

	/// <summary>
	/// Each event starts with an empty delegate, so raising it with no subscribers does not throw a
	/// NullReferenceException.
	/// </summary>
	public static event Action OnMoneyChange = delegate { };
	public static event Action OnWatchedAds = delegate { };
	public static event Action OnShipOpened = delegate { };
	public static event Action OnBestScoreChange = delegate { };
	public static event Action OnShownAgreementChange = delegate { };
	public static event Action OnLevelStartOrContinueChange = delegate { };
	public static event Action OnSoundsStateChanged = delegate { };
	public static event Action OnMusicStateChanged = delegate { };
	public static event Action OnRewardedAdsShown = delegate { };
	public static event Action OnRewardedAdsFailed = delegate { };
	public static event Action OnInterstitialAdsShown = delegate { };
	public static event Action OnInterstitialAdsFailed = delegate { };
	public static event Action OnBannerAdsShown = delegate { };
	public static event Action OnBannerAdsFailed = delegate { };
	public static event Action OnThreeDaysVisited = delegate { };
	public static event Action OnFiveDaysVisited = delegate { };

	#region GETTER AND SETTERS

	static PlayerProfile()
	{
		_userName = PlayerPrefs.GetString("UserName", string.Empty);

		// Sound and music go through their property setters, so loading also writes them back and
		// raises OnSoundsStateChanged and OnMusicStateChanged; outside code cannot subscribe
		// before the static constructor finishes, so only the empty delegates run. Both default to
		// 1, which means on.
		SoundState = Extensions.IntToBool(PlayerPrefs.GetInt("SoundState", 1));
		MusicState = Extensions.IntToBool(PlayerPrefs.GetInt("MusicState", 1));
        _removeAds = Extensions.IntToBool(PlayerPrefs.GetInt("RemoveAds", 0));
        _bestScore = PlayerPrefs.GetInt("BestScore", 0);
		_lastScore = PlayerPrefs.GetInt("LastScore", 0);
		_totalMoney = PlayerPrefs.GetInt("TotalMoney", 0);
		_sessionsCount = PlayerPrefs.GetInt("SessionsCount", 0);
		_totalStartLevelCount = PlayerPrefs.GetInt("TotalStartLevelCount", 0);
		_totalEndLevelCount = PlayerPrefs.GetInt("TotalEndLevelCount", 0);
		_totalContinueLevelCount = PlayerPrefs.GetInt("TotalContinueLevelCount", 0);

		_firstPlayed = Extensions.IntToBool(PlayerPrefs.GetInt("FirstPlayed", 0));
		_tutorialPassed = Extensions.IntToBool(PlayerPrefs.GetInt("TutorialPassed", 0));
		_shownAgreement = Extensions.IntToBool(PlayerPrefs.GetInt("ShownAgreement", 0));
		// Unlike the other flags, ApplyAgreement defaults to true when the key has never been
		// saved.
		_applyAgreement = Extensions.IntToBool(PlayerPrefs.GetInt("ApplyAgreement", 1));

		_passedPlanetsCount = PlayerPrefs.GetInt("PassedPlanetsCount", 0);
		_passedGalaxiesCount = PlayerPrefs.GetInt("PassedGalaxiesCount", 0);

		_rewardedAdsCountShown = PlayerPrefs.GetInt("RewardedAdsCountShown", 0);
		_interstitialAdsCountShown = PlayerPrefs.GetInt("InterstitialAdsCountShown", 0);
		_bannerAdsCountShown = PlayerPrefs.GetInt("BannerAdsCountShown", 0);

		_rewardedAdsCountFailed = PlayerPrefs.GetInt("RewardedAdsCountFailed", 0);
		_interstitialAdsCountFailed = PlayerPrefs.GetInt("InterstitialAdsCountFailed", 0);
		_bannerAdsCountFailed = PlayerPrefs.GetInt("BannerAdsCountFailed", 0);

		_watchAdsCountForOpenShips = PlayerPrefs.GetInt("WatchAdsCountForOpenShips", 0);
		_registrationId = PlayerPrefs.GetString("RegistrationId", string.Empty);
		_advertisingId = PlayerPrefs.GetString("AdvertisingId", string.Empty);

		_shipName = (eShipName)PlayerPrefs.GetInt("ShipName", 0);
		// When the key is missing, the fallback is the JSON of a new OpenShipsData, so the list
		// comes back holding Rocket.
		_openShips = JsonUtility.FromJson<OpenShipsData>(PlayerPrefs.GetString("OpenShips", JsonUtility.ToJson(new OpenShipsData())));
		_collectedShipItems = JsonUtility.FromJson<CollectedShipsItems>(PlayerPrefs.GetString("CollectedShipItems", JsonUtility.ToJson(new CollectedShipsItems())));

		// Convert.ToInt64 expects the stored string to be a ToBinary number. The defaults differ:
		// the hour bonus, last played and server time start at the current UTC time, but the daily
		// bonus starts at DateTime.MinValue.
		_lastTimeGrabHourBonus = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("LastTimeGrabHourBonus", DateTime.UtcNow.ToBinary().ToString())));
		_lastTimeGrabDailyBonus = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("LastTimeGrabDailyBonus", DateTime.MinValue.ToBinary().ToString())));
		_lastTimePlayed = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("LastTimePlayed", DateTime.UtcNow.ToBinary().ToString())));
		_serverTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("ServerTime", DateTime.UtcNow.ToBinary().ToString())));
		_dailyBonusStep = PlayerPrefs.GetInt("DailyBonusStep", 0);

		// The day-by-day visit count starts at 1, not 0.
		_visitDayByDayCount = PlayerPrefs.GetInt("VisitDayByDayCount", 1);
		VisitDayByDayTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("VisitDayByDayTime", DateTime.UtcNow.ToBinary().ToString())));

		_visitDayByDayThreeDays = Extensions.IntToBool(PlayerPrefs.GetInt("VisitDayByDayThreeDays", 0));
		_visitDayByDayFiveDays = Extensions.IntToBool(PlayerPrefs.GetInt("VisitDayByDayFiveDays", 0));


		// The setters used above already save; this call also flushes the values that were only
		// read here.
		PlayerPrefs.Save();
	}

	public static int BestScore
	{
		get
		{
			return _bestScore;
		}
		set
		{
			// Only a strictly higher score is stored. For example, with a best of 120, setting 90
			// or 120 does nothing; setting 150 saves it, raises OnBestScoreChange and sends it
			// through NetworkController.
			if (value > _bestScore)
			{
				_bestScore = value;
				PlayerPrefs.SetInt("BestScore", _bestScore);
				PlayerPrefs.Save();

				OnBestScoreChange();

				NetworkController.Instance.SendBestScore();
			}
		}
	}

	public static string RegistrationId
	{
		get
		{
			return _registrationId;
		}
		set
		{
			_registrationId = value;
			PlayerPrefs.SetString("RegistrationId", _registrationId);
			PlayerPrefs.Save();
		}
	}


	public static string AdvertisingId
	{
		get
		{
			return _advertisingId;
		}
		set
		{
			_advertisingId = value;
			PlayerPrefs.SetString("AdvertisingId", _advertisingId);
			PlayerPrefs.Save();
		}
	}

	public static string UserName
	{
		get
		{
			return _userName;
		}
		set
		{
			_userName = value;
			PlayerPrefs.SetString("UserName", _userName);
			PlayerPrefs.Save();
		}
	}

	public static bool FirstPlayed
	{
		get
		{
			return _firstPlayed;
		}
		set
		{
			_firstPlayed = value;
			PlayerPrefs.SetInt("FirstPlayed", Extensions.BoolToInt(_firstPlayed));
			PlayerPrefs.Save();
		}
	}

	public static bool TutorialPassed
	{
		get
		{
			return _tutorialPassed;
		}
		set
		{
			_tutorialPassed = value;
			PlayerPrefs.SetInt("TutorialPassed", Extensions.BoolToInt(_tutorialPassed));
			PlayerPrefs.Save();
		}
	}

	public static bool ShownAgreement
	{
		get
		{
			return _shownAgreement;
		}
		set
		{
			_shownAgreement = value;
			PlayerPrefs.SetInt("ShownAgreement", Extensions.BoolToInt(_shownAgreement));
			PlayerPrefs.Save();

			// Every assignment, including false, sends the WindowAgreementClose analytics event
			// and raises OnShownAgreementChange.
			StatisticsEventsController.SendGameAnalitics("WindowAgreementClose");

			OnShownAgreementChange();
		}
	}

	public static bool ApplyAgreement
	{
		get
		{
			return _applyAgreement;
		}
		set
		{
			_applyAgreement = value;
			PlayerPrefs.SetInt("ApplyAgreement", Extensions.BoolToInt(_applyAgreement));
			PlayerPrefs.Save();
		}
	}

	public static bool SoundState
	{
		get
		{
			return _soundState;
		}
		set
		{
			_soundState = value;
			PlayerPrefs.SetInt("SoundState", Extensions.BoolToInt(_soundState));
			PlayerPrefs.Save();

			OnSoundsStateChanged();
		}
	}

	public static bool MusicState
	{
		get
		{
			return _musicState;
		}
		set
		{
			_musicState = value;
			PlayerPrefs.SetInt("MusicState", Extensions.BoolToInt(_musicState));
			PlayerPrefs.Save();

			OnMusicStateChanged();
		}
	}

	public static bool RemoveAds
	{
		get
		{
			return _removeAds;
		}
		set
		{
			_removeAds = value;
			PlayerPrefs.SetInt("RemoveAds", Extensions.BoolToInt(_removeAds));
			PlayerPrefs.Save();
		}
	}

	public static int LastScore
	{
		get
		{
			return _lastScore;
		}
		set
		{
			_lastScore = value;
			PlayerPrefs.SetInt("LastScore", _lastScore);
			PlayerPrefs.Save();
		}
	}

	public static int PassedPlanetsCount
	{
		get
		{
			return _passedPlanetsCount;
		}
		set
		{
			_passedPlanetsCount = value;
			PlayerPrefs.SetInt("PassedPlanetsCount", _passedPlanetsCount);
			PlayerPrefs.Save();

			// Opened-planet statistics are sent on every assignment, even when the value is
			// unchanged.
			NetworkController.Instance.SendOpenedPlanetStatistics();
		}
	}

	public static int PassedGalaxiesCount
	{
		get
		{
			return _passedGalaxiesCount;
		}
		set
		{
			_passedGalaxiesCount = value;
			PlayerPrefs.SetInt("PassedGalaxiesCount", _passedGalaxiesCount);
			PlayerPrefs.Save();
		}
	}

	public static DateTime HourBonusTimer
	{
		get
		{
			return _lastTimeGrabHourBonus;
		}
	}

	public static void SaveHourBonusTimer()
	{
		// Stores a moment 30 minutes ahead of now, in UTC.
		_lastTimeGrabHourBonus = DateTime.UtcNow.AddMinutes(30);
		PlayerPrefs.SetString("LastTimeGrabHourBonus", _lastTimeGrabHourBonus.ToBinary().ToString());
		PlayerPrefs.Save();
	}

	public static DateTime LastTimeGrabDailyBonus
	{
		get
		{
			return _lastTimeGrabDailyBonus;
		}
	}

	public static void SaveTimeGrabDailyBonus(DateTime time)
	{
		_lastTimeGrabDailyBonus = time;
		PlayerPrefs.SetString("LastTimeGrabDailyBonus", _lastTimeGrabDailyBonus.ToBinary().ToString());
		PlayerPrefs.Save();
	}

	public static DateTime LastTimePlayed
	{
		get
		{
			return _lastTimePlayed;
		}
	}

	public static void SaveLastTimePlayed(DateTime time)
	{
		_lastTimePlayed = time;
		PlayerPrefs.SetString("LastTimePlayed", _lastTimePlayed.ToBinary().ToString());
		PlayerPrefs.Save();
	}

	public static DateTime ServerTime
	{
		get
		{
			return _serverTime;
		}
	}

	public static void SaveServerTime(DateTime serverTime)
	{
		_serverTime = serverTime;
		PlayerPrefs.SetString("ServerTime", _serverTime.ToBinary().ToString());
		PlayerPrefs.Save();
	}

	public static int DailyBonusStep
	{
		get
		{
			return _dailyBonusStep;
		}
		set
		{
			// Values above 9 wrap to 0, and the clamp raises negatives to 0. For example, 10
			// becomes 0, -3 becomes 0 and 7 stays 7, so repeated increments cycle through 0 to 9.
			if (value > 9)
			{
				value = 0;
			}

			_dailyBonusStep = Mathf.Clamp(value, 0, 9);
			PlayerPrefs.SetInt("DailyBonusStep", _dailyBonusStep);
			PlayerPrefs.Save();
		}
	}

	public static int TotalMoney
	{
		get
		{
			return _totalMoney;
		}
		set
		{
			// Negative values are stored as 0. For example, setting 30 - 50 stores 0, not -20.
			_totalMoney = Mathf.Clamp(value, 0, Int32.MaxValue);
			PlayerPrefs.SetInt("TotalMoney", _totalMoney);
			PlayerPrefs.Save();

			OnMoneyChange();
		}
	}

	public static int TotalStartLevelCount
	{
		get
		{
			return _totalStartLevelCount;
		}
		set
		{
			_totalStartLevelCount = value;
			PlayerPrefs.SetInt("TotalStartLevelCount", _totalStartLevelCount);
			PlayerPrefs.Save();

			// The start and continue counters both raise this same event.
			OnLevelStartOrContinueChange();
		}
	}

	public static int TotalEndLevelCount
	{
		get
		{
			return _totalEndLevelCount;
		}
		set
		{
			_totalEndLevelCount = value;
			PlayerPrefs.SetInt("TotalEndLevelCount", _totalEndLevelCount);
			PlayerPrefs.Save();

			// Analytics are sent only for the first 100 completions, with the count padded to four
			// digits (7 gives "RaceComplete_0007"). The value sent is the current LastScore times
			// 10, so LastScore must be set before this count is raised.
			if(_totalEndLevelCount <= 100)
			{
				StatisticsEventsController.SendGameAnalitics(string.Format("RaceComplete_{0:0000}", _totalEndLevelCount), LastScore * 10);
			}
		}
	}

	public static int TotalContinueLevelCount
	{
		get
		{
			return _totalContinueLevelCount;
		}
		set
		{
			_totalContinueLevelCount = value;
			PlayerPrefs.SetInt("TotalContinueLevelCount", _totalContinueLevelCount);
			PlayerPrefs.Save();

			OnLevelStartOrContinueChange();
		}
	}

	public static int SessionsCount
	{
		get
		{
			return _sessionsCount;
		}
		set
		{
			_sessionsCount = value;
			PlayerPrefs.SetInt("SessionsCount", _sessionsCount);
			PlayerPrefs.Save();

			// The session-start analytics event is sent only while the count is 500 or less.
			if(_sessionsCount <= 500)
			{
				StatisticsEventsController.SendGameAnalitics("GameSessionStart");
			}
		}
	}

	public static eShipName ShipName
	{
		get
		{
			return _shipName;
		}
		set
		{
			_shipName = value;
			PlayerPrefs.SetInt("ShipName", (int)_shipName);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Returns the live list, not a copy, so changes made through it bypass OpenShip and are not
	/// saved.
	/// </summary>
	public static List<eShipName> OpenShips
	{
		get
		{
			return _openShips.OpenShips;
		}
	}

	public static void OpenShip(eShipName ship)
	{
		// A ship that is already open is ignored: nothing is saved, no statistics are sent and
		// OnShipOpened is not raised.
		if (OpenShips.Contains(ship))
		{
			return;
		}

		_openShips.OpenShips.Add(ship);

		// The list is saved before statistics are sent and the event is raised, so handlers see
		// the saved state.
		PlayerPrefs.SetString("OpenShips", JsonUtility.ToJson(_openShips));
		PlayerPrefs.Save();

		NetworkController.Instance.SendOpenedShipStatistics(ship);

		OnShipOpened();
	}

	/// <summary>
	/// Returns the count of the first entry for the ship, or 0 when the ship has no entry.
	/// </summary>
	public static int GetCollectedShipItems(eShipName ship)
	{
		for(int i = 0; i < _collectedShipItems.ShipItems.Count; i++)
		{
			if(_collectedShipItems.ShipItems[i].Ship == ship)
			{
				return _collectedShipItems.ShipItems[i].Count;
			}
		}

		return 0;
	}	

	public static void IncreaseCollectedShipItems(eShipName ship)
	{
		bool isFounded = false;

		// The loop has no break, so every entry for the ship is incremented.
		for (int i = 0; i < _collectedShipItems.ShipItems.Count; i++)
		{
			if (_collectedShipItems.ShipItems[i].Ship == ship)
			{
				_collectedShipItems.ShipItems[i].Count++;

				isFounded = true;

				// Reaching the unlock count set in the skin properties for the ShipItems method
				// opens the ship. Later items that pass the threshold call OpenShip again, which
				// returns early because the ship is already open.
				if (_collectedShipItems.ShipItems[i].Count >= ResourcesHolder.GetShipsProperties().GetUnlockSkinPropertyByMethod(ship, eShipSkinOpenMethod.ShipItems).UnlockCount)
				{
					OpenShip(ship);
				}
			}
		}

		// A ship with no entry gets a new entry with count 1; the unlock threshold is compared
		// only when an existing entry is incremented.
		if(!isFounded)
		{
			_collectedShipItems.ShipItems.Add(new CollectedShipItem(ship, 1));
		}

		// This JSON is written after any OpenShip call above has saved its own key.
		PlayerPrefs.SetString("CollectedShipItems", JsonUtility.ToJson(_collectedShipItems));
		PlayerPrefs.Save();
	}

	public static int WatchAdsCountForOpenShips
	{
		get
		{
			return _watchAdsCountForOpenShips;
		}
		set
		{	
			_watchAdsCountForOpenShips = value;
			PlayerPrefs.SetInt("WatchAdsCountForOpenShips", _watchAdsCountForOpenShips);
			PlayerPrefs.Save();

			OnWatchedAds();
		}
	}

	/// <summary>
	/// Each ad counter setter raises its event on every assignment, even when the value is
	/// unchanged.
	/// </summary>
	public static int RewardedAdsCountShown
	{
		get
		{
			return _rewardedAdsCountShown;
		}
		set
		{
			_rewardedAdsCountShown = value;
			PlayerPrefs.SetInt("RewardedAdsCountShown", _rewardedAdsCountShown);
			PlayerPrefs.Save();

			OnRewardedAdsShown();
		}
	}

	public static int RewardedAdsCountFailed
	{
		get
		{
			return _rewardedAdsCountFailed;
		}
		set
		{
			_rewardedAdsCountFailed = value;
			PlayerPrefs.SetInt("RewardedAdsCountFailed", _rewardedAdsCountFailed);
			PlayerPrefs.Save();

			OnRewardedAdsFailed();
		}
	}

	public static int InterstitialAdsCountShown
	{
		get
		{
			return _interstitialAdsCountShown;
		}
		set
		{
			_interstitialAdsCountShown = value;
			PlayerPrefs.SetInt("InterstitialAdsCountShown", _interstitialAdsCountShown);
			PlayerPrefs.Save();

			OnInterstitialAdsShown();
		}
	}

	public static int InterstitialAdsCountFailed
	{
		get
		{
			return _interstitialAdsCountFailed;
		}
		set
		{
			_interstitialAdsCountFailed = value;
			PlayerPrefs.SetInt("InterstitialAdsCountFailed", _interstitialAdsCountFailed);
			PlayerPrefs.Save();

			OnInterstitialAdsFailed();
		}
	}

	public static int BannerAdsCountShown
	{
		get
		{
			return _bannerAdsCountShown;
		}
		set
		{
			_bannerAdsCountShown = value;
			PlayerPrefs.SetInt("BannerAdsCountShown", _bannerAdsCountShown);
			PlayerPrefs.Save();

			OnBannerAdsShown();
		}
	}

	public static int BannerAdsCountFailed
	{
		get
		{
			return _bannerAdsCountFailed;
		}
		set
		{
			_bannerAdsCountFailed = value;
			PlayerPrefs.SetInt("BannerAdsCountFailed", _bannerAdsCountFailed);
			PlayerPrefs.Save();

			OnBannerAdsFailed();
		}
	}

	public static int VisitDayByDayCount
	{
		get
		{
			return _visitDayByDayCount;
		}
		set
		{
			_visitDayByDayCount = value;
			PlayerPrefs.SetInt("VisitDayByDayCount", _visitDayByDayCount);
			PlayerPrefs.Save();
		}
	}

	public static DateTime VisitDayByDayTime
	{
		get
		{
			return _visitDayByDayTime;
		}
		set
		{
			_visitDayByDayTime = value;
			PlayerPrefs.SetString("VisitDayByDayTime", _visitDayByDayTime.ToBinary().ToString());
			PlayerPrefs.Save();
		}
	}

	public static bool VisitDayByDayThreeDays
	{
		get
		{
			return _visitDayByDayThreeDays;
		}
		set
		{
			// Once the flag is true, further assignments are ignored. While it is false, any
			// assignment, even false, is stored and raises OnThreeDaysVisited.
			if(!_visitDayByDayThreeDays)
			{
				_visitDayByDayThreeDays = value;
				PlayerPrefs.SetInt("VisitDayByDayThreeDays", Extensions.BoolToInt(_visitDayByDayThreeDays));
				PlayerPrefs.Save();

				OnThreeDaysVisited();
			}
		}
	}

	public static bool VisitDayByDayFiveDays
	{
		get
		{
			return _visitDayByDayFiveDays;
		}
		set
		{
			// Works like the three-day flag: it is locked once true, and while false every
			// assignment is stored and raises OnFiveDaysVisited.
			if (!_visitDayByDayFiveDays)
			{
				_visitDayByDayFiveDays = value;
				PlayerPrefs.SetInt("VisitDayByDayFiveDays", Extensions.BoolToInt(_visitDayByDayFiveDays));
				PlayerPrefs.Save();

				OnFiveDaysVisited();
			}
		}
	}
	#endregion
}
