using BattleScry.Common;
using BattleScry.Plugin.KanesWrath.Settings;
using BattleScry.Plugin.Rts;
using MindControl.KanesWrath;

namespace BattleScry.Plugin.KanesWrath;

/// <summary>
/// Dashboard for Command and Conquer 3: Kane's Wrath.
/// </summary>
public class KwDashboard
    : RtsDashboard<KwTrackingService, KwWatcher, KwState, KwPlayerState, KwBsState, KwBsPlayerState, KwSettings>,
        IDashboardComponent;
