/*
 * Ties the dashboard to the injected tracking service and settings provider. It subscribes to
 * game-state changes when initialized and unsubscribes on dispose, re-rendering through
 * InvokeAsync whatever thread raises the event. Manual edits go straight into the service's
 * override or score flag, and the interval setting is saved on each change.
 */
using BattleScry.Common.MindControl;
using BattleScry.Common.Settings;
using Microsoft.AspNetCore.Components;

namespace BattleScry.Plugin.Rts;

/// <summary>
/// A plug-in's dashboard: the tracked match with its manual controls, and the plug-in's settings,
/// saved at every change.
/// </summary>
public partial class RtsDashboard<TTrackingService, TWatcher, TState, TPlayerState, TTransformedState, TTransformedPlayerState, TSettings>
    : ComponentBase, IDisposable
{
    [Inject] protected TTrackingService TrackingService { get; set; } = default!;

    [Inject] protected IUserSettingsProvider<TSettings> SettingsProvider { get; set; } = default!;

    private TSettings Settings => SettingsProvider.Settings;

    /// <summary>The active players, in display order.</summary>
    private IEnumerable<TTransformedPlayerState> Players =>
        TrackingService.LatestState.PlayerStates?.Where(p => p.OriginalState.IsActive) ?? [];

    protected override void OnInitialized() => TrackingService.GameStateChanged += OnGameStateChanged;

    private void OnGameStateChanged(object sender, GameStateChangedEventArgs<TTransformedState> e) =>
        _ = InvokeAsync(StateHasChanged);

    /// <summary>
    /// A missing value sets MapTitle to null.
    /// </summary>
    private void OnMapTitleChanged(ChangeEventArgs e) => TrackingService.GameStateOverride.MapTitle = e.Value?.ToString();

    /// <summary>
    /// Only a boxed true turns the score on; any other value, null included, turns it off.
    /// </summary>
    private void OnTeamScoreSwitched(ChangeEventArgs e) => TrackingService.SetScoreActive(e.Value is true);

    private Task SaveSettingsAsync() => SettingsProvider.SaveAsync();

    private Task OnRollingStatsAverageIntervalChanged(int seconds)
    {
        // Set before saving, because SaveAsync writes whatever Settings holds at that moment.
        Settings.RollingStatsAverageIntervalInSeconds = seconds;
        return SaveSettingsAsync();
    }

    /// <summary>
    /// Without this, the service's event would keep this component alive and keep re-rendering it
    /// after disposal.
    /// </summary>
    public void Dispose() => TrackingService.GameStateChanged -= OnGameStateChanged;
}
