using BattleScry.Plugin.Rts;
using Microsoft.Extensions.Logging;
using MindControl.RedAlert3;

namespace BattleScry.Plugin.RedAlert3;

/// <summary>
/// Overlay for RA3 game state data.
/// </summary>
public class Ra3GameOverlay : RtsGameOverlay<Ra3TrackingService, RedAlert3Watcher, Ra3State, Ra3PlayerState, Ra3BsState, Ra3BsPlayerState>
{
    /// <inheritdoc />
    public Ra3GameOverlay(Ra3TrackingService trackingService, ILogger<Ra3GameOverlay> logger) : base(trackingService, logger)
    {
    }
}
