namespace BattleScry.Tests;

/// <summary>
/// Lines of a Kane's Wrath 1.03 memory image.
/// </summary>
public static class KwImage
{
    public const string Process = "cnc3ep1.dat";
    private const string Root = "cnc3ep1.dat+7F7B10";

    /// <summary>A match at the given time, with the 1.03 signature byte and a command signature.</summary>
    public static string[] Match(int elapsedMs, params string[] lines) =>
    [
        "cnc3ep1.dat+76D30C byte 5",
        $"cnc3ep1.dat+807C88 int {elapsedMs}",
        $"{Root},1C,C uint 1",
        .. lines
    ];

    public static string Slot(int slot, string field) => $"{Root},{0x30 + slot * 4:X},{field}";

    /// <summary>An active, participating player.</summary>
    public static string[] Player(int slot, string name, int color = 0) =>
    [
        $"{Slot(slot, "C")} uint 1",
        $"{Slot(slot, "144")} int 257",
        $"{Slot(slot, "38")} string {name}",
        $"{Slot(slot, "8C")} int {color}"
    ];

    /// <summary>Slot <paramref name="slot"/> allied toward <paramref name="other"/>.</summary>
    public static string Allied(int slot, int other) => $"{Slot(slot, $"13C,8,{0xC + other * 4:X},8")} uint 2";

    /// <summary>Alice and Carol allied against Bob, all three of colour 7.</summary>
    public static string[] AliceAndCarolAgainstBob(bool bobTakesPart = true) =>
    [
        .. Player(0, "Alice", 7), .. Player(1, "Bob", 7), .. Player(2, "Carol", 7),
        Allied(2, 0), .. bobTakesPart ? Array.Empty<string>() : [$"{Slot(1, "144")} int 0"]
    ];
}
