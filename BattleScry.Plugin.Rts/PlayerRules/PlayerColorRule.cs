using System.Text.Json.Serialization;
using BattleScry.Plugin.Rts.Colors;

namespace BattleScry.Plugin.Rts.PlayerRules;

/// <summary>
/// A rule for overriding a player's displayed color.
/// </summary>
public class PlayerColorRule : PlayerRule
{
    public int Color { get; set; }
    /// <summary>
    /// Ignored by JSON, so only the int Color is saved; the string is derived from it each time.
    /// </summary>
    [JsonIgnore]
    public string ColorString
    {
        get => ColorConverter.ColorIntToString(Color);
        set => Color = ColorConverter.ColorStringToInt(value);
    }
}
