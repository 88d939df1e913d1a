/*
 * Wraps a game's own player state with a reordered slot and team, a display name and an optional
 * team score.
 */
using MindControl.Rts;

namespace BattleScry.Plugin.Rts;

public interface IRtsBsPlayerState<TOriginalPlayerState> where TOriginalPlayerState: IRtsPlayerState
{
    public TOriginalPlayerState OriginalState { get; init; }
    public int ReorderedIndex { get; init; }
    public int ReorderedTeam { get; init; }
    public string DisplayName { get; init; }
    public int? TeamScore { get; init; }
}
