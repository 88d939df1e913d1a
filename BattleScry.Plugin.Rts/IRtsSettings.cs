using BattleScry.Plugin.Rts.Colors;
using BattleScry.Plugin.Rts.PlayerRules;

namespace BattleScry.Plugin.Rts;

/// <summary>
/// The settings that every RTS plug-in keeps, as its dashboard edits them.
/// </summary>
public interface IRtsSettings
{
    RtsColorOverrideSetting ColorOverride { get; }
    IList<PlayerAliasRule> PlayerAliases { get; }
    IList<PlayerColorRule> PlayerColors { get; }
    int RollingStatsAverageIntervalInSeconds { get; set; }
}
