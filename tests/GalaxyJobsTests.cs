using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Galaxies far into a run, played by aiming: every physics step the test looks at the screen and
/// taps once the ship's velocity line, held by gravity, passes close to the centre of the nearest
/// body not yet passed and shown on screen. A loss is continued by stars (a million seeded).
/// </summary>
public class GalaxyJobsTests
{
    const string N = @"(-?[\d.]+)";
    static readonly Regex Ship = new Regex($@"^ship \S+ \({N},{N}\)(?: off-screen)? (\w+) heading \S+ velocity \({N},{N}\)", RegexOptions.Multiline);
    static readonly Regex Booster = new Regex($@"^booster \S+ \({N},{N}\)$", RegexOptions.Multiline);
    static readonly Regex Body = new Regex($@"^(?:planet|asteroid|pulsar)\S* ?\S* \S+ \({N},{N}\)( off-screen)? gravity radius {N}(.*)$", RegexOptions.Multiline);

    static PlayerSession Start(out string data)
    {
        data = PlayerRun.Seed(("ShownAgreement", 1), ("ApplyAgreement", 1), ("FirstPlayed", 1), ("TutorialPassed", 1), ("TotalMoney", 1000000),
            ("LastTimeGrabDailyBonus", DateTime.UtcNow.ToBinary().ToString())); // offline, no No Internet For Collect Bonus window then
        var p = PlayerSession.Start(data);
        p.Send("click playBtn\nwait 1.5");
        return p;
    }

    static double D(Match m, int g) => double.Parse(m.Groups[g].Value, System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>True when a tap now sends the ship at the nearest body it has not passed, shown on screen.</summary>
    static bool Aimed(string screen)
    {
        var s = Ship.Match(screen);
        if (!s.Success || s.Groups[3].Value != "InOrbitWithGravity")
        {
            return false;
        }
        double x = D(s, 1), y = D(s, 2), vl = Math.Sqrt(D(s, 4) * D(s, 4) + D(s, 5) * D(s, 5)), ux = D(s, 4) / vl, uy = D(s, 5) / vl;
        // ahead of the ship, its velocity line passing the point closer than margin
        bool Toward(Match m, double margin)
        {
            double dx = D(m, 1) - x, dy = D(m, 2) - y;
            return dx * ux + dy * uy > 0 && Math.Abs(dx * uy - dy * ux) < margin;
        }
        var booster = Booster.Match(screen);
        if (booster.Success) // an autopilot booster on screen is aimed at first, its collider's radius the margin
        {
            return Toward(booster, 0.4);
        }
        var next = Body.Matches(screen).Where(b => !b.Groups[5].Value.Contains("(ship's)") && !b.Groups[5].Value.Contains("(passed)"))
            .OrderBy(b => Math.Pow(D(b, 1) - x, 2) + Math.Pow(D(b, 2) - y, 2)).FirstOrDefault();
        if (next == null || next.Groups[3].Success)
        {
            return false;
        }
        return Toward(next, 0.4 * D(next, 4));
    }

    /// <summary>
    /// Plays (aiming, continuing losses) until a screen satisfies done and returns it, or null when
    /// the ship stays off screen for 5 s: a ship that misses turning tangent flies on for good.
    /// </summary>
    static string Play(PlayerSession p, Func<string, bool> done)
    {
        for (int i = 0, off = 0; i < 20000 && off < 250; i++)
        {
            string s = p.Send("screen");
            if (done(s))
            {
                return s;
            }
            off = Regex.IsMatch(s, @"^ship \S+ \S+ off-screen", RegexOptions.Multiline) ? off + 1 : 0;
            if (s.Contains("window ViewSaveProgressWindow"))
            {
                p.Send("click closeBtn");
            }
            else if (s.Contains("window ViewContinueGameWindow"))
            {
                p.Send("click ViewContinueGameWindow/continueBtn\nwait 0.5");
            }
            else if (s.Contains("window ViewLoseWindow"))
            {
                // A ship that left the screen and still reached a body can leave the next body far
                // off screen; after four continues the run is begun again.
                p.Send(s.Contains("\"3200\"") ? "click tryAgainBtn\nwait 1.5" : "click continueBtn");
            }
            else
            {
                Assert.Contains("in game", s);
                p.Send(Aimed(s) ? "tap" : "wait 0.02");
            }
        }
        return null;
    }

    [Fact]
    public void AfterTheLastBodyTheNextGalaxyComesAndIsSaved()
    {
        string data, s;
        using (var p = Start(out data))
        {
            s = Play(p, x => x.Split('\n').Any(l => l.StartsWith("planet #10 ") && l.Contains("(ship's)")));
        }

        Assert.NotNull(s);
        Assert.Contains("planets passed 20", s);
        Assert.Contains("\"PassedGalaxiesCount\":1", PlayerRun.Prefs(data));
    }

    static int Passed(string screen) => int.Parse(Regex.Match(screen, @"planets passed (\d+)").Groups[1].Value);

    [Fact]
    public void AutopilotFliesItselfAtOnePointThreeForItsPlanets()
    {
        string data;
        using (var p = Start(out data))
        {
            string on = Play(p, x => x.Contains("timeScale 1.3 "));
            Assert.NotNull(on);
            string off = Play(p, x => !x.Contains("timeScale 1.3 "));
            Assert.Contains("timeScale 1 ", off);
            Assert.Equal(Passed(on) + 3, Passed(off)); // Boosters/AutoPilotBooster: 3 planets
        }
    }
}
