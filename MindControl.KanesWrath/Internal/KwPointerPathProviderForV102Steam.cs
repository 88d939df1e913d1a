/*
 * Holds the pointer paths for one memory layout of the game module: four match-wide values, one
 * signature byte used to select this layout, and eight per-player path sets. All eight player path
 * sets are built from one shared root.
 */
using System;
using System.Linq;

namespace MindControl.KanesWrath.Internal;

internal class KwPointerPathProviderForV102Steam : IKwPointerPathProvider
{
    public PointerPath ElapsedTimePath { get; init; } = "cnc3ep1.dat+7FB1B0";
    public PointerPath GlobalOffsetPath { get; init; } = "cnc3ep1.dat+80D25C,18";
    public PointerPath FlagPath { get; init; } = "cnc3ep1.dat+809668,1C,144";
    public PointerPath CommandSignaturePath { get; init; } = "cnc3ep1.dat+809668,1C,C";
    /// <summary>
    /// The watcher selects this layout when the byte here reads 5 or 6; it sits one byte before the
    /// player root.
    /// </summary>
    public PointerPath VersionRootSignaturePath { get; init; } = "cnc3ep1.dat+809667";

    /// <summary>
    /// The player root matches the base used by the flag and command-signature paths.
    /// </summary>
    public IKwPlayerPointerPathProvider[] PlayerPathProviders { get; init; } = Enumerable
        .Range(0, 8)
        .Select(i => new KwPlayerPointerPathProvider(i, "cnc3ep1.dat+809668"))
        .Cast<IKwPlayerPointerPathProvider>()
        .ToArray();
}
