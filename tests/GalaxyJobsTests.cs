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
    static readonly Regex Body = new Regex($@"^(?:planet|asteroid|pulsar)\S* ?\S* \S+ \({N},{N}\)( off-screen)? gravity radius {N}(.*)$", RegexOptions.Multiline);

    static PlayerSession Start(out string data)
    {
        data = PlayerRun.Seed(("ShownAgreement", 1), ("ApplyAgreement", 1), ("FirstPlayed", 1), ("TutorialPassed", 1), ("TotalMoney", 1000000));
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
        var next = Body.Matches(screen).Where(b => !b.Groups[5].Value.Contains("(ship's)") && !b.Groups[5].Value.Contains("(passed)"))
            .OrderBy(b => Math.Pow(D(b, 1) - x, 2) + Math.Pow(D(b, 2) - y, 2)).FirstOrDefault();
        if (next == null || next.Groups[3].Success)
        {
            return false;
        }
        double dx = D(next, 1) - x, dy = D(next, 2) - y;
        return dx * ux + dy * uy > 0 && Math.Abs(dx * uy - dy * ux) < 0.4 * D(next, 4);
    }

    /// <summary>
    /// Plays (aiming, continuing losses) until a screen satisfies done and returns it, or null when
    /// the ship stays off screen for 5 s: in orbit state it can miss turning tangent and then flies
    /// on for good, and nothing ends that game (see the report).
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
            if (s.Contains("window ViewNoInternetForCollectBonusWindow"))
            {
                p.Send("click okBtn");
            }
            else if (s.Contains("window ViewContinueGameWindow"))
            {
                p.Send("click ViewContinueGameWindow/continueBtn\nwait 0.5");
            }
            else if (s.Contains("window ViewLoseWindow"))
            {
                // A ship that left the screen and still reached a body leaves the next one far off
                // (see the report); after four continues the run is begun again.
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

    /// <summary>Up to three fresh games (each on a new data folder) until one reaches done.</summary>
    static string Played(Func<string, bool> done, out string data)
    {
        for (int attempt = 0; ; attempt++)
        {
            using (var p = Start(out data))
            {
                string s = Play(p, done);
                if (s != null || attempt == 2)
                {
                    return s;
                }
            }
        }
    }

    [Fact]
    public void AfterTheLastBodyTheNextGalaxyComesAndIsSaved()
    {
        string data, s = Played(x => x.Split('\n').Any(l => l.StartsWith("planet #10 ") && l.Contains("(ship's)")), out data);

        Assert.Contains("planets passed 20", s);
        Assert.Contains("\"PassedGalaxiesCount\":1", PlayerRun.Prefs(data));
    }
}
