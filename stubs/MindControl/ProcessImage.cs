/*
 * Stand-in for a running game: builds a process's memory from a memory image, a text file with
 * one write per line ("#" starts a comment):
 *
 *     PATH TYPE VALUE
 *
 * PATH is a pointer path, or one that starts at a named block ("@name+HEX,..."). TYPE is byte,
 * short, int, uint or float with a number; bytes with hex bytes; string with text (stores at PATH
 * a pointer to a new block holding the text in UTF-16 with a closing null); ptr with "@name" or
 * "@name+HEX" (stores that block's address). A null pointer on the way to PATH first gets the
 * address of a new zeroed block, and a named block is made at its first mention.
 */
using System.Globalization;
using System.Text;

namespace MindControl;

public static class ProcessImage
{
    /// <exception cref="FormatException">A line of the image can't be read.</exception>
    public static ProcessMemory Load(string processName, IEnumerable<string> lines)
    {
        var memory = new ProcessMemory(processName);
        var blocks = new Dictionary<string, uint>();
        var lineNumber = 0;
        foreach (var rawLine in lines)
        {
            lineNumber++;
            var line = rawLine.Split('#')[0].Trim();
            if (line.Length == 0)
                continue;

            var parts = line.Split((char[]?)null, 3, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (parts.Length < 3)
                    throw new FormatException("Expected PATH TYPE VALUE.");

                var address = memory.Resolve(ToPointerPath(parts[0], memory, blocks), allocate: true)
                              ?? throw new FormatException($"{parts[0]} leads to memory that the process doesn't hold.");
                memory.WriteRaw(address, Encode(parts[1], parts[2], memory, blocks));
            }
            catch (Exception e) when (e is FormatException or OverflowException or InvalidOperationException)
            {
                throw new FormatException($"{processName}, line {lineNumber}: {e.Message}", e);
            }
        }

        return memory;
    }

    private static byte[] Encode(string type, string value, ProcessMemory memory, Dictionary<string, uint> blocks)
    {
        var number = CultureInfo.InvariantCulture;
        switch (type)
        {
            case "byte": return [byte.Parse(value, number)];
            case "short": return BitConverter.GetBytes(short.Parse(value, number));
            case "int": return BitConverter.GetBytes(int.Parse(value, number));
            case "uint": return BitConverter.GetBytes(uint.Parse(value, number));
            case "float": return BitConverter.GetBytes(float.Parse(value, number));
            case "bytes":
                return value.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Select(b => byte.Parse(b, NumberStyles.HexNumber, number)).ToArray();
            case "string":
                var text = memory.AllocateBlock();
                memory.WriteRaw(text, Encoding.Unicode.GetBytes(value + "\0"));
                return BitConverter.GetBytes(text);
            case "ptr":
                if (!value.StartsWith('@'))
                    throw new FormatException("A ptr value names a block: @name or @name+HEX.");
                var target = memory.Resolve(ToPointerPath(value, memory, blocks))
                             ?? throw new FormatException($"{value} is not held.");
                return BitConverter.GetBytes(target);
            default:
                throw new FormatException($"Unknown type {type}.");
        }
    }

    /// <summary>
    /// Turns "@name+HEX,..." into a path from that block's address; other paths are kept.
    /// </summary>
    private static PointerPath ToPointerPath(string path, ProcessMemory memory, Dictionary<string, uint> blocks)
    {
        if (!path.StartsWith('@'))
            return path;

        var plus = path.IndexOf('+');
        var name = plus < 0 ? path[1..] : path[1..plus];
        if (!blocks.TryGetValue(name, out var block))
            blocks[name] = block = memory.AllocateBlock();

        return $"{block:X}+{(plus < 0 ? "0" : path[(plus + 1)..])}";
    }
}
