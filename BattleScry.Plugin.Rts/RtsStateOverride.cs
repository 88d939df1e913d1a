/*
 * Holds a state-level override, which is only an optional map title.
 */
namespace BattleScry.Plugin.Rts;

public class RtsStateOverride
{
    public string? MapTitle { get; set; }
}
