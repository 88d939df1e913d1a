/*
 * Holds one snapshot of a match: the per-slot player states, the elapsed time and a map title left
 * null. IsGameOngoing looks only at slot 0's IsActive.
 */
using MindControl.Rts;

namespace MindControl.RedAlert3;

/// <summary>
/// Detailed state of a RA3 game.
/// </summary>
public struct Ra3State : IRtsState<Ra3PlayerState>
{
    /// <summary>
    /// The explicit constructor lets the initializers run, so new Ra3State() has six slots.
    /// default(Ra3State) leaves PlayerStates null, which IsGameOngoing checks first.
    /// </summary>
    public Ra3State()
    {
    }

    /// <summary>
    /// The state of each player slot. The first item always represents player 1, the second always player 2, and so on.
    /// The game keeps record of player slots up to 6, even if the map used is a 2 player map.
    /// It's up to you to decide whether to ignore states past what you know is the game's player count or not.
    /// </summary>
    public Ra3PlayerState[] PlayerStates { get; set; } = new Ra3PlayerState[6];

    /// <summary>
    /// How many milliseconds have passed since the game has started.
    /// </summary>
    public int ElapsedTimeInMs { get; set; } = 0;

    /// <summary>
    /// RA3 does not expose the map's title where we can read them, unfortunately.
    /// </summary>
    public string? MapTitle { get; set; } = null;

    /// <summary>
    /// Whether a game is currently ongoing. True if it is, false otherwise or if it cannot be determined.
    /// </summary>
    public bool IsGameOngoing => PlayerStates != null && PlayerStates[0].IsActive;
}
