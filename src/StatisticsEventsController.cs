/*
 * Turns counter changes reported by PlayerProfile into analytics events. Awake initializes
 * GameAnalytics and subscribes a handler to each listed PlayerProfile event. Each handler reads
 * the current counter from PlayerProfile and sends a running-total event; for games and shown ads
 * it also sends a one-off milestone event when the counter is exactly 5, 10, 20, 50, 100, 200 or
 * 500. Every event goes through SendFirebaseAnalitics, which passes it on to Firebase,
 * FacebookController, NetworkController and GameAnalytics, and OnDestroy removes the same
 * subscriptions.
 */
using Facebook.Unity;
using Firebase.Analytics;
using GameAnalyticsSDK;
using UnityEngine;

public class StatisticsEventsController : MonoBehaviour
{

    /// <summary>
    /// Counts both fresh level starts and continues, so a continue advances the gameplay milestones
    /// just as a new start does.
    /// </summary>
    private int TotalGamesRestarts
    {
        get
        {
            return PlayerProfile.TotalStartLevelCount + PlayerProfile.TotalContinueLevelCount;
        }
    }

    /// <summary>
    /// Sum of shown rewarded, interstitial and banner ads; failed ads are not included.
    /// </summary>
    private int TotalAdsShown
    {
        get
        {
            return PlayerProfile.RewardedAdsCountShown + PlayerProfile.InterstitialAdsCountShown + PlayerProfile.BannerAdsCountShown;
        }
    }

    private void Awake()
    {
        // Initialized before the subscriptions, so GameAnalytics is ready before any handler can
        // send a progression event.
        GameAnalytics.Initialize();
        PlayerProfile.OnLevelStartOrContinueChange += GameStartsCountChange;
        PlayerProfile.OnRewardedAdsShown += RewardedAdsShownCountChanged;
        PlayerProfile.OnRewardedAdsFailed += RewardedAdsFailedCountChanged;
        PlayerProfile.OnInterstitialAdsShown += InterstitialAdsShownCountChanged;
        PlayerProfile.OnInterstitialAdsFailed += InterstitialAdsFailedCountChanged;
        PlayerProfile.OnBannerAdsShown += BannerAdsShownCountChanged;
        PlayerProfile.OnBannerAdsFailed += BannerAdsFailedCountChanged;
        PlayerProfile.OnThreeDaysVisited += ThreeDayByDayVisited;
        PlayerProfile.OnFiveDaysVisited += FiveDayByDayVisited;
    }

    private void Start()
    {

    }

    /// <summary>
    /// Counts a session each time the app resumes (isPaused false); pausing leaves the counter
    /// unchanged.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        if (!isPaused)
        {
            PlayerProfile.SessionsCount++;
        }
    }

    /// <summary>
    /// The PlayerProfile events are reached through the class rather than an instance, so without
    /// removing these handlers they would keep calling into this component after it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        PlayerProfile.OnLevelStartOrContinueChange -= GameStartsCountChange;
        PlayerProfile.OnRewardedAdsShown -= RewardedAdsShownCountChanged;
        PlayerProfile.OnRewardedAdsFailed -= RewardedAdsFailedCountChanged;
        PlayerProfile.OnInterstitialAdsShown -= InterstitialAdsShownCountChanged;
        PlayerProfile.OnInterstitialAdsFailed -= InterstitialAdsFailedCountChanged;
        PlayerProfile.OnBannerAdsShown -= BannerAdsShownCountChanged;
        PlayerProfile.OnBannerAdsFailed -= BannerAdsFailedCountChanged;
        PlayerProfile.OnThreeDaysVisited -= ThreeDayByDayVisited;
        PlayerProfile.OnFiveDaysVisited -= FiveDayByDayVisited;
    }

    #region Statistics Events

    private void ThreeDayByDayVisited()
    {
        // The three-day and five-day visit events carry no value and have no milestone step.
        SendFirebaseAnalitics("users_3day");
    }

    private void FiveDayByDayVisited()
    {
        SendFirebaseAnalitics("users_5day");
    }

    /// <summary>
    /// Sends the running total first, then checks for a milestone. Milestones use exact equality:
    /// with 4 recorded plays, the next start or continue makes the total 5 and sends
    /// user_gameplays_5, while totals such as 6 or 49 fall to default and send only the total
    /// event.
    /// </summary>
    private void GameStartsCountChange()
    {
        SendFirebaseAnalitics("user_gameplays_total", "count", TotalGamesRestarts);
        switch (TotalGamesRestarts)
        {
            case 5:
                {
                    SendFirebaseAnalitics("user_gameplays_5");
                    break;
                }
            case 10:
                {
                    SendFirebaseAnalitics("user_gameplays_10");
                    break;
                }
            case 20:
                {
                    SendFirebaseAnalitics("user_gameplays_20");
                    break;
                }
            case 50:
                {
                    SendFirebaseAnalitics("user_gameplays_50");
                    break;
                }
            case 100:
                {
                    SendFirebaseAnalitics("user_gameplays_100");
                    break;
                }
            case 200:
                {
                    SendFirebaseAnalitics("user_gameplays_200");
                    break;
                }
            case 500:
                {
                    SendFirebaseAnalitics("user_gameplays_500");
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Shared by the three shown-ad handlers, so any shown ad also updates the total across all ad
    /// types.
    /// </summary>
    private void TotalAdsShownChanged()
    {
        SendFirebaseAnalitics("user_AM_adviews_total_shown", "count", TotalAdsShown);
    }

    /// <summary>
    /// The failed-ad handlers report only the running count; failures have no milestone events.
    /// </summary>
    private void RewardedAdsFailedCountChanged()
    {
        SendFirebaseAnalitics("user_AM_rewarded_video_total_failed", "count", PlayerProfile.RewardedAdsCountFailed);
    }

    private void RewardedAdsShownCountChanged()
    {
        // The total across ad types is sent before the rewarded total and milestone. As long as
        // the counter moves up by one, each threshold fires once: going from 9 to 10 shown
        // rewarded ads sends user_AM_rewarded_video_10.
        TotalAdsShownChanged();
        SendFirebaseAnalitics("user_AM_rewarded_video_total_shown", "count", PlayerProfile.RewardedAdsCountShown);
        switch (PlayerProfile.RewardedAdsCountShown)
        {
            case 5:
                {
                    SendFirebaseAnalitics("user_AM_rewarded_video_5");
                    break;
                }
            case 10:
                {
                    SendFirebaseAnalitics("user_AM_rewarded_video_10");
                    break;
                }
            case 20:
                {
                    SendFirebaseAnalitics("user_AM_rewarded_video_20");
                    break;
                }
            case 50:
                {
                    SendFirebaseAnalitics("user_AM_rewarded_video_50");
                    break;
                }
            case 100:
                {
                    SendFirebaseAnalitics("user_AM_rewarded_video_100");
                    break;
                }
            case 200:
                {
                    SendFirebaseAnalitics("user_AM_rewarded_video_200");
                    break;
                }
            case 500:
                {
                    SendFirebaseAnalitics("user_AM_rewarded_video_500");
                    break;
                }
            default:
                break;
        }
    }

    private void InterstitialAdsFailedCountChanged()
    {
        SendFirebaseAnalitics("user_AM_show_interstitial_total_failed", "count", PlayerProfile.InterstitialAdsCountFailed);
    }

    private void InterstitialAdsShownCountChanged()
    {
        // Same pattern as the rewarded handler: combined total, then the interstitial total, then
        // a milestone only when the interstitial count is exactly one of the listed thresholds.
        TotalAdsShownChanged();
        SendFirebaseAnalitics("user_AM_interstitial_total_shown", "count", PlayerProfile.InterstitialAdsCountShown);
        switch (PlayerProfile.InterstitialAdsCountShown)
        {
            case 5:
                {
                    SendFirebaseAnalitics("user_AM_interstitial_5");
                    break;
                }
            case 10:
                {
                    SendFirebaseAnalitics("user_AM_interstitial_10");
                    break;
                }
            case 20:
                {
                    SendFirebaseAnalitics("user_AM_interstitial_20");
                    break;
                }
            case 50:
                {
                    SendFirebaseAnalitics("user_AM_interstitial_50");
                    break;
                }
            case 100:
                {
                    SendFirebaseAnalitics("user_AM_interstitial_100");
                    break;
                }
            case 200:
                {
                    SendFirebaseAnalitics("user_AM_interstitial_200");
                    break;
                }
            case 500:
                {
                    SendFirebaseAnalitics("user_AM_interstitial_500");
                    break;
                }
            default:
                break;
        }
    }

    private void BannerAdsFailedCountChanged()
    {
        SendFirebaseAnalitics("user_AM_footerbanner_total_failed", "count", PlayerProfile.BannerAdsCountFailed);
    }

    private void BannerAdsShownCountChanged()
    {
        // Same pattern for banner ads; each shown banner produces at least two events, the
        // combined total and the banner total.
        TotalAdsShownChanged();
        SendFirebaseAnalitics("user_AM_footerbanner_total_shown", "count", PlayerProfile.BannerAdsCountShown);
        switch (PlayerProfile.BannerAdsCountShown)
        {
            case 5:
                {
                    SendFirebaseAnalitics("user_AM_footerbanner_5");
                    break;
                }
            case 10:
                {
                    SendFirebaseAnalitics("user_AM_footerbanner_10");
                    break;
                }
            case 20:
                {
                    SendFirebaseAnalitics("user_AM_footerbanner_20");
                    break;
                }
            case 50:
                {
                    SendFirebaseAnalitics("user_AM_footerbanner_50");
                    break;
                }
            case 100:
                {
                    SendFirebaseAnalitics("user_AM_footerbanner_100");
                    break;
                }
            case 200:
                {
                    SendFirebaseAnalitics("user_AM_footerbanner_200");
                    break;
                }
            case 500:
                {
                    SendFirebaseAnalitics("user_AM_footerbanner_500");
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Event without a parameter: logged by name in Firebase and Facebook, sent to
    /// NetworkController with an empty value string, and recorded in GameAnalytics as a completed
    /// progression named by the key.
    /// </summary>
    private void SendFirebaseAnalitics(string eventKey)
    {
        FirebaseAnalytics.LogEvent(eventKey);
        FacebookController.SendAnalitics(eventKey);
        NetworkController.Instance.SendLogEventStatistics(eventKey, string.Empty);
        SendGameAnalitics(eventKey);
    }

    /// <summary>
    /// Parameterized variant: Firebase and Facebook get the key and value (Facebook as a string),
    /// NetworkController gets the event name and the value text, and GameAnalytics gets the value
    /// as the progression score.
    /// </summary>
    private void SendFirebaseAnalitics(string eventKey, string key, int value)
    {
        FirebaseAnalytics.LogEvent(eventKey, key, value);
        FacebookController.SendAnalitics(eventKey, key, value.ToString());
        NetworkController.Instance.SendLogEventStatistics(eventKey, value.ToString());
        SendGameAnalitics(eventKey, value);
    }

    /// <summary>
    /// Public and static so other code can log a GameAnalytics progression without an instance; the
    /// status is always Complete.
    /// </summary>
    public static void SendGameAnalitics(string eventKey)
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, eventKey);
    }

    public static void SendGameAnalitics(string eventKey, int value)
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, eventKey, value);
    }

    #endregion
}
