/*
 * An immutable record struct that pairs the raw game state with the adjusted per-player states
 * derived from it.
 */
using MindControl.KanesWrath;
using BattleScry.Plugin.Rts;

namespace BattleScry.Plugin.KanesWrath;

public readonly record struct KwBsState : IRtsBsState<KwState, KwPlayerState, KwBsPlayerState>
{
    #region IRtsBsState

    /// <inheritdoc />
    public required KwState OriginalState { get; init; }

    /// <inheritdoc />
    public required KwBsPlayerState[] PlayerStates { get; init; }
    
    #endregion
}
