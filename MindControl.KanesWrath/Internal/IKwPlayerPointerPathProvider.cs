/*
 * Describes the full set of memory paths for one player slot. The watcher reads the player's
 * fields, the start of the unit list and the alliance values through these paths, and the pointer
 * paths can be used to write the player's color.
 */
using System;

namespace MindControl.KanesWrath.Internal;

internal interface IKwPlayerPointerPathProvider
{
    int Index { get; init; }
    
    PointerPath ActiveSlotPointerPath { get; init; }
    PointerPath NamePointerPath { get; init; }
    PointerPath FactionSignaturePointerPath { get; init; }
    PointerPath ParticipantSlotPointerPath { get; init; }
    PointerPath ColorPointerPath { get; init; }
    PointerPath PrimaryMoneyPointerPath { get; init; }
    PointerPath SecondaryMoneyPointerPath { get; init; }
    PointerPath MaxPowerPointerPath { get; init; }
    PointerPath UsedPowerPointerPath { get; init; }
    PointerPath TotalCreditsEarnedPointerPath { get; init; }
    PointerPath UnitCountPointerPath { get; init; }
    PointerPath StructureCountPointerPath { get; init; }
    PointerPath DefeatedTimePointerPath { get; init; }
    
    /// <summary>
    /// Must hold one entry per player slot, because the watcher indexes it by the other player's
    /// slot.
    /// </summary>
    PointerPath[] RelationPointerPaths { get; init; }

    /// <summary>
    /// Leads to the first unit of the player's unit list.
    /// </summary>
    PointerPath FirstUnitPointerPath { get; init; }
}
