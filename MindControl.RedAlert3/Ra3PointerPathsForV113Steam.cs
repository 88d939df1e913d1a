/*
 * Supplies the same set of memory locations for game module RA3_1.13.game, which the watcher
 * selects when the process name key is ra3_1.13.game. Per-slot paths keep the same offsets after a
 * different base. The unit provider differs only in how a structure's cost is reached. All paths
 * are MindControl pointer path strings whose comma-separated hex offsets are followed one
 * dereference at a time.
 */
using MindControl.Rts;

namespace MindControl.RedAlert3;

internal class Ra3PointerPathsForV113Steam : IRa3PointerPathProvider
{
    public PointerPath ElapsedTimePath { get; init; } = "RA3_1.13.game+8E0F98";
    public PointerPath GlobalOffsetPath { get; init; } = "RA3_1.13.game+8EC480,24";
    public PointerPath FlagPath { get; init; } = "RA3_1.13.game+8F214C,28,104";
    public PointerPath CommandSignaturePath { get; init; } = "RA3_1.13.game+8F214C,28,10";
    /// <summary>
    /// Slot providers are created 0 to 5 in order, which matches the six-entry relation arrays and
    /// the watcher's indexing by slot.
    /// </summary>
    public IRa3PlayerPointerPathProvider[] PlayerPathProviders { get; init; } =
        Enumerable.Range(0, 6).Select(i => new Ra3PlayerPointerPathsForV113Steam(i)).Cast<IRa3PlayerPointerPathProvider>().ToArray();
    public IRa3UnitPointerPathProvider UnitPointerPathProvider { get; init; } = new Ra3UnitPointerPathsForV113Steam();
}

internal class Ra3PlayerPointerPathsForV113Steam : IRa3PlayerPointerPathProvider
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

    public Ra3PlayerPointerPathsForV113Steam(int index)
    {
        Index = index;

        // Convert.ToString with base 16 gives lowercase hex without a prefix, so slot 2 gives 0x38
        // + 8 = 0x40 and the base ends in ",40".
        var pathBase = $"RA3_1.13.game+8F214C,{Convert.ToString(0x38 + index * 4, 16)}";
        ActiveSlotPointerPath = $"{pathBase},10";
        NamePointerPath = $"{pathBase},14";
        FactionSignaturePointerPath = $"{pathBase},28";
        ParticipantSlotPointerPath = $"{pathBase},34";
        ColorPointerPath = $"{pathBase},80";
        // Credits are reached through a longer pointer chain than the other slot fields, and any
        // failed step makes the watcher report 0.
        MoneyPointerPath = $"{pathBase},C,0,5C,8,88,0,4";
        MaxPowerPointerPath = $"{pathBase},74,4";
        UsedPowerPointerPath = $"{pathBase},74,8";
        TotalCreditsEarnedPointerPath = $"{pathBase},1F0,4";
        UnitCountPointerPath = $"{pathBase},1F0,12C";
        StructureCountPointerPath = $"{pathBase},1F0,130";
        DefeatedTimePointerPath = $"{pathBase},1F0,118";
        UnitTableStartPointerPath = $"{pathBase},444";
        UnitTableEndPointerPath = $"{pathBase},448";
        // Six relation entries sit 4 bytes apart, one per slot, and ArePlayersInSameTeam reads
        // entry k for reference slot k.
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

public class Ra3UnitPointerPathsForV113Steam : IRa3UnitPointerPathProvider
{
    public PointerPath GetHealthPointerPath(UIntPtr unitPointer) => $"{unitPointer:X}+33C,4";
    /// <summary>
    /// Cost is reached by following pointers from the unit's type data, not at a fixed offset in
    /// the unit as in Ra3UnitPointerPathsForV112Steam. The watcher reads it as a float, and only
    /// for structures.
    /// </summary>
    public PointerPath GetCostPointerPath(UIntPtr unitPointer) => $"{unitPointer:X}+4,14,B4";
    public PointerPath GetTypeWorthPointerPath(UIntPtr unitPointer) => $"{unitPointer:X}+4,304";
    public PointerPath GetEntityTypeBytesPointerPath(UIntPtr unitPointer) => $"{unitPointer:X}+4,C0";
    public PointerPath GetWallIdentifierPointerPath(UIntPtr unitPointer) => $"{unitPointer:X}+4,C4";
    public PointerPath GetNeutralStructureIdentifierPointerPath(UIntPtr unitPointer) => $"{unitPointer:X}+4,C4";
}
