/*
 * Base rule that decides whether a player name fits its Pattern under the chosen match kind. Every
 * kind compares case-insensitively and culture-invariantly.
 */
using System;
using System.Text.RegularExpressions;

namespace BattleScry.Plugin.Rts.PlayerRules;

/// <summary>
/// A rule used to define custom properties for a player.
/// </summary>
public abstract class PlayerRule
{
    public string Pattern { get; set; } = string.Empty;
    public PlayerRuleMatchKind MatchKind { get; set; }

    public virtual bool Matches(string playerName)
    {
        // A blank or whitespace-only name or pattern never matches, so a freshly added empty rule
        // matches nobody.
        if (string.IsNullOrWhiteSpace(playerName) || string.IsNullOrWhiteSpace(Pattern))
        {
            return false;
        }

        // Enum values outside the listed kinds fall through to no match.
        return MatchKind switch
        {
            PlayerRuleMatchKind.ExactMatch => playerName.Equals(Pattern, StringComparison.InvariantCultureIgnoreCase),
            PlayerRuleMatchKind.StartsWith => playerName.StartsWith(Pattern, StringComparison.InvariantCultureIgnoreCase),
            PlayerRuleMatchKind.EndsWith => playerName.EndsWith(Pattern, StringComparison.InvariantCultureIgnoreCase),
            PlayerRuleMatchKind.Contains => playerName.Contains(Pattern, StringComparison.InvariantCultureIgnoreCase),
            PlayerRuleMatchKind.RegularExpression => MatchesRegex(playerName),
            _ => false,
        };
    }

    private bool MatchesRegex(string playerName)
    {
        try
        {
            // The regex is built from the current Pattern on each call, so edits to Pattern take
            // effect immediately.
            var regex = new Regex(Pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            return regex.IsMatch(playerName);
        }
        catch (ArgumentException)
        {
            // An invalid pattern, such as an unclosed "(", counts as no match instead of throwing.
            return false;
        }
    }
}
