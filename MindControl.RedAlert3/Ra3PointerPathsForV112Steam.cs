/*
 * Supplies the memory locations read from game module RA3_1.12.game as MindControl pointer paths.
 * Each path is a module offset followed by comma-separated hex offsets, and each offset is applied
 * after following the previous pointer. The top-level provider holds match-wide paths, six
 * per-slot providers and one unit provider. The watcher picks it by process name and takes slot
 * paths by index, while unit paths are built on demand from a unit's absolute address.
 */
using MindControl.Rts;

namespace MindControl.RedAlert3;

internal class Ra3PointerPathsForV112Steam : IRa3PointerPathProvider
{
    public PointerPath ElapsedTimePath { get; init; } = "RA3_1.12.game+8D8C78";
    public PointerPath GlobalOffsetPath { get; init; } = "RA3_1.12.game+8E8160,24";
    public PointerPath FlagPath { get; init; } = "RA3_1.12.game+8EDE2C,28,104";
    public PointerPath CommandSignaturePath { get; init; } = "RA3_1.12.game+8EDE2C,28,10";
    /// <summary>
    /// Builds slots 0 to 5, so array position equals Index; the watcher indexes this array and each
    /// slot's relation array by slot number.
    /// </summary>
    public IRa3PlayerPointerPathProvider[] PlayerPathProviders { get; init; } =
        Enumerable.Range(0, 6).Select(i => new Ra3PlayerPointerPathsForV112Steam(i)).Cast<IRa3PlayerPointerPathProvider>().ToArray();
    public IRa3UnitPointerPathProvider UnitPointerPathProvider { get; init; } = new Ra3UnitPointerPathsForV112Steam();
}

internal class Ra3PlayerPointerPathsForV112Steam : IRa3PlayerPointerPathProvider
{
    public int Index { get; init; }
    public PointerPath ActiveSlotPointerPath { get; init; }
    public PointerPath NamePointerPath { get; init; }
    public PointerPath FactionSignaturePointerPath { get; init; }
    public PointerPath ParticipantSlotPointerPath { get; init; }
    public PointerPath ColorPointerPath { get; init; }
    public PointerPath MoneyPointerPath { get; init; }
    public PointerPath MaxPowerPointerPath { get; init; }
    public PointerPath UsedPowerPointerPath { get; init; }
    public PointerPath TotalCreditsEarnedPointerPath { get; init; }
    public PointerPath UnitCountPointerPath { get; init; }
    public PointerPath StructureCountPointerPath { get; init; }
    public PointerPath DefeatedTimePointerPath { get; init; }
    public PointerPath[] RelationPointerPaths { get; init; }
    public PointerPath UnitTableStartPointerPath { get; init; }
    public PointerPath UnitTableEndPointerPath { get; init; }

    public Ra3PlayerPointerPathsForV112Steam(int index)
    {
        Index = index;

        // The slot offset is written as bare hex: index 0 gives 0x38, written "38", and index 5
        // gives 0x4C, written "4c".
        var pathBase = $"RA3_1.12.game+8EDE2C,{Convert.ToString(0x38 + index * 4, 16)}";
        ActiveSlotPointerPath = $"{pathBase},10";
        NamePointerPath = $"{pathBase},14";
        FactionSignaturePointerPath = $"{pathBase},28";
        ParticipantSlotPointerPath = $"{pathBase},34";
        ColorPointerPath = $"{pathBase},80";
        MoneyPointerPath = $"{pathBase},C,0,5C,8,88,0,4";
        MaxPowerPointerPath = $"{pathBase},74,4";
        UsedPowerPointerPath = $"{pathBase},74,8";
        TotalCreditsEarnedPointerPath = $"{pathBase},1F0,4";
        UnitCountPointerPath = $"{pathBase},1F0,12C";
        StructureCountPointerPath = $"{pathBase},1F0,130";
        DefeatedTimePointerPath = $"{pathBase},1F0,118";
        // The watcher walks the 4-byte unit pointers from this start address up to, but not
        // including, the end address below.
        UnitTableStartPointerPath = $"{pathBase},444";
        UnitTableEndPointerPath = $"{pathBase},448";
        // Entry k is this slot's relation toward slot k, and only a value of exactly 2 counts as
        // the same team.
        RelationPointerPaths =
        [
            $"{pathBase},FC,8,8,4",
            $"{pathBase},FC,8,C,4",
            $"{pathBase},FC,8,10,4",
            $"{pathBase},FC,8,14,4",
            $"{pathBase},FC,8,18,4",
            $"{pathBase},FC,8,1C,4"
        ];
    }
}

public class Ra3UnitPointerPathsForV112Steam : IRa3UnitPointerPathProvider
{
    public PointerPath GetHealthPointerPath(UIntPtr unitPointer) => $"{unitPointer:X}+33C,4";
    /// <summary>
    /// Read as a float and truncated to int, and only for entities classified as structures.
    /// </summary>
    public PointerPath GetCostPointerPath(UIntPtr unitPointer) => $"{unitPointer:X}+430";
    public PointerPath GetTypeWorthPointerPath(UIntPtr unitPointer) => $"{unitPointer:X}+4,304";
    public PointerPath GetEntityTypeBytesPointerPath(UIntPtr unitPointer) => $"{unitPointer:X}+4,C0";
    /// <summary>
    /// Both identifier paths point to one location, so the watcher's wall test must run before a
    /// zero is taken as neutral.
    /// </summary>
    public PointerPath GetWallIdentifierPointerPath(UIntPtr unitPointer) => $"{unitPointer:X}+4,C4";
    public PointerPath GetNeutralStructureIdentifierPointerPath(UIntPtr unitPointer) => $"{unitPointer:X}+4,C4";
}
