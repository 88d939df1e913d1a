/*
 * Pairs a player's original index and name with a reordered index and replacement name.
 */
namespace BattleScry.Plugin.Rts;

public class RtsPlayerOverride
{
    public int OriginalPlayerIndex { get; set; }
    public string OriginalName { get; set; } = string.Empty;

    public int ReorderedPlayerIndex { get; set; }
    public string NameOverride { get; set; } = string.Empty;
}
