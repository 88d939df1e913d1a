/*
 * Declares the shared event-argument types, handler delegates and state interfaces for an RTS
 * game. Player events carry a player index, and color-change events add the new color on top of
 * it. Game-state events carry a whole state object whose per-player entries must be value types
 * implementing IRtsPlayerState.
 */
using System;

namespace MindControl.Rts
{
    public class RtsGameEventArgs<TState, TPlayerState> : EventArgs
    where TState : IRtsState<TPlayerState>
    where TPlayerState : struct, IRtsPlayerState
    {
        public TState GameState { get; }


        public RtsGameEventArgs(TState gameState)
        {
            GameState = gameState;
        }
    }

    /// <summary>
    /// Inherits PlayerIndex from RtsPlayerEventArgs, whose constructor stores it before NewColor is
    /// set here.
    /// </summary>
    public class RtsPlayerColorChangedEventArgs : RtsPlayerEventArgs
    {
        public int NewColor { get; }


        public RtsPlayerColorChangedEventArgs(int playerIndex, int newColor)
        : base(playerIndex)
        {
            NewColor = newColor;
        }
    }

    public class RtsPlayerEventArgs : EventArgs
    {
        public int PlayerIndex { get; }


        public RtsPlayerEventArgs(int playerIndex)
        {
            PlayerIndex = playerIndex;
        }
    }

    public interface IRtsPlayerState
    {
        // Identifying player
        int PlayerIndex { get; }
        bool IsActive { get; }
        /// <summary>
        /// Settable members let callers edit participation, name and team through the interface,
        /// while index, activity, color and defeat are read-only.
        /// </summary>
        bool IsParticipant { get; set; }

        string Name { get; set; }
        int Team { get; set; }

        // In-game status
        int Color { get; }
        bool IsDefeated { get; }
    }

    public interface IRtsState<TPlayerState>
    where TPlayerState : struct, IRtsPlayerState
    {
        /// <summary>
        /// Because TPlayerState is a struct, copying an element into a local gives a separate copy,
        /// so changes must go through the array index to persist.
        /// </summary>
        TPlayerState[] PlayerStates { get; set; }
        bool IsGameOngoing { get; }
        int ElapsedTimeInMs { get; }
        string MapTitle { get; set; }
    }

    public delegate void RtsPlayerColorChangedEventHandler(object sender, RtsPlayerColorChangedEventArgs e);

    public delegate void RtsPlayerEventHandler(object sender, RtsPlayerEventArgs e);
}
