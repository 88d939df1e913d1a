/*
 * Specialises the generic RTS tracking service for RA3: user settings feed the color, alias,
 * player-color and rolling-average overrides, and the game version is stamped onto each
 * transformed state. The constructor wires the static RA3 hotkeys to the base class's team
 * reordering and scoring calls. TransformState extends the base transform by adding each player's
 * rolling income per minute.
 */
using BattleScry.Common.Settings;
using BattleScry.Plugin.RedAlert3.Settings;
using BattleScry.Plugin.Rts;
using BattleScry.Plugin.Rts.Colors;
using BattleScry.Plugin.Rts.PlayerRules;
using Microsoft.Extensions.Logging;
using MindControl.RedAlert3;

namespace BattleScry.Plugin.RedAlert3;

/// <summary>
/// Tracking service for RA3, using the RA3 watcher and models.
/// </summary>
public class Ra3TrackingService : RtsTrackingService<RedAlert3Watcher, Ra3State, Ra3PlayerState, Ra3BsState, Ra3BsPlayerState>
{
    private readonly ILogger _logger;
    private readonly IUserSettingsProvider<Ra3Settings> _userSettingsProvider;
    
    protected override RtsColorOverrideSetting? ColorOverride => _userSettingsProvider.Settings?.ColorOverride;
    protected override IList<PlayerAliasRule>? PlayerAliases => _userSettingsProvider.Settings?.PlayerAliases;
    protected override IList<PlayerColorRule>? PlayerColorRules => _userSettingsProvider.Settings?.PlayerColors;
    /// <summary>
    /// Null when no settings are loaded; otherwise the seconds value is converted, so a setting of
    /// 30 gives a 30-second window.
    /// </summary>
    protected override TimeSpan? RollingStatsAverageInterval =>
        _userSettingsProvider.Settings != null
            ? TimeSpan.FromSeconds(_userSettingsProvider.Settings.RollingStatsAverageIntervalInSeconds)
            : null;

    /// <summary>
    /// Read on every TransformState call, so a change affects the states produced afterwards.
    /// </summary>
    public Ra3GameVersion GameVersion { get; set; }

    public Ra3TrackingService(ILogger<Ra3TrackingService> logger, IUserSettingsProvider<Ra3Settings> userSettingsProvider) : base(logger)
    {
        _logger = logger;
        _userSettingsProvider = userSettingsProvider;

        // Taken once at construction, with Vanilla when settings are missing; later settings
        // changes don't reach it unless the property is set.
        GameVersion = userSettingsProvider.Settings?.GameVersion ?? Ra3GameVersion.Vanilla;

        Ra3Hotkeys.SwapTeams1And2.HotkeyTriggered += OnHotkeySwapTeams1And2;
        Ra3Hotkeys.SwapTeams2And3.HotkeyTriggered += OnHotkeySwapTeams2And3;
        Ra3Hotkeys.ToggleScore.HotkeyTriggered += OnHotkeyToggleScore;
        Ra3Hotkeys.Team1ScorePlus.HotkeyTriggered += OnHotkeyTeam1ScorePlus;
        Ra3Hotkeys.Team1ScoreMinus.HotkeyTriggered += OnHotkeyTeam1ScoreMinus;
        Ra3Hotkeys.Team2ScorePlus.HotkeyTriggered += OnHotkeyTeam2ScorePlus;
        Ra3Hotkeys.Team2ScoreMinus.HotkeyTriggered += OnHotkeyTeam2ScoreMinus;
        Ra3Hotkeys.Team3ScorePlus.HotkeyTriggered += OnHotkeyTeam3ScorePlus;
        Ra3Hotkeys.Team3ScoreMinus.HotkeyTriggered += OnHotkeyTeam3ScoreMinus;
    }

    protected override Ra3BsState TransformState(Ra3State inputState)
    {
        // Runs the base transform first, then returns a copy with the RA3 fields filled in.
        var state = base.TransformState(inputState);
        // A null PlayerStates stays null through the ?. chain. Each player's income is computed
        // from TotalCreditsEarned over a one-minute interval, keyed by its original player index.
        return state with
        {
            PlayerStates = state.PlayerStates?
                .Select(ps => ps with
                {
                    RollingAverageIncomePerMinute = ComputeRollingStatPerIntervalForPlayer(ps.OriginalState.PlayerIndex,
                        TimeSpan.FromMinutes(1), ps => ps.TotalCreditsEarned), GameVersion = GameVersion,
                })
                .ToArray(),
            GameVersion = GameVersion,
        };
    }

    /// <summary>
    /// The argument is 1 for the first pair and 2 for the second, one less than the higher team
    /// number in each hotkey's name.
    /// </summary>
    private void OnHotkeySwapTeams1And2(object? sender, EventArgs e) => MoveTeamUp(1);
    private void OnHotkeySwapTeams2And3(object? sender, EventArgs e) => MoveTeamUp(2);

    private void OnHotkeyToggleScore(object? sender, EventArgs e) => SetScoreActive(!IsTeamScoreEnabled);

    /// <summary>
    /// AddScore takes a zero-based team index, so team 1 is index 0; the second argument is the
    /// point change.
    /// </summary>
    private void OnHotkeyTeam1ScorePlus(object? sender, EventArgs e) => AddScore(0, 1);
    private void OnHotkeyTeam1ScoreMinus(object? sender, EventArgs e) => AddScore(0, -1);
    private void OnHotkeyTeam2ScorePlus(object? sender, EventArgs e) => AddScore(1, 1);
    private void OnHotkeyTeam2ScoreMinus(object? sender, EventArgs e) => AddScore(1, -1);
    private void OnHotkeyTeam3ScorePlus(object? sender, EventArgs e) => AddScore(2, 1);
    private void OnHotkeyTeam3ScoreMinus(object? sender, EventArgs e) => AddScore(2, -1);
}
