/*
 * Carries the latest transformed game state to subscribers of a state-change event.
 */
using System;

namespace BattleScry.Common.MindControl
{
    public class GameStateChangedEventArgs<T>(T newState) : EventArgs
    {
        public T NewState { get; set; } = newState;
    }
}
