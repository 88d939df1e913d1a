/*
 * Kinds of text comparison a player rule can use when matching.
 */
namespace BattleScry.Plugin.Rts.PlayerRules;

public enum PlayerRuleMatchKind
{
    ExactMatch,
    Contains,
    StartsWith,
    EndsWith,
    RegularExpression
}
