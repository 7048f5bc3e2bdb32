/*
 * Handles time-based rewards using server time, and tracks visits on consecutive days. Start
 * checks connectivity and subscribes to the IGameManager end and close events. CheckServerTime
 * saves the fetched time and sets _isGetServerTime; the bonus checks do nothing until that flag is
 * set. On resume the flag is cleared and server time is requested again.
 */
using UnityEngine;

public class TimersController : MonoBehaviour
{
    private bool _isGetServerTime = false;
    private void Start()
    {
        CheckInternet();
        DayByDayTimer();
        DefaultObject<IGameManager>.Value.OnGameEnd += CheckServerTime;
        if (!PlayerProfile.FirstPlayed)
        {
            // Before the first play, this handler rechecks the connection on the first return to
            // the menu and then unsubscribes itself.
            DefaultObject<IGameManager>.Value.OnGameClose += CheckInternetWhileReturnToMenu;
        }
        DefaultObject<IGameManager>.Value.OnGameClose += CheckReturnBonusTime;
        DefaultObject<IGameManager>.Value.OnGameClose += CheckDailyBonusTime;
    }

    private void OnDestroy()
    {
        DefaultObject<IGameManager>.Value.OnGameEnd -= CheckServerTime;
        DefaultObject<IGameManager>.Value.OnGameClose -= CheckReturnBonusTime;
        DefaultObject<IGameManager>.Value.OnGameClose -= CheckDailyBonusTime;
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            // Only moves LastTimePlayed forward, so a device clock set back does not rewind it.
            if(System.DateTime.UtcNow > PlayerProfile.LastTimePlayed)
            {
                PlayerProfile.SaveLastTimePlayed(System.DateTime.UtcNow);
            }
        }
        else
        {
            _isGetServerTime = false;
            CheckServerTime();
            DayByDayTimer();
        }
    }

    private void CheckInternetWhileReturnToMenu()
    {
        CheckInternet();
        DefaultObject<IGameManager>.Value.OnGameClose -= CheckInternetWhileReturnToMenu;
    }

    private void CheckInternet()
    {
        // When offline, the no-internet window opens only if at least 5 minutes have passed since
        // the last daily bonus, the game is in the menu and the first play is done.
        NetworkController.Instance.CheckInternetConnection(false, (isConnected) =>
        {
            if (isConnected)
            {
                CheckServerTime();
            }
            else if (System.DateTime.UtcNow.Subtract(PlayerProfile.LastTimeGrabDailyBonus).TotalMinutes >= 5 &&
                DefaultObject<IGameManager>.Value.IsInMenu() && PlayerProfile.FirstPlayed)
            {
                UIController.OpenWindow(eWindowName.NoInternetForCollectBonus);
            }
        });
    }

    private void CheckServerTime()
    {
        NetworkController.Instance.GetServerTime((time) =>
        {
            _isGetServerTime = true;
            PlayerProfile.SaveServerTime(time);
            if (DefaultObject<IGameManager>.Value.IsInMenu() && PlayerProfile.FirstPlayed)
            {
                Debug.Log("<color=green>Server Time Check Bonus</color>");
                CheckReturnBonusTime();
                CheckDailyBonusTime();
            }
        });
    }

    private void CheckReturnBonusTime()
    {
        if(!_isGetServerTime)
        {
            return;
        }
        // Compares dates only: last played on day 10 gives day 12, so a server date of 13 opens
        // ReturnBonus and 12 does not. LastTimePlayed is then overwritten either way.
        if (PlayerProfile.ServerTime.Date > PlayerProfile.LastTimePlayed.AddDays(2).Date)
        {
            UIController.OpenWindow(eWindowName.ReturnBonus);
        }
        PlayerProfile.SaveLastTimePlayed(PlayerProfile.ServerTime);
    }

    private void CheckDailyBonusTime()
    {
        if (!_isGetServerTime)
        {
            return;
        }
        // A gap of two or more days resets the streak: with the last grab on the 10th, the 11th
        // keeps DailyBonusStep and the 12th resets it to 0.
        if (PlayerProfile.ServerTime.Date >= PlayerProfile.LastTimeGrabDailyBonus.AddDays(1).Date)
        {
            if(PlayerProfile.ServerTime.Date >= PlayerProfile.LastTimeGrabDailyBonus.AddDays(2).Date)
            {
                PlayerProfile.DailyBonusStep = 0;
            }
            UIController.OpenWindow(eWindowName.DailyBonus);
        }
    }

    private void DayByDayTimer()
    {
        if(System.DateTime.UtcNow.Date >= PlayerProfile.VisitDayByDayTime.AddDays(1).Date)
        {
            // Uses the device clock. With count 2 last set on the 10th, the 11th makes it 3 and
            // the 13th resets it to 1; the same day changes nothing.
            if (System.DateTime.UtcNow.Date > PlayerProfile.VisitDayByDayTime.AddDays(1).Date)
            {
                PlayerProfile.VisitDayByDayCount = 1;
            }
            else
            {
                PlayerProfile.VisitDayByDayCount ++;
            }

            if (PlayerProfile.VisitDayByDayCount == 3 && !PlayerProfile.VisitDayByDayThreeDays)
            {
                PlayerProfile.VisitDayByDayThreeDays = true;
            }

            if (PlayerProfile.VisitDayByDayCount == 5 && !PlayerProfile.VisitDayByDayFiveDays)
            {
                PlayerProfile.VisitDayByDayFiveDays = true;
            }

            PlayerProfile.VisitDayByDayTime = System.DateTime.UtcNow;
        }
    }
}
