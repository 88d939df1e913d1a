/*
 * Holds one snapshot of a match: eight player slots, elapsed time and a map title.
 */
using MindControl.Rts;

namespace MindControl.KanesWrath;

public struct KwState : IRtsState<KwPlayerState>
{
    public KwState()
    {
    }

    public KwPlayerState[] PlayerStates { get; set; } = new KwPlayerState[8];

    public int ElapsedTimeInMs { get; set; } = 0;

    public string MapTitle { get; set; }

    /// <summary>
    /// Only slot 0 is checked, so a match counts as ongoing exactly when slot 0 read as active.
    /// </summary>
    public bool IsGameOngoing => this.PlayerStates != null && this.PlayerStates[0].IsActive;
}
