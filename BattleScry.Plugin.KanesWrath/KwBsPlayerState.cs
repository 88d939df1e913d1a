using BattleScry.Common;
using BattleScry.Plugin.Rts;
using MindControl.KanesWrath;

namespace BattleScry.Plugin.KanesWrath;

/// <summary>
/// Immutable per-player view: the raw game state plus reordered position, display name and score.
/// Derived values are added with with-expressions, as in TransformState.
/// </summary>
public readonly record struct KwBsPlayerState : IRtsBsPlayerState<KwPlayerState>
{
    #region IRtsBsPlayerState

    /// <inheritdoc />
    public required KwPlayerState OriginalState { get; init; }

    /// <inheritdoc />
    public required int ReorderedIndex { get; init; }
    
    /// <inheritdoc />
    public required int ReorderedTeam { get; init; }

    /// <inheritdoc />
    public required string DisplayName { get; init; }
    
    /// <inheritdoc />
    public int? TeamScore { get; init; }
    
    #endregion
    
    /// <summary>
    /// The average income per minute over a certain period, computed by the provider.
    /// This value is null if the provider did not compute this value.
    /// </summary>
    public float? RollingAverageIncomePerMinute { get; init; }
}
