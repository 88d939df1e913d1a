using BattleScry.Common.Settings;
using BattleScry.Plugin.Rts;
using BattleScry.Plugin.Rts.Colors;
using BattleScry.Plugin.Rts.PlayerRules;

namespace BattleScry.Plugin.RedAlert3.Settings;

/// <summary>
/// Every member has a default, so a new instance is complete without any stored values.
/// </summary>
public class Ra3Settings : IHotkeySettingsHolder, IRtsSettings
{
    private static RtsTeamColorsSetting Palette(params string[] colors) =>
        new() { Colors = colors.Select(ColorConverter.ColorStringToInt).ToArray() };

    /// <summary>
    /// Switched off. Six slots make at most five teams of at most five players in a team game, and
    /// six players in a free-for-all.
    /// </summary>
    private static RtsColorOverrideSetting GetDefaultColorOverride() => new()
    {
        IsEnabledForTeamGames = false,
        IsEnabledForFfa = false,
        TeamColors =
        [
            Palette("#0D47A1", "#29B6F6", "#0097A7", "#2196F3", "#90CAF9"),
            Palette("#B71C1C", "#EC407A", "#D84315", "#E57373", "#F48FB1"),
            Palette("#1B5E20", "#8BC34A", "#CDDC39", "#4CAF50", "#AED581"),
            Palette("#4A148C", "#9575CD", "#5E35B1", "#CE93D8", "#B39DDB"),
            Palette("#FDD835", "#FFB74D", "#FFD54F", "#FFA000", "#F57F17")
        ],
        FfaColors = Palette("#D50000", "#2B2BB3", "#00A744", "#FB7FD3", "#8301FC", "#FCE953")
    };

    public RtsColorOverrideSetting ColorOverride { get; set; } = GetDefaultColorOverride();

    public IList<PlayerAliasRule> PlayerAliases { get; set; } = new List<PlayerAliasRule>();

    public IList<PlayerColorRule> PlayerColors { get; set; } = new List<PlayerColorRule>();

    public List<HotkeySetting> HotkeySettings { get; set; } = new List<HotkeySetting>();

    /// <summary>
    /// The length of the rolling window for averages such as income per minute, in seconds.
    /// </summary>
    public int RollingStatsAverageIntervalInSeconds { get; set; } = 60;

    public Ra3GameVersion GameVersion { get; set; } = Ra3GameVersion.Vanilla;
}
