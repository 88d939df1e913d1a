using BattleScry.Plugin.Rts;
using MindControl.KanesWrath;
using Microsoft.Extensions.Logging;

namespace BattleScry.Plugin.KanesWrath;

/// <summary>
/// Game overlay for Command and Conquer 3: Kane's Wrath.
/// </summary>
public class KwGameOverlay(KwTrackingService trackingService, ILogger<KwGameOverlay> logger)
    : RtsGameOverlay<KwTrackingService, KwWatcher, KwState, KwPlayerState, KwBsState, KwBsPlayerState>(trackingService,
        logger);
