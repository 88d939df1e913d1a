/*
 * Wraps a StateWatcher so that each state update is stored in raw form, converted by the
 * subclass's TransformState, and pushed to GameStateChanged subscribers. The constructor
 * subscribes to the watcher's StateUpdated event, and ToggleTracking starts or stops the watcher.
 * IsTracking reads the watcher's running flag directly.
 */
using MindControl.State;
using Microsoft.Extensions.Logging;
using System;

namespace BattleScry.Common.MindControl
{
    public abstract class MindControlTrackingService<TWatcher, TState, TTransformedState>
        : IGameTrackingService where TWatcher : StateWatcher<TState>
    {
        private readonly ILogger _logger;

        protected TWatcher Watcher { get; }
        public bool IsTracking => Watcher.IsRunning;
        public TTransformedState? LatestState { get; protected set; }
        protected TState? OriginalLatestState { get; set; }


        public event GameStateChangedEventHandler? GameStateChanged;
        public delegate void GameStateChangedEventHandler(object sender, GameStateChangedEventArgs<TTransformedState> e);

        protected MindControlTrackingService(ILogger<MindControlTrackingService<TWatcher, TState, TTransformedState>> logger, TWatcher watcher)
        {
            this._logger = logger;
            this.Watcher = watcher;

            watcher.StateUpdated += OnGameStateRetrieved;
        }

        /// <summary>
        /// Stores the raw state first, then the transformed one, and only then notifies, so
        /// subscribers see LatestState already updated.
        /// </summary>
        protected virtual void OnGameStateRetrieved(object? sender, StateEventArgs<TState> e)
        {
            OriginalLatestState = e.State;
            LatestState = TransformState(e.State);
            GameStateChanged?.Invoke(this, new GameStateChangedEventArgs<TTransformedState>(LatestState));
        }

        public virtual void ToggleTracking(bool targetTrackingState)
        {
            // Returning early when already in the requested state means Start is never called on a
            // running watcher, nor Stop on a stopped one.
            if (targetTrackingState == IsTracking) return;
            if (targetTrackingState)
            {
                try
                {
                    Watcher.Start();
                }
                catch (Exception ex)
                {
                    // A failed start is logged and swallowed, so the exception never reaches the
                    // caller.
                    _logger.LogError(ex, "Failed to start watching the game.");
                    return;
                }
            }
            else
            {
                Watcher.Stop();
                // Only the transformed state is cleared; OriginalLatestState keeps its last value.
                LatestState = default;
            }
        }

        protected abstract TTransformedState TransformState(TState originalState);

        /// <summary>
        /// The null-forgiving operator only silences the compiler, so this returns null or default
        /// before the first update and after stopping.
        /// </summary>
        public object GetCurrentState() => LatestState!;
    }

}
