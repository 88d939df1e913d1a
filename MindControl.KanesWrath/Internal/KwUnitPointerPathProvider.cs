/*
 * Builds memory paths from a unit's address, formatted as uppercase hex, plus fixed offsets. Some
 * paths read the unit's fields directly and others go through the pointer at +4. The watcher feeds
 * in addresses taken from a player's unit list and follows the next and previous links at +360 and
 * +364 to move along it.
 */
namespace MindControl.KanesWrath.Internal;

internal class KwUnitPointerPathProvider : IKwUnitPointerPathProvider
{
    /// <summary>
    /// The cost value behind this path is read as a 16-bit value.
    /// </summary>
    public PointerPath GetCostPointerPath(UIntPtr baseAddress) => $"{baseAddress:X}+4,18,244";
    /// <summary>
    /// The health value behind this path is read as a float; zero or less marks the unit as not
    /// counted.
    /// </summary>
    public PointerPath GetHealthPointerPath(UIntPtr baseAddress) => $"{baseAddress:X}+2CC,8";
    public PointerPath GetUnitTypePointerPath(UIntPtr baseAddress) => $"{baseAddress:X}+4,124";
    public PointerPath GetCategoryStringPointerPath(UIntPtr baseAddress) => $"{baseAddress:X}+4,28";
    public PointerPath GetSquadMemberFlagPointerPath(UIntPtr baseAddress) => $"{baseAddress:X}+80";
    public PointerPath GetSquadMemberSpawningPointerPath(UIntPtr baseAddress) => $"{baseAddress:X}+C1";
    public PointerPath GetDecoyFlagPointerPath(UIntPtr baseAddress) => $"{baseAddress:X}+84";
    public PointerPath GetNextUnitPointerPath(UIntPtr baseAddress) => $"{baseAddress:X}+360";
    public PointerPath GetPreviousUnitPointerPath(UIntPtr baseAddress) => $"{baseAddress:X}+364";
}
