/*
 * Pairs a game's own state with wrapped per-player states. The constraints tie both to the same
 * original player state struct type.
 */
using MindControl.Rts;

namespace BattleScry.Plugin.Rts;

public interface IRtsBsState<TOriginalGameState, TOriginalPlayerState, TBsPlayerState>
    where TOriginalGameState: IRtsState<TOriginalPlayerState>
    where TOriginalPlayerState: struct, IRtsPlayerState
    where TBsPlayerState: IRtsBsPlayerState<TOriginalPlayerState>
{
    public TOriginalGameState OriginalState { get; init; }
    public TBsPlayerState[] PlayerStates { get; init; }
}
