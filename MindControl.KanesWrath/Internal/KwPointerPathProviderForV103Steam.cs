/*
 * Holds the pointer paths for another memory layout of the game module. It has the same shape as
 * the other layouts: match-wide paths, a signature byte tested for 5 or 6, and eight per-player
 * path sets built from a shared root.
 */
using System;
using System.Linq;

namespace MindControl.KanesWrath.Internal;

internal class KwPointerPathProviderForV103Steam : IKwPointerPathProvider
{
    public PointerPath ElapsedTimePath { get; init; } = "cnc3ep1.dat+807C88";
    public PointerPath GlobalOffsetPath { get; init; } = "cnc3ep1.dat+7FBF4C,18";
    public PointerPath FlagPath { get; init; } = "cnc3ep1.dat+7F7B10,1C,144";
    public PointerPath CommandSignaturePath { get; init; } = "cnc3ep1.dat+7F7B10,1C,C";
    /// <summary>
    /// Unlike the other layouts, this signature byte is not adjacent to the player root.
    /// </summary>
    public PointerPath VersionRootSignaturePath { get; init; } = "cnc3ep1.dat+76D30C";
    
    /// <summary>
    /// The player root matches the base used by the flag and command-signature paths.
    /// </summary>
    public IKwPlayerPointerPathProvider[] PlayerPathProviders { get; init; } = Enumerable
        .Range(0, 8)
        .Select(i => new KwPlayerPointerPathProvider(i, "cnc3ep1.dat+7F7B10"))
        .Cast<IKwPlayerPointerPathProvider>()
        .ToArray();
}
