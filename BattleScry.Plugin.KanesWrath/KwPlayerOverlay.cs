using BattleScry.Plugin.Rts;
using MindControl.KanesWrath;
using Microsoft.Extensions.Logging;

namespace BattleScry.Plugin.KanesWrath;

/// <summary>
/// Player overlay for Command and Conquer 3: Kane's Wrath.
/// </summary>
public class KwPlayerOverlay(KwTrackingService trackingService, ILogger<KwPlayerOverlay> logger)
    : RtsPlayerOverlay<KwTrackingService, KwWatcher, KwState, KwPlayerState, KwBsState, KwBsPlayerState>(
        trackingService, logger);
