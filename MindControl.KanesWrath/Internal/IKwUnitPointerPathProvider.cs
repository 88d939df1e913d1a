/*
 * Declares how to get, from a unit's base address, a pointer path to each of that unit's
 * properties, with one method per property.
 */
namespace MindControl.KanesWrath.Internal;

/// <summary>
/// Builds PointerPaths for the various properties of a KwUnit.
/// </summary>
internal interface IKwUnitPointerPathProvider
{
    PointerPath GetCostPointerPath(nuint baseAddress);
    PointerPath GetHealthPointerPath(nuint baseAddress);
    PointerPath GetUnitTypePointerPath(nuint baseAddress);
    PointerPath GetCategoryStringPointerPath(nuint baseAddress);
    PointerPath GetSquadMemberFlagPointerPath(nuint baseAddress);
    PointerPath GetSquadMemberSpawningPointerPath(nuint baseAddress);
    PointerPath GetDecoyFlagPointerPath(nuint baseAddress);
    /// <summary>
    /// These two paths lead to the neighbouring units, so one unit's base address can reach the
    /// next or previous unit.
    /// </summary>
    PointerPath GetNextUnitPointerPath(nuint baseAddress);
    PointerPath GetPreviousUnitPointerPath(nuint baseAddress);
}
