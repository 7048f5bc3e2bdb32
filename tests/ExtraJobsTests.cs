/*
 * End-to-end tests for the side screens. They cover the planets window, statistics posted to a
 * local GameServer, music and sound settings, the enable-notifications window and checks triggered
 * by the extras command. Returning builds a folder past agreement and tutorial with extra prefs
 * appended. Screens cuts a run's output into the printouts of its screen commands. Count counts
 * literal occurrences of a text in one printout.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The planets window, statistics, music and sounds, enable notifications and the extras.</summary>
public class ExtraJobsTests
{
    /// <summary>A data folder of a player who accepted the agreement and played before, plus these PlayerPrefs.</summary>
    static string Returning(params (string, object)[] more) =>
        PlayerRun.Seed(new (string, object)[] { ("ApplyAgreement", 1), ("ShownAgreement", 1), ("FirstPlayed", 1), ("TutorialPassed", 1) }.Concat(more).ToArray());

    /// <summary>
    /// Splitting on '&gt; screen' and skipping the first piece leaves one piece per screen command.
    /// Each piece is then cut at the next echoed command ('\n&gt; '). Example: 'a\n&gt;
    /// screen\nX\n&gt; wait 1' becomes ["a\n", "\nX\n&gt; wait 1"], and the result is ["\nX"].
    /// </summary>
    static string[] Screens(string output) =>
        output.Split("> screen").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();

    /// <summary>
    /// Regex.Escape makes the text match literally, so quotes and parentheses in it are not read as
    /// pattern syntax.
    /// </summary>
    static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

    [Fact]
    public void PlanetsWindowShowsAPagePerGalaxyWithUnpassedPlanetsCapped()
    {
        // With 12 planets passed, the first galaxy page lists planets 0 to 12 as open and the
        // other 17 as capped, 30 in all. A left swipe moves to the second galaxy and a right swipe
        // goes back.
        var s = Screens(PlayerRun.Run(Returning(("PassedPlanetsCount", 12)),
            "click okBtn; click planetsBtn; screen; swipe left; wait 1; screen; swipe right; wait 1; screen; click backBtn; screen"));
        Assert.Contains("window ViewPlanetsWindow", s[0]);
        Assert.DoesNotContain("window ViewMainMenuWindow", s[0]);
        Assert.Contains("text galaxyNumber \"1\"", s[0]);
        Assert.Contains("text galaxyName \"Milky Way\"", s[0]);
        Assert.Equal(13, Count(s[0], "text State \"open\""));   // planets 0..12
        Assert.Equal(17, Count(s[0], "text State \"capped\""));
        Assert.Contains("text galaxyName \"Andromeda\"", s[1]);
        // Replace drops carriage returns so the multi-line expectation matches whatever the line
        // ending. After the swipe, the second page's toggle is the one on.
        Assert.Contains("toggle PageToggle off\n  toggle PageToggle on\n  toggle PageToggle off", s[1].Replace("\r", ""));
        Assert.Contains("text galaxyName \"Milky Way\"", s[2]);
        Assert.Contains("window ViewMainMenuWindow", s[3]);
        Assert.DoesNotContain("window ViewPlanetsWindow", s[3]);
    }

    [Fact]
    public void FifthGameAndAContinueSendTheGameplayTotalAndTheMilestoneToTheServer()
    {
        // A GameServer on its own empty folder collects the statistics lines the game posts. It is
        // stopped in finally even when an assert fails.
        var server = new GameServer.Server(PlayerRun.NewData(), TextWriter.Null);
        server.Start(0);
        try
        {
            // Four earlier starts make this the fifth. 200 stars match the continue price seen on
            // the lose window.
            string data = Returning(("TotalStartLevelCount", 4), ("TotalMoney", 200));
            // Online, the daily bonus is collected first. 26 s of unaimed play ends in a loss.
            // continueBtn is clicked twice: on the lose window, then on the continue window the
            // first click opens (GalaxyJobsTests plays the same pair).
            PlayerRun.Run(data, "wait 1; click collectBtn; wait 1; click playBtn; wait 26; click continueBtn; click continueBtn; wait 1", server.Url);
            var stats = server.Statistics;
            // The fifth start sends the running total 5 and a user_gameplays_5 milestone. The
            // continue raises the total to 6 and is saved as TotalContinueLevelCount 1.
            Assert.Contains(stats, l => l.StartsWith("stat event ") && l.EndsWith(" event=user_gameplays_total value=5"));
            Assert.Contains(stats, l => l.Contains(" event=user_gameplays_5 "));
            Assert.Contains(stats, l => l.EndsWith(" event=user_gameplays_total value=6")); // the continue counts too
            Assert.Contains("\"TotalContinueLevelCount\":1", PlayerRun.Prefs(data));
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void MusicFollowsTheGameAndTheSettingsMuteMusicAndSounds()
    {
        string data = Returning();
        // Screen 0 is the plain menu, screen 1 comes after muting both toggles, screen 2 is
        // mid-launch and screen 3 is in game. data is kept so a second start can show the saved
        // settings.
        var s = Screens(PlayerRun.Run(data,
            "click okBtn; screen; click settingsBtn; toggle musicTgl off; toggle soundTgl off; screen; click backBtn; click playBtn; wait 0.5; screen; wait 1; screen"));
        // The newline checks that nothing follows volume 1, so the music is not yet marked muted.
        Assert.Contains("music MenuMusic playing volume 1\n", s[0].Replace("\r", ""));
        Assert.Contains("music MenuMusic playing volume 1 (muted)", s[1]);
        Assert.Matches(@"sounds (\w+ \(muted\)(, )?)+\r?\n", s[1]);          // every sound source muted
        Assert.Matches(@"music MenuMusic playing volume 0\.\d+ \(muted\)", s[2]); // fading out during the launch
        Assert.Contains("in game", s[3]);
        Assert.Contains("music GameMusic playing volume 1 (muted)", s[3]);
        // the settings are kept: a new start mutes the music at once
        Assert.Contains("music MenuMusic playing volume 1 (muted)", Screens(PlayerRun.Run(data, "screen"))[0]);
    }

    [Fact]
    public void EnableNotificationsWindowHidesOnOkAndOnClose()
    {
        // offline, the No Internet For Collect Bonus window comes first; the opened one waits in the queue behind it
        var s = Screens(PlayerRun.Run(Returning(),
            "click okBtn; open EnableNotifications; screen; click okBtn; screen; open EnableNotifications; screen; click closeBtn; screen"));
        // Screens 0 and 2 show the window, and screens 1 and 3 follow okBtn and closeBtn. i steps
        // by 2 to pair each showing with the screen after it is dismissed.
        for (int i = 0; i < 4; i += 2)
        {
            // The window prints its title and both buttons in this order. Replace removes carriage
            // returns so the newlines match.
            Assert.Contains("window ViewEnableNotificationsWindow\n  text Title \"Enable notifications?\"\n  button okBtn\n  button closeBtn", s[i].Replace("\r", ""));
            Assert.DoesNotContain("ViewEnableNotificationsWindow", s[i + 1]);
            Assert.Contains("window ViewMainMenuWindow", s[i + 1]);
        }
    }

    [Fact]
    public void ExtrasRunDragCameraSimplexTestAndJsonParseOnce()
    {
        string o = PlayerRun.Run(Returning(), "extras; screen");
        Assert.Contains("DragCamera double tap -> Camera.main orthographicSize 6 -> 1", o);
        Assert.Contains("DragCamera double tap -> Camera.main orthographicSize 1 -> 7.35", o);
        // DragCamera's formula: the screen delta in world units (2 * orthographicSize per 1920 px of height), the camera moving against it
        var drag = Regex.Match(o, @"drag \(300,150\) px at orthographicSize ([\d.]+) -> Camera.main \((-?[\d.]+),(-?[\d.]+)\) -> \((-?[\d.]+),(-?[\d.]+)\)");
        // Parses with the invariant culture so the dot in printed numbers is read as the decimal
        // point under any system locale.
        double D(int g) => double.Parse(drag.Groups[g].Value, System.Globalization.CultureInfo.InvariantCulture);
        // k is world units per pixel. At orthographicSize 6, k = 12 / 1920 = 0.00625. A 300 px
        // drag then moves the camera back 1.875 along x, and 150 px moves it 0.9375 along y.
        double k = 2 * D(1) / 1920;
        // A precision of 0.01 allows for the rounding of the printed coordinates.
        Assert.Equal(D(2) - 300 * k, D(4), 0.01);
        Assert.Equal(D(3) - 150 * k, D(5), 0.01);
        Assert.Contains("SimplexTest placed 5 bodies", o);
        // Each placed body prints as a Sphere line whose diameter starts with 1, 2 or 3, and
        // exactly five must appear.
        Assert.Equal(5, Regex.Matches(o, @"  Sphere at \(.+\) diameter [1-3]").Count);
        Assert.Contains("UTNotifications.JSON.Parse -> {\"title\":\"Daily bonus\",\"stars\":100,\"days\":[1,2,3]}", o);
        Assert.Contains("camera (0,-0) rotation 0 size 6", PlayerRun.LastScreen(o)); // the game camera is left as it was
    }
}
