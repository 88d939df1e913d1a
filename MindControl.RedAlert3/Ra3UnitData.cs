namespace MindControl.RedAlert3
{
    /// <summary>
    /// Details about a player's units and structures. Not included in <see cref="Ra3PlayerState"/> for performance reasons.
    /// The worth values are not real life credits but the value displayed in the per-unit cameo in the default resolution.
    /// All structures count as expensive but they may receive different values in high/super resolution, if there is mod support for it.
    /// </summary>
    /// <param name="TotalUnitWorth">The combined multiplayer (not skirmish) worth of all of the player's units and structures.
    /// The value can differ per resolution due to different default unit cost for their per-unit cameos.</param>
    /// <param name="MilitaryUnitCount">The number of military units that the player owns.</param>
    /// <param name="MilitaryUnitsWorth">The combined multiplayer worth of all the player's military units.
    /// The value can differ per resolution due to different default unit cost for their per-unit cameos.</param>
    /// <param name="StructureCount">The number of structures (that can be repaired, excluding walls) that the player has at the moment.</param>
    /// <param name="HarvesterCount">The player's current number of harvesters.</param>
    public record struct Ra3UnitData(int TotalUnitWorth, int MilitaryUnitCount, int MilitaryUnitsWorth, int StructureCount, int HarvesterCount);
}
