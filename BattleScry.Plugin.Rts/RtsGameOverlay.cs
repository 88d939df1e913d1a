/*
 * Drives a whole-game overlay from an RTS tracking service. The constructor subscribes to
 * state-change, start and end events. While the underlying game is ongoing, each new transformed
 * state is pushed to the template. Start and end call the template's onGameStarted or onGameEnded
 * JavaScript before asking to show or hide. The overlay reports it can show only while the service
 * is tracking an ongoing game, and Dispose detaches the same three handlers.
 */
using BattleScry.Common.MindControl;
using Microsoft.Extensions.Logging;
using MindControl.Rts;

namespace BattleScry.Plugin.Rts;

public abstract class RtsGameOverlay<
    TTrackingService,
    TWatcher, TState, TPlayerState,
    TTransformedState, TTransformedPlayerState>
    : GameOverlay
    where TTrackingService : RtsTrackingService<
        TWatcher,
        TState, TPlayerState,
        TTransformedState, TTransformedPlayerState>
    where TWatcher : RtsWatcher<TState, TPlayerState>, new()
    where TState : struct, IRtsState<TPlayerState>
    where TPlayerState : struct, IRtsPlayerState
    where TTransformedState : struct,
        IRtsBsState<TState, TPlayerState, TTransformedPlayerState>
    where TTransformedPlayerState : struct,
        IRtsBsPlayerState<TPlayerState>
{
    private readonly TTrackingService _trackingService;
    private readonly ILogger<RtsGameOverlay<
        TTrackingService,
        TWatcher, TState, TPlayerState,
        TTransformedState, TTransformedPlayerState>> _logger;

    // ReSharper disable once MemberCanBePrivate.Global
    public override string OverlayTypeIdentifier => "Game";

    protected RtsGameOverlay(
        TTrackingService trackingService,
        ILogger<RtsGameOverlay<
            TTrackingService,
            TWatcher, TState, TPlayerState,
            TTransformedState, TTransformedPlayerState>> logger)
    {
        _trackingService = trackingService;
        _logger = logger;

        // Subscribing here means the service holds a delegate to this overlay, and events arrive
        // from construction until Dispose removes them.
        _trackingService.GameStateChanged += OnGameStateChanged;
        _trackingService.GameEnded += OnGameEnded;
        _trackingService.GameStarted += OnGameStarted;
    }

    private async void OnGameStateChanged(
        object? sender,
        GameStateChangedEventArgs<TTransformedState> e)
    {
        // States that arrive once the game is no longer ongoing are skipped, so the template keeps
        // the last ongoing state.
        if (e.NewState.OriginalState.IsGameOngoing)
        {
            await UpdateTemplateAsync(e.NewState);
        }
    }

    private async void OnGameStarted(object? sender, EventArgs e)
    {
        // The template hook is awaited before the show request is made.
        await InvokeTemplatedJavaScriptAsync("onGameStarted");

        RequestOverlayShow();
    }

    private async void OnGameEnded(object? sender, EventArgs e)
    {
        await InvokeTemplatedJavaScriptAsync("onGameEnded");

        RequestOverlayHide();
    }

    // ReSharper disable once MemberCanBePrivate.Global
    public override Task<bool> CanShowAsync()
        => Task.FromResult(_trackingService is
        {
            // The property pattern is false when tracking is off or when the latest original state
            // reports no ongoing game.
            IsTracking: true,
            LatestState: { OriginalState.IsGameOngoing: true }
        });

    public override void Dispose()
    {
        _trackingService.GameStateChanged -= OnGameStateChanged;
        _trackingService.GameStarted -= OnGameStarted;
        _trackingService.GameEnded -= OnGameEnded;

        GC.SuppressFinalize(this);
    }
}
