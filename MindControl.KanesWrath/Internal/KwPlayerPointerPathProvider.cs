/*
 * Builds every per-player memory path for one player slot by appending fixed offsets to that
 * slot's root path. The slot entry is at hex 30 plus four bytes per index beyond the layout root,
 * and every field path follows pointers from there. Layouts create one instance per slot, 0
 * through 7, and the watcher reads fields, unit lists and alliances through these paths.
 */
using System;

namespace MindControl.KanesWrath.Internal;

internal class KwPlayerPointerPathProvider : IKwPlayerPointerPathProvider
{
    public int Index { get; init; }
    
    public PointerPath ActiveSlotPointerPath { get; init; }
    public PointerPath NamePointerPath { get; init; }
    public PointerPath FactionSignaturePointerPath { get; init; }
    public PointerPath ParticipantSlotPointerPath { get; init; }
    public PointerPath ColorPointerPath { get; init; }
    public PointerPath PrimaryMoneyPointerPath { get; init; }
    public PointerPath SecondaryMoneyPointerPath { get; init; }
    public PointerPath MaxPowerPointerPath { get; init; }
    public PointerPath UsedPowerPointerPath { get; init; }
    public PointerPath TotalCreditsEarnedPointerPath { get; init; }
    public PointerPath UnitCountPointerPath { get; init; }
    public PointerPath StructureCountPointerPath { get; init; }
    public PointerPath DefeatedTimePointerPath { get; init; }

    /// <summary>
    /// One path per other slot, indexed by that slot, used to read how this player relates to it.
    /// </summary>
    public PointerPath[] RelationPointerPaths { get; init; }

    /// <summary>
    /// Leads to the first unit of this player's linked list, which the watcher walks in both
    /// directions.
    /// </summary>
    public PointerPath FirstUnitPointerPath { get; init; }


    internal KwPlayerPointerPathProvider(int index, string rootPath)
    {
        this.Index = index;
        
        // Convert.ToString with base 16 gives lowercase hex. For example, index 3 gives 48 + 12 =
        // 60, so the path is root followed by ",3c".
        var playerPath =
            $"{rootPath},{Convert.ToString(48 + index * 4, 16)}";

        this.ActiveSlotPointerPath = $"{playerPath},C";
        this.NamePointerPath = $"{playerPath},38";
        this.FactionSignaturePointerPath = $"{playerPath},4C";
        this.ParticipantSlotPointerPath = $"{playerPath},144";
        this.ColorPointerPath = $"{playerPath},8C";
        // The two money paths share the pointer at 60 and differ only in the final offset; the
        // watcher adds their values.
        this.PrimaryMoneyPointerPath = $"{playerPath},60,4";
        this.SecondaryMoneyPointerPath = $"{playerPath},60,10";
        this.MaxPowerPointerPath = $"{playerPath},80,4";
        this.UsedPowerPointerPath = $"{playerPath},80,8";
        // Credit, unit, structure and defeat counters all sit behind the pointer at offset 1F0.
        this.TotalCreditsEarnedPointerPath = $"{playerPath},1F0,4";
        this.UnitCountPointerPath = $"{playerPath},1F0,14C";
        this.StructureCountPointerPath = $"{playerPath},1F0,150";
        this.DefeatedTimePointerPath = $"{playerPath},1F0,134";
        this.FirstUnitPointerPath = $"{playerPath},25C,0";

        // Entry k uses offset C + 4k, so slot 7 ends at 28. Eight entries match the eight player
        // slots.
        this.RelationPointerPaths = new PointerPath[]
        {
            $"{playerPath},13C,8,C,8",
            $"{playerPath},13C,8,10,8",
            $"{playerPath},13C,8,14,8",
            $"{playerPath},13C,8,18,8",
            $"{playerPath},13C,8,1C,8",
            $"{playerPath},13C,8,20,8",
            $"{playerPath},13C,8,24,8",
            $"{playerPath},13C,8,28,8"
        };
    }
}
