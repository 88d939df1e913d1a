/*
 * Declares the per-slot paths the watcher reads, with one implementation per game version and
 * slot. The paths are set when the provider is built and can't be changed afterwards.
 */
namespace MindControl.RedAlert3;

internal interface IRa3PlayerPointerPathProvider
{
    int Index { get; init; }
    PointerPath ActiveSlotPointerPath { get; init; }
    PointerPath NamePointerPath { get; init; }
    PointerPath FactionSignaturePointerPath { get; init; }
    PointerPath ParticipantSlotPointerPath { get; init; }
    PointerPath ColorPointerPath { get; init; }
    PointerPath MoneyPointerPath { get; init; }
    PointerPath MaxPowerPointerPath { get; init; }
    PointerPath UsedPowerPointerPath { get; init; }
    PointerPath TotalCreditsEarnedPointerPath { get; init; }
    PointerPath UnitCountPointerPath { get; init; }
    PointerPath StructureCountPointerPath { get; init; }
    PointerPath DefeatedTimePointerPath { get; init; }
    /// <summary>
    /// Indexed by the other slot's number, so it needs one entry for each slot the watcher reads.
    /// </summary>
    PointerPath[] RelationPointerPaths { get; init; }
    PointerPath UnitTableStartPointerPath { get; init; }
    PointerPath UnitTableEndPointerPath { get; init; }
}
