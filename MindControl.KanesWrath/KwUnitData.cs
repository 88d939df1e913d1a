/*
 * Holds the per-player unit tallies the watcher sums while walking a player's unit list in game
 * memory.
 */
namespace MindControl.KanesWrath;

public record struct KwUnitData(
    int TotalUnitWorth,
    int MilitaryUnitCount,
    int MilitaryUnitsWorth,
    int StructureCount,
    int HarvesterCount);
