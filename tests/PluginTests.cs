/*
 * Starts each plug-in as the host does, through PluginRun, then drives it with game images,
 * hotkeys and overlays attached to recording pages. The tracking service polls on its own here, so
 * each step writes an image and waits with Until for the state or page call it expects. Settings
 * given to StartKw are written as KanesWrath.json before the plug-in registers its services.
 */
using BattleScry.Common;
using BattleScry.Common.Settings;
using BattleScry.Plugin.KanesWrath;
using BattleScry.Plugin.KanesWrath.Settings;
using BattleScry.Plugin.RedAlert3;
using BattleScry.Plugin.RedAlert3.Settings;
using BattleScry.Plugin.Rts.Colors;
using BattleScry.Plugin.Rts.PlayerRules;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using static BattleScry.Tests.PluginRun;

namespace BattleScry.Tests;

public class PluginTests : IDisposable
{
    private readonly PluginRun _run = new();

    public void Dispose() => _run.Dispose();

    /// <summary>
    /// The image is written before tracking starts, so the first poll can already see it. With no
    /// lines the file is empty.
    /// </summary>
    private KwTrackingService StartKw(KwSettings? settings = null, params string[] image)
    {
        _run.Start(new KanesWrathPlugin(), "KanesWrath", settings);
        _run.Games.Write(KwImage.Process, image);
        var service = _run.Get<KwTrackingService>();
        service.ToggleTracking(true);
        return service;
    }

    /// <summary>
    /// Waiting for the elapsed time to equal the written one proves this image was read, so each
    /// step needs a time different from the last.
    /// </summary>
    private void Step(KwTrackingService service, int elapsedMs, params string[] lines)
    {
        _run.Games.Write(KwImage.Process, KwImage.Match(elapsedMs, lines));
        Until(() => service.LatestState.OriginalState.ElapsedTimeInMs == elapsedMs);
    }

    [Fact]
    public void PluginsRegisterTheirServicesAndReadTheirSettings()
    {
        var kw = new KanesWrathPlugin();
        _run.Start(kw, "KanesWrath", new KwSettings { RollingStatsAverageIntervalInSeconds = 30 });
        // The test expects seven resource credits and twelve hotkeys here, against nine hotkeys
        // for Red Alert 3 below.
        Assert.Equal((7, 12), (kw.ResourceCredits.Count, kw.GetHotkeys().Count));
        Assert.Same(_run.Get<KwTrackingService>(), _run.Get<IGameTrackingService>());
        Assert.Equal(["Player", "Game"], _run.Services.GetServices<IGameOverlay>().Select(o => o.OverlayTypeIdentifier));
        Assert.Equal(typeof(KwDashboard), _run.Registrations.Single(r => r.ServiceType == typeof(IDashboardComponent)).ImplementationType);
        Assert.Equal(30, _run.Get<IUserSettingsProvider<KwSettings>>().Settings.RollingStatsAverageIntervalInSeconds);

        var ra3 = new RedAlert3Plugin();
        // Start runs again on the same folder, replacing Services and Registrations. No
        // RedAlert3.json is written, and the test expects an interval of 60.
        _run.Start(ra3, "RedAlert3");
        Assert.Equal((7, 9), (ra3.ResourceCredits.Count, ra3.GetHotkeys().Count));
        Assert.Same(_run.Get<Ra3TrackingService>(), _run.Get<IGameTrackingService>());
        Assert.Equal(["Player", "Game"], _run.Services.GetServices<IGameOverlay>().Select(o => o.OverlayTypeIdentifier));
        Assert.Equal(typeof(Ra3Dashboard), _run.Registrations.Single(r => r.ServiceType == typeof(IDashboardComponent)).ImplementationType);
        Assert.Equal(60, _run.Get<IUserSettingsProvider<Ra3Settings>>().Settings.RollingStatsAverageIntervalInSeconds);
    }

    [Fact]
    public void TracksAKanesWrathMatch()
    {
        var service = StartKw(new KwSettings
        {
            RollingStatsAverageIntervalInSeconds = 10,
            PlayerAliases = [new PlayerAliasRule { Pattern = "bob", NameOverride = "Robert" }]
        });
        string[] players = KwImage.AliceAndCarolAgainstBob(bobTakesPart: false);

        Step(service, 1500, players);
        // The override is set between updates on slot 2, Carol's, and shows from the next state
        // on.
        service.PlayerOverrides[2].NameOverride = "Caz";
        // With a 10 s window, total earned goes 0, 500, 1000 at 1.5, 21.5 and 31.5 s. The last 10
        // s add 500, and 500 × 6 = 3000 per minute.
        Step(service, 21500, [.. players, $"{KwImage.Slot(0, "1F0,4")} int 500"]);
        Step(service, 31500, [.. players, $"{KwImage.Slot(0, "1F0,4")} int 1000"]);

        var state = (KwBsState)service.GetCurrentState();
        Assert.Equal(["Alice", "Caz"], state.PlayerStates.Take(2).Select(p => p.DisplayName));
        Assert.Equal(Enumerable.Range(0, 8), state.PlayerStates.Select(p => p.ReorderedIndex));
        var bob = state.PlayerStates.Single(p => p.OriginalState.Name == "Bob");
        Assert.Equal("Robert", bob.DisplayName);
        Assert.Equal(state.PlayerStates[0].ReorderedTeam, state.PlayerStates[1].ReorderedTeam);
        Assert.NotEqual(state.PlayerStates[0].ReorderedTeam, bob.ReorderedTeam);
        Assert.Equal(3000f, state.PlayerStates[0].RollingAverageIncomePerMinute);
    }

    [Fact]
    public void TracksARedAlert3MatchStampedWithTheGameVersion()
    {
        _run.Start(new RedAlert3Plugin(), "RedAlert3");
        _run.Games.Write("ra3_1.12.game", "RA3_1.12.game+8D8C78 int 2000", "RA3_1.12.game+8EDE2C,28,10 uint 1",
            "RA3_1.12.game+8EDE2C,38,10 uint 1", "RA3_1.12.game+8EDE2C,38,34 uint 1", "RA3_1.12.game+8EDE2C,38,14 string Alice");
        var service = _run.Get<Ra3TrackingService>();
        service.ToggleTracking(true);
        // PlayerStates is null until the service reads a match, hence the null-conditional index.
        Until(() => service.LatestState.PlayerStates?[0].DisplayName == "Alice");

        Ra3Hotkeys.ToggleScore.Trigger();
        Ra3Hotkeys.Team1ScorePlus.Trigger();
        Until(() => service.LatestState.PlayerStates![0].TeamScore == 1);
        // The test expects an ra3_1.12.game process to stamp the state and every player with
        // Vanilla.
        Assert.Equal(Ra3GameVersion.Vanilla, service.LatestState.GameVersion);
        Assert.All(service.LatestState.PlayerStates!, p => Assert.Equal(Ra3GameVersion.Vanilla, p.GameVersion));
    }

    [Fact]
    public void HotkeysSwapTeamsAndKeepScores()
    {
        var service = StartKw();
        // Each player is in a team of its own, so the swaps move single players: [A, B, C] becomes
        // [B, A, C], then [B, C, A].
        Step(service, 1500, [.. KwImage.Player(0, "Alice"), .. KwImage.Player(1, "Bob"), .. KwImage.Player(2, "Carol")]);
        string[] Order() => service.LatestState.PlayerStates.Take(3).Select(p => p.DisplayName).ToArray();
        var order = Order();

        KwHotkeys.SwapTeams1And2.Trigger();
        Until(() => Order().SequenceEqual([order[1], order[0], order[2]]));
        KwHotkeys.SwapTeams2And3.Trigger();
        Until(() => Order().SequenceEqual([order[1], order[2], order[0]]));

        KwHotkeys.ToggleScore.Trigger();
        // Team 1 goes +1, −1, −1 and ends at 0, not −1. Team 2 goes +1, +1, −1 and ends at 1.
        KwHotkeys.Team1ScorePlus.Trigger();
        KwHotkeys.Team1ScoreMinus.Trigger();
        KwHotkeys.Team1ScoreMinus.Trigger();
        KwHotkeys.Team2ScorePlus.Trigger();
        KwHotkeys.Team2ScorePlus.Trigger();
        KwHotkeys.Team2ScoreMinus.Trigger();
        Until(() => service.LatestState.PlayerStates.Take(2).Select(p => p.TeamScore).SequenceEqual([0, 1]));

        KwHotkeys.ToggleScore.Trigger();
        Until(() => service.LatestState.PlayerStates[1].TeamScore == null);
        Assert.False(service.IsTeamScoreEnabled);
    }

    [Fact]
    public void ColoursPlayersAtMatchStartOnly()
    {
        var settings = new KwSettings { PlayerColors = [new PlayerColorRule { Pattern = "Bob", Color = 0x123456 }] };
        settings.ColorOverride.IsEnabledForFfa = settings.ColorOverride.IsEnabledForTeamGames = true;
        var service = StartKw(settings);
        // This line marks the first two matches, whose players the test expects to be recoloured.
        const string earlyStart = "cnc3ep1.dat+7FBF4C,18 int 1";
        int ColorOf(string name) => service.LatestState.PlayerStates.Single(p => p.OriginalState.Name == name).OriginalState.Color;
        // Removing the image ends the match. A null PlayerStates shows the service saw that before
        // the next match is written.
        void EndMatch()
        {
            _run.Games.Remove(KwImage.Process);
            Until(() => service.LatestState.PlayerStates == null);
        }

        Step(service, 500, [earlyStart, .. KwImage.Player(0, "Alice", 7), .. KwImage.Player(3, "Dave", 7)]);
        var ffa = settings.ColorOverride.FfaColors.Colors;
        // In the free-for-all, each player takes the FFA palette colour at its reordered index.
        Until(() => service.LatestState.PlayerStates.Take(2).All(p => p.OriginalState.Color == ffa[p.ReorderedIndex]));

        EndMatch();
        Step(service, 600, [earlyStart, .. KwImage.AliceAndCarolAgainstBob()]);
        var teams = settings.ColorOverride.TeamColors;
        // Allies take their team palette in order, while Bob's colour rule sets 0x123456.
        Until(() => ColorOf("Alice") == teams[0].Colors[0] && ColorOf("Carol") == teams[0].Colors[1] && ColorOf("Bob") == 0x123456);

        EndMatch();
        // Started at 1500 ms without the marking line, this match keeps every player at colour 7
        // across two updates.
        Step(service, 1500, KwImage.AliceAndCarolAgainstBob());
        Step(service, 1600, KwImage.AliceAndCarolAgainstBob());
        Assert.Equal([7, 7, 7], new[] { "Alice", "Bob", "Carol" }.Select(ColorOf));
    }

    [Fact]
    public async Task OverlaysFollowTheirPlayerAndTheMatch()
    {
        var service = StartKw();
        var overlays = _run.Services.GetServices<IGameOverlay>().ToDictionary(o => o.OverlayTypeIdentifier);
        var (playerPage, gamePage) = (new RecordingJsRuntime(), new RecordingJsRuntime());
        // The player overlay follows the player given by query value 2. Defeating slot 0 later
        // sends its page no onDefeated, while defeating slot 2 does.
        await overlays["Player"].InitializeQueryParameters(new Dictionary<string, StringValues> { ["player"] = "2" });
        await overlays["Player"].OnOverlayReadyAsync(playerPage);
        await overlays["Game"].OnOverlayReadyAsync(gamePage);
        Assert.Equal(["battleScry.initializeTemplate KwBsPlayerState"], playerPage.Calls);
        Assert.False(await overlays["Game"].CanShowAsync());

        string[] players = KwImage.AliceAndCarolAgainstBob(bobTakesPart: false);
        Step(service, 1500, players);
        Until(() => gamePage.Saw("battleScry.show") && playerPage.Saw("battleScry.show"));
        Assert.Contains("battleScry.updateTemplate KwBsPlayerState", playerPage.Calls);
        // The game page first updates its template, then runs onGameStarted, and only then shows.
        Assert.Equal(["battleScry.updateTemplate KwBsState", "battleScry.invokeTemplate onGameStarted", "battleScry.show"],
            gamePage.Calls.Take(3));
        Assert.Contains("battleScry.invokeTemplate onSlotOpened", playerPage.Calls);
        Assert.True(await overlays["Game"].CanShowAsync() && await overlays["Player"].CanShowAsync());

        // Step has already waited for the 1600 ms state, so the absence below is checked after
        // that update.
        Step(service, 1600, [.. players, $"{KwImage.Slot(0, "1F0,134")} int 30"]);
        Assert.DoesNotContain("battleScry.invokeTemplate onDefeated", playerPage.Calls);
        Step(service, 1700, [.. players, $"{KwImage.Slot(2, "1F0,134")} int 30"]);
        Until(() => playerPage.Saw("battleScry.invokeTemplate onDefeated"));
        // A 0 at slot 2's C field closes that slot, and its page gets onSlotClosed and hides.
        Step(service, 1800, [.. players, $"{KwImage.Slot(2, "C")} uint 0"]);
        Until(() => playerPage.Saw("battleScry.invokeTemplate onSlotClosed") && playerPage.Saw("battleScry.hide"));

        _run.Games.Remove(KwImage.Process);
        Until(() => gamePage.Saw("battleScry.hide") && playerPage.Saw("battleScry.invokeTemplate onGameEnded"));
        // A match image with no players is read, and the game page's last two calls stay
        // onGameEnded then hide.
        Step(service, 1900);
        Assert.Equal(["battleScry.invokeTemplate onGameEnded", "battleScry.hide"], gamePage.Calls.TakeLast(2));
    }
}
