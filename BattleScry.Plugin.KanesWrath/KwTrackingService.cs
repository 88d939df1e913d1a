/*
 * Adapts the shared RTS tracking service to Kane's Wrath. The base class tracks game state, while
 * this class supplies settings-driven inputs, adds a rolling income figure to each player, and
 * turns hotkey presses into team swaps and score changes. Settings values are read from the
 * provider on every property access and are not cached. Hotkey handlers are attached in the
 * constructor to the static hotkeys of KwHotkeys, so they run for this instance whenever those
 * hotkeys trigger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleScry.Common.Settings;
using BattleScry.Plugin.Rts;
using BattleScry.Plugin.Rts.Colors;
using BattleScry.Plugin.Rts.PlayerRules;
using MindControl.KanesWrath;
using Microsoft.Extensions.Logging;
using BattleScry.Plugin.KanesWrath.Settings;

namespace BattleScry.Plugin.KanesWrath;

/// <summary>
/// Implementation of a game tracking service for the Kane's Wrath BattleScry plugin.
/// Responsible for monitoring the game state via a MindControl watcher.
/// </summary>
public class KwTrackingService : RtsTrackingService<KwWatcher, KwState, KwPlayerState, KwBsState, KwBsPlayerState>
{
    private readonly ILogger _logger;
    /// <summary>
    /// Its Settings can be null, and every settings-based property below then yields null. For
    /// example, a RollingStatsAverageIntervalInSeconds of 30 gives a 30-second interval, and a null
    /// Settings gives a null interval.
    /// </summary>
    private readonly IUserSettingsProvider<KwSettings> _userSettingsProvider;

    #region Initializing

    /// <summary>
    /// Initializes a new instance of the <see cref="KwTrackingService"/> class with the specified logger and user settings provider.
    /// </summary>
    public KwTrackingService(ILogger<KwTrackingService> logger,
        IUserSettingsProvider<KwSettings> userSettingsProvider) : base(logger)
    {
        _logger = logger;
        _userSettingsProvider = userSettingsProvider;
        
        // Set up hotkey handlers.
        KwHotkeys.SwapTeams1And2.HotkeyTriggered += OnHotkeySwapTeams1And2;
        KwHotkeys.SwapTeams2And3.HotkeyTriggered += OnHotkeySwapTeams2And3;
        KwHotkeys.SwapTeams3And4.HotkeyTriggered += OnHotkeySwapTeams3And4;
        KwHotkeys.ToggleScore.HotkeyTriggered += OnHotkeyToggleScore;
        KwHotkeys.Team1ScorePlus.HotkeyTriggered += OnHotkeyTeam1ScorePlus;
        KwHotkeys.Team1ScoreMinus.HotkeyTriggered += OnHotkeyTeam1ScoreMinus;
        KwHotkeys.Team2ScorePlus.HotkeyTriggered += OnHotkeyTeam2ScorePlus;
        KwHotkeys.Team2ScoreMinus.HotkeyTriggered += OnHotkeyTeam2ScoreMinus;
        KwHotkeys.Team3ScorePlus.HotkeyTriggered += OnHotkeyTeam3ScorePlus;
        KwHotkeys.Team3ScoreMinus.HotkeyTriggered += OnHotkeyTeam3ScoreMinus;
        KwHotkeys.Team4ScorePlus.HotkeyTriggered += OnHotkeyTeam4ScorePlus;
        KwHotkeys.Team4ScoreMinus.HotkeyTriggered += OnHotkeyTeam4ScoreMinus;
    }
    #endregion
    
    #region Settings-based properties
    
    /// <inheritdoc />
    protected override RtsColorOverrideSetting? ColorOverride => _userSettingsProvider.Settings?.ColorOverride;

    /// <inheritdoc />
    protected override IList<PlayerAliasRule>? PlayerAliases => _userSettingsProvider.Settings?.PlayerAliases;

    /// <inheritdoc />
    protected override IList<PlayerColorRule>? PlayerColorRules => _userSettingsProvider.Settings?.PlayerColors;

    /// <inheritdoc />
    protected override TimeSpan? RollingStatsAverageInterval => _userSettingsProvider.Settings != null
        ? TimeSpan.FromSeconds(_userSettingsProvider.Settings.RollingStatsAverageIntervalInSeconds)
        : null;
    
    #endregion

    #region Overrides

    /// <inheritdoc />
    protected override KwBsState TransformState(KwState inputState)
    {
        // The base transform produces the reordered player states, and the with-expression then
        // replaces only PlayerStates while keeping OriginalState. Each player is copied with a
        // one-minute rate of TotalCreditsEarned. That rate is looked up by the game's own
        // PlayerIndex, not by the reordered index, so the lookup follows the game's player slot
        // whatever the display order. If the base yields null PlayerStates, the result stays null.
        var baseState = base.TransformState(inputState);
        return baseState with
        {
            PlayerStates = baseState.PlayerStates?
                .Select(p =>
                {
                    // Add the income per minute.
                    return p with
                    {
                        RollingAverageIncomePerMinute = ComputeRollingStatPerIntervalForPlayer(
                            p.OriginalState.PlayerIndex, TimeSpan.FromMinutes(1), ps => ps.TotalCreditsEarned)
                    };
                }).ToArray()
        };
    }
    
    #endregion

    #region Handlers
    
    private void OnHotkeySwapTeams1And2(object? sender, EventArgs e)
    {
        // The argument is the first team number of the pair, counted from one: 1 swaps teams 1 and
        // 2, 2 swaps 2 and 3, and 3 swaps 3 and 4.
        MoveTeamUp(1);
    }
    
    private void OnHotkeySwapTeams2And3(object? sender, EventArgs e)
    {
        MoveTeamUp(2);
    }
    
    private void OnHotkeySwapTeams3And4(object? sender, EventArgs e)
    {
        MoveTeamUp(3);
    }
    
    private void OnHotkeyToggleScore(object? sender, EventArgs e)
    {
        // Reads the base flag and passes its negation, so one hotkey both enables and disables the
        // team score.
        SetScoreActive(!IsTeamScoreEnabled);
    }
    
    private void OnHotkeyTeam1ScorePlus(object? sender, EventArgs e)
    {
        // AddScore takes a zero-based team index and a signed delta, so team 1 is index 0 and this
        // adds one point. The minus handlers pass -1 instead.
        AddScore(0, 1);
    }
    
    private void OnHotkeyTeam1ScoreMinus(object? sender, EventArgs e)
    {
        AddScore(0, -1);
    }
    
    private void OnHotkeyTeam2ScorePlus(object? sender, EventArgs e)
    {
        // Team 2 is index 1, and teams 3 and 4 follow as indexes 2 and 3.
        AddScore(1, 1);
    }
    
    private void OnHotkeyTeam2ScoreMinus(object? sender, EventArgs e)
    {
        AddScore(1, -1);
    }
    
    private void OnHotkeyTeam3ScorePlus(object? sender, EventArgs e)
    {
        AddScore(2, 1);
    }
    
    private void OnHotkeyTeam3ScoreMinus(object? sender, EventArgs e)
    {
        AddScore(2, -1);
    }
    
    private void OnHotkeyTeam4ScorePlus(object? sender, EventArgs e)
    {
        AddScore(3, 1);
    }
    
    private void OnHotkeyTeam4ScoreMinus(object? sender, EventArgs e)
    {
        AddScore(3, -1);
    }
    
    #endregion
}
