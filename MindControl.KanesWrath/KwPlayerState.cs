/*
 * Holds one player's snapshot for a single read of the match. The watcher fills each field from
 * process memory and assigns Team afterwards from alliance data. Any field whose memory read fails
 * is left at its default.
 */
using MindControl.Rts;

namespace MindControl.KanesWrath;

public struct KwPlayerState : IRtsPlayerState
{
    public int PlayerIndex { get; set; }

    public bool IsActive { get; set; }

    public bool IsParticipant { get; set; }

    public string Name { get; set; }

    public KwFaction Faction { get; set; }

    public int Team { get; set; }

    public int Color { get; set; }

    /// <summary>
    /// Sum of two separate money values read from memory.
    /// </summary>
    public int Credits { get; set; }

    public int MaxPower { get; set; }

    public int UsedPower { get; set; }

    public int TotalCreditsSpent { get; set; }

    public int TotalCreditsEarned { get; set; }

    public int TotalUnitsCreated { get; set; }

    public int TotalUnitsLost { get; set; }

    public int UnitCount { get; set; }

    public int StructureCount { get; set; }

    public int TotalStructuresCreated { get; set; }

    public int TotalStructuresLost { get; set; }

    public int TotalSupportPowersUsed { get; set; }

    public int TotalUnitAbilitiesUsed { get; set; }

    public KwUnitData UnitData { get; set; }

    /// <summary>
    /// Null while the player is still in the game; otherwise the raw frame count converted to
    /// milliseconds at 15 frames per second.
    /// </summary>
    public int? DefeatedTimeInMs { get; set; }

    /// <summary>
    /// The match's elapsed time at the moment this snapshot was read, copied into every player.
    /// </summary>
    public int InGameTimeInMs { get; set; }

    public bool IsDefeated => DefeatedTimeInMs.HasValue;
}
