using BattleScry.Common;
using BattleScry.Plugin.RedAlert3.Settings;
using BattleScry.Plugin.Rts;
using MindControl.RedAlert3;

namespace BattleScry.Plugin.RedAlert3;

/// <summary>
/// Dashboard for RA3.
/// </summary>
public class Ra3Dashboard
    : RtsDashboard<Ra3TrackingService, RedAlert3Watcher, Ra3State, Ra3PlayerState, Ra3BsState, Ra3BsPlayerState, Ra3Settings>,
        IDashboardComponent;
