/*
 * Settings for the Kane's Wrath plugin: a default team-color override, player alias and color
 * rules, hotkey bindings and a rolling stats interval. The class implements IHotkeySettingsHolder
 * and IRtsSettings. Every property has an initializer, so a newly constructed instance already
 * holds usable defaults with no loading step. The color preset comes from a static factory that is
 * called again for each new instance, so instances never share palette arrays.
 */
using System.Collections.Generic;

using BattleScry.Common.Settings;
using BattleScry.Plugin.Rts;
using BattleScry.Plugin.Rts.Colors;
using BattleScry.Plugin.Rts.PlayerRules;

namespace BattleScry.Plugin.KanesWrath.Settings
{
    public class KwSettings : IHotkeySettingsHolder, IRtsSettings
    {
        /// <summary>
        /// Builds a new preset on each call. It has seven team palettes in TeamColors, each with
        /// seven colors, and one free-for-all palette with eight colors. Each hex string goes
        /// through ColorConverter.ColorStringToInt, so the stored values are ints, not strings.
        /// Both enable flags start false, so the preset does nothing until one of them is switched
        /// on.
        /// </summary>
        private static RtsColorOverrideSetting GetDefaultColorOverride()
        {
            // This palette is built in a local variable and then placed first in TeamColors, so it
            // sits at index 0 ahead of the six palettes written inline.
            var individualColors = new RtsTeamColorsSetting()
            {
                Colors = new[] {
                        ColorConverter.ColorStringToInt("#0D47A1"),
                        ColorConverter.ColorStringToInt("#29B6F6"),
                        ColorConverter.ColorStringToInt("#0097A7"),
                        ColorConverter.ColorStringToInt("#2196F3"),
                        ColorConverter.ColorStringToInt("#006064"),
                        ColorConverter.ColorStringToInt("#90CAF9"),
                        ColorConverter.ColorStringToInt("#4DD0E1"),
                    }
            };

            // Team games and free-for-all have their own enable flags, and each flag is paired
            // with its own palette source: TeamColors for team games, FfaColors for free-for-all.
            return new RtsColorOverrideSetting()
            {
                IsEnabledForTeamGames = false,
                IsEnabledForFfa = false,

                TeamColors = new[]
                {
                    individualColors,
                    new RtsTeamColorsSetting()
                    {
                        Colors = new[] {
                            ColorConverter.ColorStringToInt("#B71C1C"),
                            ColorConverter.ColorStringToInt("#EC407A"),
                            ColorConverter.ColorStringToInt("#D84315"),
                            ColorConverter.ColorStringToInt("#E57373"),
                            ColorConverter.ColorStringToInt("#C2185B"),
                            ColorConverter.ColorStringToInt("#E53935"),
                            ColorConverter.ColorStringToInt("#F48FB1"),
                        }
                    },
                    new RtsTeamColorsSetting()
                    {
                        Colors = new[] {
                            ColorConverter.ColorStringToInt("#1B5E20"),
                            ColorConverter.ColorStringToInt("#8BC34A"),
                            ColorConverter.ColorStringToInt("#CDDC39"),
                            ColorConverter.ColorStringToInt("#AED581"),
                            ColorConverter.ColorStringToInt("#4CAF50"),
                            ColorConverter.ColorStringToInt("#558B2F"),
                            ColorConverter.ColorStringToInt("#8BC34A"),
                        }
                    },
                    new RtsTeamColorsSetting()
                    {
                        Colors = new[] {
                            ColorConverter.ColorStringToInt("#4A148C"),
                            ColorConverter.ColorStringToInt("#9575CD"),
                            ColorConverter.ColorStringToInt("#5E35B1"),
                            ColorConverter.ColorStringToInt("#CE93D8"),
                            ColorConverter.ColorStringToInt("#9C27B0"),
                            ColorConverter.ColorStringToInt("#311B92"),
                            ColorConverter.ColorStringToInt("#B39DDB"),
                        }
                    },
                    new RtsTeamColorsSetting()
                    {
                        Colors = new[] {
                            ColorConverter.ColorStringToInt("#FDD835"),
                            ColorConverter.ColorStringToInt("#FFB74D"),
                            ColorConverter.ColorStringToInt("#FFD54F"),
                            ColorConverter.ColorStringToInt("#FFA000"),
                            ColorConverter.ColorStringToInt("#827717"),
                            ColorConverter.ColorStringToInt("#795548"),
                            ColorConverter.ColorStringToInt("#F57F17"),
                        }
                    },
                    new RtsTeamColorsSetting()
                    {
                        Colors = new[] {
                            ColorConverter.ColorStringToInt("#90A4AE"),
                            ColorConverter.ColorStringToInt("#BDBDBD"),
                            ColorConverter.ColorStringToInt("#80DEEA"),
                            ColorConverter.ColorStringToInt("#A1887F"),
                            ColorConverter.ColorStringToInt("#78909C"),
                            ColorConverter.ColorStringToInt("#9E9E9E"),
                            ColorConverter.ColorStringToInt("#B0BEC5"),
                        }
                    },
                    new RtsTeamColorsSetting()
                    {
                        Colors = new[] {
                            ColorConverter.ColorStringToInt("#424242"),
                            ColorConverter.ColorStringToInt("#546E7A"),
                            ColorConverter.ColorStringToInt("#3E2723"),
                            ColorConverter.ColorStringToInt("#263238"),
                            ColorConverter.ColorStringToInt("#616161"),
                            ColorConverter.ColorStringToInt("#546E7A"),
                            ColorConverter.ColorStringToInt("#1E1E1E"),
                        }
                    },
                },

                FfaColors = new RtsTeamColorsSetting
                {
                    Colors = new[] {
                        ColorConverter.ColorStringToInt("#D50000"),
                        ColorConverter.ColorStringToInt("#2B2BB3"),
                        ColorConverter.ColorStringToInt("#00A744"),
                        ColorConverter.ColorStringToInt("#FB7FD3"),
                        ColorConverter.ColorStringToInt("#8301FC"),
                        ColorConverter.ColorStringToInt("#04DAFA"),
                        ColorConverter.ColorStringToInt("#FD7602"),
                        ColorConverter.ColorStringToInt("#FCE953"),
                    }
                }
            };
        }

        /// <summary>
        /// The initializer runs once per instance, so every KwSettings gets its own freshly built
        /// preset. Assigning a new value replaces the whole preset, including both enable flags and
        /// every palette.
        /// </summary>
        public RtsColorOverrideSetting ColorOverride { get; set; } = GetDefaultColorOverride();

        /// <summary>
        /// Starts as an empty list, not null, so callers can add rules at once. The public setter
        /// can still replace the list with any IList, including null.
        /// </summary>
        public IList<PlayerAliasRule> PlayerAliases { get; set; } = new List<PlayerAliasRule>();

        /// <summary>
        /// Also starts as an empty list. Like PlayerAliases, it stays empty until rules are added,
        /// and its setter can replace it with any IList.
        /// </summary>
        public IList<PlayerColorRule> PlayerColors { get; set; } = new List<PlayerColorRule>();

        /// <summary>
        /// Unlike the two rule lists, this property is typed as the concrete
        /// List&lt;HotkeySetting&gt;. It starts empty, so there are no hotkey bindings until some
        /// are added.
        /// </summary>
        public List<HotkeySetting> HotkeySettings { get; set; } = new List<HotkeySetting>();



        /// <summary>
        /// The default is 60. The property does no range check, so zero or negative values are
        /// stored as given.
        /// </summary>
        public int RollingStatsAverageIntervalInSeconds { get; set; } = 60;
    }
}
