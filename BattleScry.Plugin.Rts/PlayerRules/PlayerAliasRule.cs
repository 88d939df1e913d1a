namespace BattleScry.Plugin.Rts.PlayerRules;

/// <summary>
/// A rule for overriding a player's displayed name.
/// </summary>
public class PlayerAliasRule : PlayerRule
{
    /// <summary>
    /// Empty by default, not null, so a new rule always holds a string.
    /// </summary>
    public string NameOverride { get; set; } = string.Empty;
}
