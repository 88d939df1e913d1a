/*
 * Drives an overlay bound to one player slot of an RTS tracking service. PlayerIndex comes from
 * the "player" query parameter and selects which transformed player state goes to the template,
 * both at initialization and on each state change. Player events carry an original index, which is
 * mapped through PlayerIndexToReorderedPlayerIndex, so only events for this overlay's slot reach
 * the template's JavaScript hooks. Slot-closed and game-end events also request hiding,
 * slot-opened requests showing, and Dispose detaches all seven handlers.
 */
using BattleScry.Common.MindControl;
using Microsoft.Extensions.Logging;
using MindControl.Rts;

namespace BattleScry.Plugin.Rts;

public abstract class RtsPlayerOverlay<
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
    protected TTrackingService TrackingService { get; }
    protected ILogger<RtsPlayerOverlay<
        TTrackingService,
        TWatcher, TState, TPlayerState,
        TTransformedState, TTransformedPlayerState>> Logger { get; }

    // ReSharper disable once MemberCanBePrivate.Global
    public override string OverlayTypeIdentifier => "Player";

    // ReSharper disable once MemberCanBePrivate.Global
    public int PlayerIndex { get; set; }

    public RtsPlayerOverlay(
        TTrackingService trackingService,
        ILogger<RtsPlayerOverlay<
            TTrackingService,
            TWatcher, TState, TPlayerState,
            TTransformedState, TTransformedPlayerState>> logger)
    {
        TrackingService = trackingService;
        Logger = logger;

        TrackingService.GameStateChanged += OnGameStateChanged;
        TrackingService.PlayerDefeated += OnPlayerDefeated;
        TrackingService.PlayerSlotClosed += OnPlayerSlotClosed;
        TrackingService.PlayerSlotOpened += OnPlayerSlotOpened;
        TrackingService.PlayerColorChanged += OnPlayerColorChanged;
        TrackingService.GameEnded += OnGameEnded;
        TrackingService.GameStarted += OnGameStarted;
    }

    private async void OnGameStateChanged(
        object? sender,
        GameStateChangedEventArgs<TTransformedState> e)
    {
        var matchingPlayerState = GetMatchingPlayerState(e.NewState);
        // When the slot is out of range, the default player struct is the one checked here.
        if (matchingPlayerState.OriginalState.IsActive)
        {
            await UpdateTemplateAsync(matchingPlayerState);
        }
    }

    public override Task InitializeQueryParameters(
        Dictionary<string, Microsoft.Extensions.Primitives.StringValues> queryParameters)
    {
        if (queryParameters.TryGetValue("player",
                out var playerIdParameter))
        {
            // The query value is one-based; a missing or non-numeric value leaves playerIndex at
            // 0.
            int.TryParse(playerIdParameter.FirstOrDefault(), out var playerIndex);

            // The value is converted to zero-based and clamped into the slot range: "player=3"
            // gives 2, "player=0" or unparsable text gives -1 clamped to 0, and "player=99" with
            // MaxPlayerCount 8 gives 7.
            PlayerIndex = Math.Clamp(playerIndex - 1, 0, TrackingService.MaxPlayerCount - 1);
        }

        return Task.CompletedTask;
    }

    private TTransformedPlayerState GetMatchingPlayerState(
        TTransformedState state)
    {
        // Both a null PlayerStates and an index past its end yield
        // default(TTransformedPlayerState) instead of throwing.
        return state.PlayerStates?.ElementAtOrDefault(PlayerIndex)
            ?? default;
    }

    public override async Task OnOverlayReadyAsync(
        Microsoft.JSInterop.IJSRuntime jsRuntime)
    {
        await base.OnOverlayReadyAsync(jsRuntime);

        // The template is seeded with the latest known state for this slot, so it has data before
        // the next state change.
        await InitializeTemplateAsync(GetMatchingPlayerState(
            TrackingService.LatestState));
    }

    private async void OnGameStarted(object? sender, EventArgs e)
    {
        Logger.LogInformation("Game started.");

        await InvokeTemplatedJavaScriptAsync("onGameStarted");
    }

    private async void OnGameEnded(object? sender, EventArgs e)
    {
        Logger.LogInformation("Game ended.");

        await InvokeTemplatedJavaScriptAsync("onGameEnded");

        RequestOverlayHide();
    }

    private async void OnPlayerDefeated(object? sender,
        RtsPlayerEventArgs e)
    {
        // Event indices are original ones, and converting them lets the filter match the reordered
        // slot this overlay shows. The log lines below still print the original index.
        if (TrackingService.PlayerIndexToReorderedPlayerIndex(e.PlayerIndex)
            != PlayerIndex) { return; }

        Logger.LogInformation($"Player #{e.PlayerIndex} was defeated.");

        await InvokeTemplatedJavaScriptAsync("onDefeated");
    }

    private async void OnPlayerSlotClosed(object? sender,
        RtsPlayerEventArgs e)
    {
        if (TrackingService.PlayerIndexToReorderedPlayerIndex(e.PlayerIndex)
            != PlayerIndex) { return; }

        Logger.LogInformation($"Player #{e.PlayerIndex} was removed.");

        await InvokeTemplatedJavaScriptAsync("onSlotClosed");

        RequestOverlayHide();
    }

    private async void OnPlayerSlotOpened(object? sender,
        RtsPlayerEventArgs e)
    {
        if (TrackingService.PlayerIndexToReorderedPlayerIndex(e.PlayerIndex)
            != PlayerIndex) { return; }

        Logger.LogInformation(
            $"Player #{e.PlayerIndex} was added into the game as a participant.");

        await InvokeTemplatedJavaScriptAsync("onSlotOpened");

        RequestOverlayShow();
    }

    private async void OnPlayerColorChanged(object? sender,
        RtsPlayerColorChangedEventArgs e)
    {
        if (TrackingService.PlayerIndexToReorderedPlayerIndex(e.PlayerIndex)
            != PlayerIndex) { return; }
        // Color changes that arrive when no game is ongoing are ignored.
        if (!TrackingService.LatestState.OriginalState.IsGameOngoing) { return; }

        Logger.LogInformation($"Player #{e.PlayerIndex} was given a color.");

        await InvokeTemplatedJavaScriptAsync("onColorChanged", e.NewColor);
    }

    // ReSharper disable once MemberCanBePrivate.Global
    public override Task<bool> CanShowAsync()
        => Task.FromResult(TrackingService.IsTracking &&
                GetMatchingPlayerState(TrackingService.LatestState) is
                { OriginalState.IsParticipant: true });

    public override void Dispose()
    {
        TrackingService.GameStateChanged -= OnGameStateChanged;
        TrackingService.PlayerDefeated -= OnPlayerDefeated;
        TrackingService.GameStarted -= OnGameStarted;
        TrackingService.GameEnded -= OnGameEnded;
        TrackingService.PlayerSlotClosed -= OnPlayerSlotClosed;
        TrackingService.PlayerSlotOpened -= OnPlayerSlotOpened;
        TrackingService.PlayerColorChanged -= OnPlayerColorChanged;

        GC.SuppressFinalize(this);
    }
}
