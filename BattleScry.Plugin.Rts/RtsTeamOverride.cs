/*
 * Holds a team override: original, reordered and auto-reordered indices, plus an optional score.
 */
namespace BattleScry.Plugin.Rts;

public class RtsTeamOverride
{
    public int OriginalTeamIndex { get; set; }
    public int ReorderedTeamIndex { get; set; }
    public int AutoReorderedTeamIndex { get; set; }

    public int? Score { get; set; }
}
