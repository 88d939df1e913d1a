/*
 * Describes one memory layout of the game: the match-wide paths, a signature byte used to detect
 * the layout, and one player path set per slot, indexed by slot number.
 */
namespace MindControl.KanesWrath.Internal;

internal interface IKwPointerPathProvider
{
    PointerPath ElapsedTimePath { get; init; }
    PointerPath GlobalOffsetPath { get; init; }
    PointerPath FlagPath { get; init; }
    PointerPath CommandSignaturePath { get; init; }
    PointerPath VersionRootSignaturePath { get; init; }
    
    IKwPlayerPointerPathProvider[] PlayerPathProviders { get; init; }
}
