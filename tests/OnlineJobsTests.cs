/*
 * End-to-end tests of the online features. Each runs the game against a local GameServer, often
 * with its Clock moved, and reads the saved prefs back as JSON. Day turns an offset in days from
 * now into the DateTime.ToBinary string the prefs store times as. Seed stacks given prefs on a
 * player past the first game. Play starts a server, posts optional leaderboard rows, runs the
 * commands and returns the last screen, stopping the server even when something throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Bonuses, leaderboard and timers, against the server stand-in.</summary>
public class OnlineJobsTests
{
    /// <summary>
    /// ToBinary packs the value and its UTC kind into a long, and Time reverses it with FromBinary.
    /// Day(-1) is this time yesterday and Day(0) is now.
    /// </summary>
    static string Day(double days) => DateTime.UtcNow.AddDays(days).ToBinary().ToString();

    /// <summary>A data folder of a player past the first game, with the given PlayerPrefs on top.</summary>
    static string Seed(params (string, object)[] prefs) =>
        PlayerRun.Seed(new (string, object)[] { ("FirstPlayed", 1), ("ShownAgreement", 1), ("TutorialPassed", 1) }.Concat(prefs).ToArray());

    /// <summary>
    /// The prefs file keeps ints and strings in separate objects. Int reads from ints and Time
    /// reads from strings.
    /// </summary>
    static JsonElement Prefs(string data) => JsonDocument.Parse(PlayerRun.Prefs(data)).RootElement;
    static int Int(string data, string key) => Prefs(data).GetProperty("ints").GetProperty(key).GetInt32();
    static DateTime Time(string data, string key) => DateTime.FromBinary(long.Parse(Prefs(data).GetProperty("strings").GetProperty(key).GetString()));

    static string Play(string data, string commands, Func<DateTime> clock = null, params string[] scores)
    {
        // Each Play uses a new server on an empty folder, so rows and statistics do not carry over
        // between calls.
        var s = new GameServer.Server(PlayerRun.NewData(), TextWriter.Null);
        // A given clock replaces the server's current time, moving the server day without touching
        // the player's data.
        if (clock != null) s.Clock = clock;
        s.Start(0);
        try
        {
            // Each row 'name score' posts a score whose id and name are both the first word. A
            // failed post throws and fails the test.
            using (var http = new HttpClient())
                foreach (var row in scores.Select(r => r.Split(' ')))
                    http.PostAsync(s.Url + "/score", new FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string>
                        { ["id"] = row[0], ["name"] = row[0], ["score"] = row[1] })).Result.EnsureSuccessStatusCode();
            return PlayerRun.LastScreen(PlayerRun.Run(data, commands, s.Url));
        }
        finally { s.Stop(); }
    }

    [Fact]
    public void MenuDailyBonusButtonGivesHundredStarsAndStartsTimer()
    {
        string data = Seed(("LastTimeGrabDailyBonus", Day(0)));
        // The saved grab time is now, so no daily window opens. dailyBonusBtn gives 100 stars, and
        // 4 s later the timer reads 30:00 or 29:xx.
        string screen = Play(data, "wait 1; click dailyBonusBtn; wait 4; screen");
        Assert.Contains("text moneyText \"100\"", screen);
        Assert.Matches("text dailyBonusTimerText \"(29:\\d\\d|30:00)\"", screen);
    }

    [Fact]
    public void DailyBonusOnNewServerDayPaysAdsCountAndWrapsStep()
    {
        DateTime tomorrow = DateTime.UtcNow.AddDays(1);
        // The server clock says tomorrow against a grab saved today, so the daily window opens.
        // Step 9 is shown as Day 10. Collecting with the ad pays 1000 stars and wraps the step to
        // 0.
        string data = Seed(("LastTimeGrabDailyBonus", Day(0)), ("DailyBonusStep", 9));
        string screen = Play(data, "wait 1; screen", () => tomorrow);
        Assert.Contains("window ViewDailyBonusWindow", screen);
        Assert.Matches("dayText \"Day 10\"\\s+image background \"activeBack\"", screen);

        screen = Play(data, "wait 1; click collectWithAdsBtn; wait 4; screen", () => tomorrow);
        Assert.DoesNotContain("ViewDailyBonusWindow", screen);
        Assert.Contains("text moneyText \"1000\"", screen);
        Assert.Equal(0, Int(data, "DailyBonusStep"));
        // The new grab time takes the server's date, tomorrow.
        Assert.Equal(tomorrow.Date, Time(data, "LastTimeGrabDailyBonus").Date);
    }

    [Fact]
    public void ReturnBonusAfterDaysAwayPaysFourHundredWithAd()
    {
        // The player was last seen three days ago, so the return bonus opens. doubleBtn pays 400,
        // and LastTimePlayed moves to today.
        string data = Seed(("LastTimeGrabDailyBonus", Day(0)), ("LastTimePlayed", Day(-3)));
        string screen = Play(data, "wait 1; click doubleBtn; wait 4; screen");
        Assert.DoesNotContain("ViewReturnBonusWindow", screen);
        Assert.Contains("text moneyText \"400\"", screen);
        Assert.Equal(DateTime.UtcNow.Date, Time(data, "LastTimePlayed").Date);
    }

    [Fact]
    public void LeaderboardShowsTopThreeAndMarksOwnRow()
    {
        // RegistrationId me matches the posted row with id me, so that row gets the own-row
        // background. Rows a, b and c fill the top three.
        string data = Seed(("LastTimeGrabDailyBonus", Day(0)), ("UserName", "me"), ("RegistrationId", "me"), ("BestScore", 25));
        string screen = Play(data, "wait 1; click leaderboardBtn; wait 1; screen", null, "a 500", "b 400", "c 300", "me 250", "d 200");
        Assert.Matches("userName \"a\"\\s+text score \"500\"\\s+text userName \"b\"\\s+text score \"400\"\\s+text userName \"c\"", screen);
        Assert.Matches("place \"4\"\\s+text userName \"me\"\\s+text score \"250\"\\s+image background \"myBackgroundSprite\"", screen);
        Assert.Matches("place \"5\"\\s+text userName \"d\"\\s+text score \"200\"\\s+image background \"RowBackground_", screen);
        // Ranked fourth, the player gets no unranked ??? row.
        Assert.DoesNotContain("???", screen);
    }

    [Fact]
    public void OfflineTimersCountVisitAndShowNoInternetWindows()
    {
        // Offline, a grab yesterday opens the no-internet bonus window. The visit streak of 2,
        // last counted yesterday, becomes 3 and sets the three-day flag. The leaderboard offline
        // opens the no-internet connection window instead.
        string data = Seed(("LastTimeGrabDailyBonus", Day(-1)), ("VisitDayByDayTime", Day(-1)), ("VisitDayByDayCount", 2));
        string output = PlayerRun.Run(data, "wait 1; screen; click okBtn; click leaderboardBtn; wait 1; screen");
        // first is the output before the last screen command, so it holds the first screen and the
        // clicks after it.
        string first = output.Substring(0, output.LastIndexOf("> screen", StringComparison.Ordinal));
        Assert.Contains("window ViewNoInternetForCollectBonusWindow", first);
        string screen = PlayerRun.LastScreen(output);
        Assert.Contains("window ViewNoInternetConnectionWindow", screen);
        Assert.DoesNotContain("ViewLeaderboardWindow", screen);
        Assert.Equal(3, Int(data, "VisitDayByDayCount"));
        Assert.Equal(1, Int(data, "VisitDayByDayThreeDays"));
    }

    /// <summary>
    /// What the device tells the game: each start and each return counts a session; quitting leaves the app,
    /// which saves LastTimePlayed; coming back fetches the server time again (a new server day opens the
    /// daily bonus); the advertising id is sent once it can reach the server, and not again.
    /// </summary>
    [Fact]
    public void StartsAndReturnsCountSessionsRefetchServerTimeAndSendTheAdvertisingIdOnce()
    {
        string data = Seed(("LastTimeGrabDailyBonus", Day(0)));
        // A start without a server still saves LastTimePlayed when it quits.
        PlayerRun.Run(data, "wait 1");
        Assert.True(DateTime.UtcNow - Time(data, "LastTimePlayed") < TimeSpan.FromMinutes(1));
        var day = DateTime.UtcNow;
        // The clock reads the captured variable day, so changing day later moves the server's time
        // mid-session.
        var s = new GameServer.Server(PlayerRun.NewData(), TextWriter.Null) { Clock = () => day };
        s.Start(0);
        try
        {
            // A session stays open across commands, letting away leave the app and come back
            // within one start.
            using (var p = PlayerSession.Start(data, s.Url))
            {
                // Same server day as the saved grab, so no daily window.
                Assert.DoesNotContain("ViewDailyBonusWindow", p.Send("wait 1\nscreen"));
                day = day.AddDays(1);
                // On return the server time is fetched again and is a day later, so the daily
                // window opens.
                Assert.Contains("window ViewDailyBonusWindow", p.Send("away\nwait 1\nscreen"));
            }
            // Sessions counted: the offline run, the session start, its return after away, and
            // this run, 4 in all.
            PlayerRun.Run(data, "wait 1", s.Url);
            // Of the two online starts, exactly one advertising line reaches the server.
            Assert.Single(s.Statistics, l => l.StartsWith("stat advertising ") && l.Contains(" advertisingId="));
            Assert.Equal(4, Int(data, "SessionsCount"));
        }
        finally { s.Stop(); }
    }

    /// <summary>TimersController's day rules: daily step kept after one day, reset after two;
    /// return bonus not after one day; day-by-day count goes on the next day, restarts later.</summary>
    [Fact]
    public void TimersDayArithmetic()
    {
        // One day away keeps the step: 4 is shown as Day 5. One day is too short for the return
        // bonus. The visit count of 4 goes on to 5 and sets the five-day flag.
        string kept = Seed(("LastTimeGrabDailyBonus", Day(-1)), ("DailyBonusStep", 4), ("LastTimePlayed", Day(-1)),
            ("VisitDayByDayTime", Day(-1)), ("VisitDayByDayCount", 4));
        string screen = Play(kept, "wait 1; screen");
        Assert.Matches("dayText \"Day 5\"\\s+image background \"activeBack\"", screen);
        Assert.DoesNotContain("ViewReturnBonusWindow", screen);
        Assert.Equal(5, Int(kept, "VisitDayByDayCount"));
        Assert.Equal(1, Int(kept, "VisitDayByDayFiveDays"));

        // Two days away resets the step to Day 1, saved as 0, and restarts the visit count at 1.
        string reset = Seed(("LastTimeGrabDailyBonus", Day(-2)), ("DailyBonusStep", 4), ("VisitDayByDayTime", Day(-2)), ("VisitDayByDayCount", 4));
        screen = Play(reset, "wait 1; screen");
        Assert.Matches("dayText \"Day 1\"\\s+image background \"activeBack\"", screen);
        Assert.Equal(0, Int(reset, "DailyBonusStep"));
        Assert.Equal(1, Int(reset, "VisitDayByDayCount"));
    }

    /// <summary>Unranked (index -1) with a name: a "..." row and a "???" row with the own best score.</summary>
    [Fact]
    public void LeaderboardUnrankedAddsDotsAndOwnRow()
    {
        // No RegistrationId matches a row, so the player is unranked. The board ends with d in
        // fourth, a ... row, then ??? with the own best 7 shown as 70.
        string data = Seed(("LastTimeGrabDailyBonus", Day(0)), ("UserName", "me"), ("BestScore", 7));
        string screen = Play(data, "wait 1; click leaderboardBtn; wait 1; screen", null, "a 500", "b 400", "c 300", "d 200");
        Assert.Matches("place \"4\"\\s+text userName \"d\"\\s+text score \"200\"\\s+image background \"RowBackground_\\d\"\\s+text userName \"\\.\\.\\.\"", screen);
        Assert.Matches("text place \"\\?\\?\\?\"\\s+text userName \"me\"\\s+text score \"70\"\\s+image background \"myBackgroundSprite\"", screen);
    }
}
