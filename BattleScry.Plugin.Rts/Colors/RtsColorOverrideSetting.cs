/*
 * Holds colour override settings: separate on/off flags for team and free-for-all games, a colour
 * list per team, and one free-for-all colour list.
 */
namespace BattleScry.Plugin.Rts.Colors;

public class RtsColorOverrideSetting
{
    public bool IsEnabledForTeamGames { get; set; } = false;
    public bool IsEnabledForFfa { get; set; } = false;
    public RtsTeamColorsSetting[] TeamColors { get; set; } = [];
    public RtsTeamColorsSetting FfaColors { get; set; } = new();
}

public class RtsTeamColorsSetting
{
    public int[] Colors { get; set; } = [];
}
