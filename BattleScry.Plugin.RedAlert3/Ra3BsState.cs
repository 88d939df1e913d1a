/*
 * Wraps the game's Ra3State and each Ra3PlayerState, kept as OriginalState, with data for
 * overlays: reordered index and team, display name, optional team score and rolling income per
 * minute; both records also carry the game version.
 */
using BattleScry.Plugin.Rts;
using MindControl.RedAlert3;

namespace BattleScry.Plugin.RedAlert3;

public record struct Ra3BsPlayerState : IRtsBsPlayerState<Ra3PlayerState>
{
    public Ra3PlayerState OriginalState { get; init; }
    public int ReorderedIndex { get; init; }
    public int ReorderedTeam { get; init; }
    public string? DisplayName { get; init; }
    public int? TeamScore { get; init; }
    public Ra3GameVersion GameVersion { get; init; }
    public float? RollingAverageIncomePerMinute { get; init; }
}

public record struct Ra3BsState : IRtsBsState<Ra3State, Ra3PlayerState, Ra3BsPlayerState>
{
    public Ra3State OriginalState { get; init; }
    public Ra3BsPlayerState[]? PlayerStates { get; init; }
    public Ra3GameVersion GameVersion { get; init; }
}
