using System;
using System.Collections.Generic;
using System.Linq;
using MindControl.State;

namespace MindControl.Rts;

/// <summary>
/// <inheritdoc cref="StateWatcher"/>
/// Version for RTS games.
/// </summary>
/// <typeparam name="TGameState">The RTS game state type.</typeparam>
/// <typeparam name="TPlayerState">The RTS player state type.</typeparam>
/// <param name="processNames">The names of the game processes, without extension.
/// These names will be used in order of priority.</param>
/// <param name="maxPlayerCount">Maximum number of players supported by the game (typically 8).</param>
public abstract class RtsWatcher<TGameState, TPlayerState>(string[] processNames, int maxPlayerCount) : StateWatcher<TGameState>(30), IDisposable
    where TGameState : struct, IRtsState<TPlayerState>
    where TPlayerState : struct, IRtsPlayerState
{
    private TimeSpan? _historySnapshotInterval = TimeSpan.FromMilliseconds(200);
    private int? _nextHistoryTimeThreshold;

    /// <summary>
    /// Defines a RTS event handler.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event.</param>
    public delegate void RtsGameEventHandler(object sender, RtsGameEventArgs<TGameState, TPlayerState> e);

    /// <summary>
    /// Reads a game state from the provided process.
    /// </summary>
    /// <param name="game">The game <see cref="ProcessMemory"/>.</param>
    /// <param name="processName">The game process name (without extension/path).</param>
    /// <remarks>The base class will provide a non-null <see cref="ProcessMemory"/> instance.</remarks>
    protected abstract TGameState ReadState(ProcessMemory game, string processName);

    /// <summary>
    /// Raised when a player is defeated.
    /// </summary>
    public event RtsPlayerEventHandler? PlayerDefeated;

    /// <summary>
    /// Raised when a player who was active just moved out of an active slot.
    /// </summary>
    public event RtsPlayerEventHandler? PlayerSlotClosed;

    /// <summary>
    /// Raised when a player has just entered an active slot.
    /// </summary>
    public event RtsPlayerEventHandler? PlayerSlotOpened;

    /// <summary>
    /// Raised when the color of a player has changed.
    /// </summary>
    /// <remarks>
    /// It provides the new color value of that player, with the corresponding player index.
    /// The color of a player can change when merely watching a game, by hitting the color-swap button mid-game for example.
    /// That can also be done programmatically through <see cref="ChangePlayerColor"/>.
    /// </remarks>
    public event RtsPlayerColorChangedEventHandler? PlayerColorChanged;

    /// <summary>
    /// Raised when the game is starting.
    /// </summary>
    public event RtsGameEventHandler? GameStarting;

    /// <summary>
    /// Raised when the game has started.
    /// </summary>
    public event RtsGameEventHandler? GameStarted;

    /// <summary>
    /// Raised when the game has ended.
    /// </summary>
    public event RtsGameEventHandler? GameEnded;

    /// <summary>
    /// The maximum amount of players that this game supports.
    /// </summary>
    public int MaxPlayerCount { get; } = maxPlayerCount;

    /// <summary>
    /// Process trackers. Used in order, each one is a game exe to try to find, in order of priority.<br />
    /// That is, if a game can use multiple versions/editions of a game, the game would try to attach
    /// to the one provided at the lowest index in this array.
    /// </summary>
    protected ProcessTracker[] Trackers { get; } = processNames.Select(name => new ProcessTracker(name)).ToArray();

    /// <summary>
    /// The watched states, in order, from the game start (same as LatestState at the end of the game).
    /// </summary>
    /// <remarks>
    /// You can set <see cref="HistorySnapshotInterval"/> to control when a history "snapshot" of the state is taken.
    /// </remarks>
    public List<TGameState> StateHistory { get; } = [];

    /// <summary>
    /// The interval at which snapshots of the game's state are added to the <see cref="StateHistory"/> collection.<br />
    /// Set to <c>null</c> to disable snapshots.<br />
    /// Default value is 200 ms.<br />
    /// This affects the precision of the actions information.
    /// </summary>
    public TimeSpan? HistorySnapshotInterval
    {
        get => _historySnapshotInterval;
        set
        {
            if (_historySnapshotInterval != value)
            {
                // The field must be set before recomputing, because ComputeNextHistoryThreshold
                // reads the property. The next snapshot then falls one interval after the current
                // elapsed time, and null disables snapshots until the next change.
                _historySnapshotInterval = value;
                _nextHistoryTimeThreshold = ComputeNextHistoryThreshold(LatestState.ElapsedTimeInMs);
            }
        }
    }

    /// <inheritdoc />
    protected override void OnBeforeUpdate(TGameState previousState, TGameState newState)
    {
        if (!previousState.IsGameOngoing && newState.IsGameOngoing)
        {
            // History is cleared before GameStarting fires, so handlers never see states from a
            // previous match.
            ResetHistory();
            GameStarting?.Invoke(this, new RtsGameEventArgs<TGameState, TPlayerState>(newState));
        }

        UpdateHistory();
    }

    /// <inheritdoc />
    protected override void OnAfterUpdate(TGameState previousState, TGameState newState)
    {
        if (!previousState.IsGameOngoing && newState.IsGameOngoing)
        {
            GameStarted?.Invoke(this, new RtsGameEventArgs<TGameState, TPlayerState>(newState));
        }

        if (previousState.IsGameOngoing && !newState.IsGameOngoing)
        {
            GameEnded?.Invoke(this, new RtsGameEventArgs<TGameState, TPlayerState>(newState));
        }

        for (int i = 0; i < MaxPlayerCount; i++)
        {
            // Slots 0 to MaxPlayerCount - 1 are indexed, so a non-null PlayerStates needs at least
            // that many entries. A null PlayerStates makes every player null here.
            TPlayerState? previousPlayer = previousState.PlayerStates?[i];
            TPlayerState? newPlayer = newState.PlayerStates?[i];

            // Check if player is defeated
            if (previousPlayer is { IsDefeated: false } && newPlayer is { IsDefeated: true })
            {
                PlayerDefeated?.Invoke(this, new RtsPlayerEventArgs(i));
            }

            // Check if player was removed from game
            if (previousPlayer is { IsActive: true, IsParticipant: true } && newPlayer is not { IsActive: true, IsParticipant: true })
            {
                PlayerSlotClosed?.Invoke(this, new RtsPlayerEventArgs(i));
            }

            // Check if player was added to game
            if (previousPlayer is not { IsActive: true, IsParticipant: true } && newPlayer is { IsActive: true, IsParticipant: true })
            {
                PlayerSlotOpened?.Invoke(this, new RtsPlayerEventArgs(i));
            }

            // Check if player has changed color
            int? previousColor = previousPlayer?.Color;
            int? newColor = newPlayer?.Color;
            // A player appearing (null to a colour) counts as a change. A player disappearing does
            // not, because only a non-null new player is reported.
            if (previousColor != newColor)
            {
                if (newPlayer is { } foundNewPlayer)
                {
                    PlayerColorChanged?.Invoke(this, new RtsPlayerColorChangedEventArgs(i, foundNewPlayer.Color));
                }
            }
        }
    }

    /// <inheritdoc />
    protected sealed override TGameState ReadState()
    {
        // Trackers are tried in priority order and the first one with an attached process wins.
        foreach (ProcessTracker tracker in Trackers)
        {
            ProcessMemory? process = tracker.GetProcessMemory();
            if (process != null)
            {
                return ReadState(process, tracker.ProcessName);
            }
        }

        // The default state is returned when no game process is found.
        return default;
    }

    /// <summary>
    /// Changes the color of a player.
    /// </summary>
    /// <param name="playerIndex">The index of the player whose color to change.</param>
    /// <param name="newColorValue">The new color of the player.</param>
    /// <exception cref="NotSupportedException">This game does not support changing colors.</exception>
    public virtual void ChangePlayerColor(int playerIndex, int newColorValue)
    {
        // Subclasses override this for games that support colour changes.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Resets the current history and sets the <see cref="LatestState"/> as the first value.
    /// </summary>
    private void ResetHistory()
    {
        StateHistory.Clear();
        _nextHistoryTimeThreshold = ComputeNextHistoryThreshold(0);

        // If we're at the very start of the game, add a snapshot, otherwise wait for the next update
        if (!IsHistoryThresholdReached())
            StateHistory.Add(LatestState);
    }

    /// <summary>
    /// Computes the next history time threshold based on the interval. Returns null if snapshots are disabled.
    /// </summary>
    /// <returns>The next time threshold, or null if snapshots are disabled.</returns>
    private int? ComputeNextHistoryThreshold(int previousThreshold)
    {
        return HistorySnapshotInterval == null
            ? null
            : (int)Math.Min(int.MaxValue, previousThreshold + HistorySnapshotInterval.Value.TotalMilliseconds);
    }

    /// <summary>
    /// Returns true if history snapshots are enabled and the interval has passed.
    /// </summary>
    private bool IsHistoryThresholdReached()
    {
        return _nextHistoryTimeThreshold.HasValue && LatestState.ElapsedTimeInMs >= _nextHistoryTimeThreshold;
    }

    /// <summary>
    /// Adds a new state snapshot to the <see cref="StateHistory"/> if the interval since the last one has passed.
    /// </summary>
    private void UpdateHistory()
    {
        if (IsHistoryThresholdReached())
        {
            StateHistory.Add(LatestState);
            // The next threshold advances from the previous threshold, not from the elapsed time,
            // so snapshots stay on a fixed grid (200, 400, 600 ms) even when an update lands at
            // 430 ms. After a long jump, one snapshot is added per update until the grid catches
            // up.
            _nextHistoryTimeThreshold = ComputeNextHistoryThreshold(_nextHistoryTimeThreshold ?? LatestState.ElapsedTimeInMs);
        }
    }

    /// <inheritdoc cref="IDisposable"/>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Called from <see cref="Dispose()"/>.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        // Only the trackers are released, and only on explicit disposal.
        if (!disposing)
        {
            return;
        }

        foreach (var tracker in Trackers)
        {
            tracker.Dispose();
        }
    }
}
