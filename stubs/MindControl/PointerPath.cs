/*
 * Stand-in for the memory library's pointer path. A path is written "MODULE+HEX,HEX,..." or
 * "HEXADDRESS+HEX,HEX,...": it starts at the module base (or the address) plus the first offset,
 * and each further offset is added to the 4-byte pointer read at the current address.
 */
using System.Globalization;

namespace MindControl;

public class PointerPath
{
    /// <summary>Module whose base the path starts at; null when it starts at a fixed address.</summary>
    public string? ModuleName { get; }

    /// <summary>The address the path starts at, when it names no module.</summary>
    public uint BaseAddress { get; }

    /// <summary>The first offset is added to the start; each further one follows a pointer.</summary>
    public uint[] Offsets { get; }

    private readonly string _text;

    public PointerPath(string text)
    {
        _text = text.Trim();
        var plus = _text.LastIndexOf('+');
        var start = plus < 0 ? _text : _text[..plus];
        var offsets = plus < 0 ? "0" : _text[(plus + 1)..];
        if (uint.TryParse(start, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var address))
        {
            BaseAddress = address;
        }
        else
        {
            ModuleName = start;
        }

        Offsets = offsets.Split(',').Select(o => uint.Parse(o.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture))
            .ToArray();
    }

    public static implicit operator PointerPath(string text) => new(text);

    public override string ToString() => _text;
}
