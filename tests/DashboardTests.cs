/*
 * Renders each plug-in's dashboard with bUnit against a game memory image in a temporary folder,
 * drives its inputs, then checks the page, the tracking service and the settings file. PluginRun
 * registers the plug-in into this context's Services, so the component and the test share one
 * tracking service. That service's watcher keeps polling on its own while the page renders, so
 * every check waits or retries.
 */
using BattleScry.Plugin.KanesWrath;
using BattleScry.Plugin.RedAlert3;
using BattleScry.Plugin.Rts.Colors;
using Bunit;
using Microsoft.Extensions.DependencyInjection;

namespace BattleScry.Tests;

public class DashboardTests : BunitContext
{
    private readonly PluginRun _run = new();

    /// <summary>
    /// Tracking is switched off first, so the watcher stops polling before base disposal tears down
    /// the services and before the run deletes the folder it reads.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        Services.GetService<BattleScry.Common.IGameTrackingService>()?.ToggleTracking(false);
        base.Dispose(disposing);
        _run.Dispose();
    }

    /// <summary>
    /// Polls for up to five seconds until the plug-in's JSON file exists and contains the text, so
    /// a save that lands some time after the change event still passes.
    /// </summary>
    private void AssertSaved(string id, string text)
    {
        var path = Path.Combine(_run.Games.SettingsDirectory, $"{id}.json");
        PluginRun.Until(() => File.Exists(path) && File.ReadAllText(path).Contains(text));
    }

    /// <summary>Acts on the page between two of the renders that each watcher update causes.</summary>
    private static void Act(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> cut, Action action) =>
        cut.InvokeAsync(action).Wait();

    [Fact]
    public void KwDashboardControlsTheMatchAndSavesSettings()
    {
        _run.Initialize(new KanesWrathPlugin(), "KanesWrath", Services);
        _run.Games.Write(KwImage.Process, KwImage.Match(1500, KwImage.AliceAndCarolAgainstBob(bobTakesPart: false)));
        var service = Services.GetRequiredService<KwTrackingService>();
        service.ToggleTracking(true);
        IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> cut = Render<KwDashboard>();
        IEnumerable<string> Names() => cut.FindAll(".player-name").Select(e => e.TextContent);

        // Bob is written as not taking part, and the test expects Alice and Carol to head the
        // list.
        cut.WaitForAssertion(() => Assert.Equal(["Alice", "Carol"], Names().Take(2)));
        Act(cut, () => cut.FindAll(".name-override")[0].Change("Ace"));
        cut.WaitForAssertion(() => Assert.Equal(["Ace", "Carol"], Names().Take(2)));
        Act(cut, () => cut.FindAll(".player-down")[0].Click());
        cut.WaitForAssertion(() => Assert.Equal(["Carol", "Ace"], Names().Take(2)));

        Act(cut, () => cut.Find("#team-score").Change(true));
        // The score buttons may appear only after the team score switch rerenders the page, so the
        // whole find-and-click is retried until Find succeeds.
        cut.WaitForAssertion(() => Act(cut, () => cut.Find(".score-plus").Click()));
        cut.WaitForAssertion(() => Assert.Equal("Score: 1", cut.Find(".score").TextContent));

        Act(cut, () => cut.FindAll(".player-color")[0].Change("#00FF00"));
        cut.WaitForAssertion(() => Assert.Equal(ColorConverter.ColorStringToInt("#00FF00"),
            service.LatestState.PlayerStates[0].OriginalState.Color));

        Act(cut, () => cut.Find("#interval").Change("90"));
        AssertSaved("KanesWrath", "\"RollingStatsAverageIntervalInSeconds\": 90");
    }

    [Fact]
    public void Ra3DashboardShowsTheMatchAndSavesSettings()
    {
        _run.Initialize(new RedAlert3Plugin(), "RedAlert3", Services);
        _run.Games.Write("ra3_1.13.game", "RA3_1.13.game+8E0F98 int 2000", "RA3_1.13.game+8F214C,28,10 uint 1",
            "RA3_1.13.game+8F214C,38,10 uint 1", "RA3_1.13.game+8F214C,38,14 string Alice");
        Services.GetRequiredService<Ra3TrackingService>().ToggleTracking(true);
        IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> cut = Render<Ra3Dashboard>();

        cut.WaitForAssertion(() => Assert.Equal("Alice", cut.Find(".player-name").TextContent));
        Act(cut, () => cut.FindAll("input[type=checkbox]")[1].Input(true));
        AssertSaved("RedAlert3", "\"IsEnabledForTeamGames\": true");
    }
}
