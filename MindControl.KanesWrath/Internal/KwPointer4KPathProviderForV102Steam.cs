/*
 * Holds the pointer paths for a further memory layout of the game module. It has the same
 * match-wide paths, signature byte and eight per-player path sets as the others, with its own
 * offsets.
 */
using System;
using System.Linq;

namespace MindControl.KanesWrath.Internal;

internal class KwPointer4KPathProviderForV102Steam : IKwPointerPathProvider
{
    public PointerPath ElapsedTimePath { get; init; } = "cnc3ep1.dat+7F0A18";
    public PointerPath GlobalOffsetPath { get; init; } = "cnc3ep1.dat+7E4FBC,18";
    public PointerPath FlagPath { get; init; } = "cnc3ep1.dat+007E0B80,1C,144";
    public PointerPath CommandSignaturePath { get; init; } = "cnc3ep1.dat+007E0B80,1C,C";
    /// <summary>
    /// The signature byte sits one byte before the player root; leading zeros in the offsets do not
    /// change the addresses.
    /// </summary>
    public PointerPath VersionRootSignaturePath { get; init; } = "cnc3ep1.dat+007E0B7F";
    
    /// <summary>
    /// The player root matches the base used by the flag and command-signature paths.
    /// </summary>
    public IKwPlayerPointerPathProvider[] PlayerPathProviders { get; init; } = Enumerable
        .Range(0, 8)
        .Select(i => new KwPlayerPointerPathProvider(i, "cnc3ep1.dat+007E0B80"))
        .Cast<IKwPlayerPointerPathProvider>()
        .ToArray();
}
