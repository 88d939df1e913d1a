using BattleScry.Plugin.Rts;
using Microsoft.Extensions.Logging;
using MindControl.RedAlert3;

namespace BattleScry.Plugin.RedAlert3;

/// <summary>
/// Overlay for RA3 player state data.
/// </summary>
public class Ra3PlayerOverlay : RtsPlayerOverlay<Ra3TrackingService, RedAlert3Watcher, Ra3State, Ra3PlayerState, Ra3BsState, Ra3BsPlayerState>
{
    /// <inheritdoc />
    public Ra3PlayerOverlay(Ra3TrackingService trackingService, ILogger<Ra3PlayerOverlay> logger) : base(trackingService, logger)
    {
    }
}
