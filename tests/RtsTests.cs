/*
 * Checks the shared RTS pieces without a game: name matching of player rules, colour string
 * conversion and the settings controls rendered with bUnit. The controls edit the passed list or
 * setting in place, so each test reads that object back after its inputs. _changes counts
 * OnRuleChanged or OnSettingChanged calls and starts at 0 in each test, as xUnit builds a new
 * instance per test.
 */
using BattleScry.Plugin.Rts;
using BattleScry.Plugin.Rts.Colors;
using BattleScry.Plugin.Rts.PlayerRules;
using Bunit;

namespace BattleScry.Tests;

public class PlayerRuleTests
{
    private static bool Matches(PlayerRuleMatchKind kind, string pattern, string name) =>
        new PlayerAliasRule { MatchKind = kind, Pattern = pattern }.Matches(name);

    [Fact]
    public void MatchesNamesByKindIgnoringCase()
    {
        Assert.True(Matches(PlayerRuleMatchKind.ExactMatch, "alice", "ALICE"));
        Assert.False(Matches(PlayerRuleMatchKind.ExactMatch, "alice", "Alice2"));
        Assert.True(Matches(PlayerRuleMatchKind.StartsWith, "ali", "Alice"));
        Assert.False(Matches(PlayerRuleMatchKind.StartsWith, "ice", "Alice"));
        Assert.True(Matches(PlayerRuleMatchKind.EndsWith, "ICE", "Alice"));
        Assert.False(Matches(PlayerRuleMatchKind.EndsWith, "ali", "Alice"));
        Assert.True(Matches(PlayerRuleMatchKind.Contains, "lic", "Alice"));
        Assert.False(Matches(PlayerRuleMatchKind.Contains, "bob", "Alice"));
        Assert.True(Matches(PlayerRuleMatchKind.RegularExpression, "^a.+e$", "Alice"));
        Assert.False(Matches(PlayerRuleMatchKind.RegularExpression, "^b", "Alice"));
    }

    [Fact]
    public void BlankNamesPatternsAndInvalidExpressionsNeverMatch()
    {
        // A pattern or name of blank space never matches, and the invalid expression ( returns
        // false rather than throwing.
        Assert.False(Matches(PlayerRuleMatchKind.Contains, " ", "Alice"));
        Assert.False(Matches(PlayerRuleMatchKind.Contains, "a", " "));
        Assert.False(Matches(PlayerRuleMatchKind.RegularExpression, "(", "Alice("));
    }

    [Fact]
    public void ColorConverterGoesBothWays()
    {
        // A #RRGGBB string gains an alpha of FF, giving 0xFF336699. Text without # or with a
        // non-hex digit gives 0.
        Assert.Equal(unchecked((int)0xFF336699), ColorConverter.ColorStringToInt("#336699"));
        Assert.Equal("#336699", ColorConverter.ColorIntToString(unchecked((int)0xFF336699)));
        Assert.Equal(0, ColorConverter.ColorStringToInt("336699"));
        Assert.Equal(0, ColorConverter.ColorStringToInt("#33669G"));
    }
}

public class RtsControlTests : BunitContext
{
    private int _changes;

    [Fact]
    public void RuleListAddsInsertsDeletesDragsAndEditsRules()
    {
        var rules = new List<PlayerAliasRule>();
        var cut = Render<PlayerAliasesControl>(p => p.Add(c => c.Rules, rules).Add(c => c.OnRuleChanged, () => _changes++));
        IReadOnlyList<AngleSharp.Dom.IElement> Rows() => cut.FindAll(".alias");

        // The lone button adds a first row. In each row, the first button inserts a new rule below
        // it and the second deletes that row.
        cut.Find("button").Click();
        Rows()[0].QuerySelector("input[placeholder='Alias pattern']")!.Change("a");
        Rows()[0].QuerySelector("select")!.Change("Contains");
        Rows()[0].QuerySelector("input[placeholder='Name override']")!.Change("Ally");
        Rows()[0].QuerySelectorAll("button")[0].Click();
        Rows()[1].QuerySelector("input[placeholder='Alias pattern']")!.Change("b");
        Rows()[1].QuerySelectorAll("button")[0].Click();
        Rows()[2].QuerySelector("input[placeholder='Alias pattern']")!.Change("c");
        Assert.Equal(["a", "b", "c"], rules.Select(r => r.Pattern));
        Assert.Equal((PlayerRuleMatchKind.Contains, "Ally"), (rules[0].MatchKind, rules[0].NameOverride));

        // Dropping a dragged row on another moves it to that position: a from 0 to 2 gives [b, c,
        // a], then a from 2 to 1 gives [b, a, c].
        Rows()[0].Drag();
        Rows()[2].Drop();
        Assert.Equal(["b", "c", "a"], rules.Select(r => r.Pattern));
        Rows()[2].Drag();
        Rows()[1].Drop();
        Assert.Equal(["b", "a", "c"], rules.Select(r => r.Pattern));

        Rows()[0].QuerySelectorAll("button")[1].Click();
        Assert.Equal(["a", "c"], rules.Select(r => r.Pattern));
        // Every edit reports once: add, three edits of a, insert, b, insert, c, two drops and a
        // delete make 11.
        Assert.Equal(11, _changes);
    }

    [Fact]
    public void ColorRuleSavesItsColourOnceThePickerRests()
    {
        var rules = new List<PlayerColorRule> { new() };
        var cut = Render<PlayerColorRulesControl>(p => p.Add(c => c.Rules, rules).Add(c => c.OnRuleChanged, () => _changes++));

        // The rule takes each colour at once, yet OnRuleChanged fires only once for both quick
        // inputs, some time later.
        cut.Find("input[type=color]").Input("#112233");
        cut.Find("input[type=color]").Input("#445566");

        Assert.Equal(ColorConverter.ColorStringToInt("#445566"), rules[0].Color);
        Assert.True(SpinWait.SpinUntil(() => _changes == 1, TimeSpan.FromSeconds(3)));
    }

    [Fact]
    public void ColorOverrideControlWritesSwitchesAndPalettesIntoTheSetting()
    {
        var setting = new RtsColorOverrideSetting
        {
            TeamColors = [new RtsTeamColorsSetting { Colors = [1, 2] }],
            FfaColors = new RtsTeamColorsSetting { Colors = [3] }
        };
        var cut = Render<RtsColorOverrideControl>(p => p.Add(c => c.Setting, setting).Add(c => c.OnSettingChanged, () => _changes++));

        // The first checkbox is the team-game switch and the second is the FFA switch.
        cut.FindAll("input[type=checkbox]")[0].Input(true);
        cut.FindAll("input[type=checkbox]")[1].Input(true);
        Assert.True(setting.IsEnabledForTeamGames && setting.IsEnabledForFfa);
        cut.FindAll("input[type=checkbox]")[1].Input(false);
        Assert.False(setting.IsEnabledForFfa);

        // Colour inputs follow the team palette's two colours and then the FFA palette, so input 1
        // is team colour 2 and input 2 is FFA colour 1. Three switch changes and two colours make
        // 5 calls.
        cut.FindAll("input[type=color]")[1].Input("#0000FF");
        cut.FindAll("input[type=color]")[2].Input("#00FF00");
        cut.WaitForAssertion(() => Assert.Equal(5, _changes), TimeSpan.FromSeconds(3));
        Assert.Equal([1, ColorConverter.ColorStringToInt("#0000FF")], setting.TeamColors[0].Colors);
        Assert.Equal([ColorConverter.ColorStringToInt("#00FF00")], setting.FfaColors.Colors);
    }

    [Fact]
    public void StatsIntervalIsClampedAndTextThatIsNoNumberIgnored()
    {
        var values = new List<int>();
        var cut = Render<StatsAggregationSettingsControl>(p => p.Add(c => c.RollingStatsAverageIntervalInSeconds, 60)
            .Add(c => c.OnRollingStatsAverageIntervalChanged, values.Add));

        // 0 is raised to 1, 9000 is cut to 7200, abc reports nothing, and 120 passes unchanged.
        foreach (var text in new[] { "0", "9000", "abc", "120" })
            cut.Find("input").Change(text);

        Assert.Equal([1, 7200, 120], values);
    }
}
