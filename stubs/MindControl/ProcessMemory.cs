/*
 * Stand-in for the memory library's view of a running 32-bit game process. The process is a
 * memory image (see ProcessImage): its own module at a fixed base, and zeroed blocks made as the
 * image needs them. Reads fail on a null pointer or on memory that no module or block holds.
 */
using System.Text;

namespace MindControl;

public class ProcessMemory
{
    public const uint ModuleBase = 0x00400000;
    public const uint ModuleSize = 0x01000000;
    public const uint BlockSize = 0x10000;
    private const uint FirstBlock = 0x20000000;
    private const int PageSize = 0x1000;

    private readonly Dictionary<uint, byte[]> _pages = new();
    private uint _nextBlock = FirstBlock;

    public ProcessMemory(string processName)
    {
        ProcessName = processName;
    }

    public string ProcessName { get; }

    public ReadResult<T> Read<T>(PointerPath path) where T : struct
    {
        var address = Resolve(path);
        return address == null ? default : Read<T>((UIntPtr)address.Value);
    }

    public ReadResult<T> Read<T>(UIntPtr address) where T : struct
    {
        var size = typeof(T) == typeof(UIntPtr) ? 4 : System.Runtime.InteropServices.Marshal.SizeOf<T>();
        var bytes = ReadRaw((uint)address, size);
        if (bytes == null)
            return default;

        object value = default(T) switch
        {
            byte => (object)bytes[0],
            short => BitConverter.ToInt16(bytes),
            int => BitConverter.ToInt32(bytes),
            uint => BitConverter.ToUInt32(bytes),
            float => BitConverter.ToSingle(bytes),
            UIntPtr => (UIntPtr)BitConverter.ToUInt32(bytes),
            _ => throw new NotSupportedException($"Reading {typeof(T).Name} is not supported.")
        };
        return new ReadResult<T>((T)value);
    }

    public ReadResult<byte[]> ReadBytes(PointerPath path, int count)
    {
        var address = Resolve(path);
        var bytes = address == null ? null : ReadRaw(address.Value, count);
        return bytes == null ? default : new ReadResult<byte[]>(bytes);
    }

    /// <summary>
    /// Reads the pointer at the path, then the string it points to, up to its null terminator.
    /// </summary>
    public ReadResult<string> ReadStringPointer(PointerPath path, StringSettings settings)
    {
        var pointer = Read<uint>(path);
        if (!pointer.IsSuccess || pointer.Value == 0)
            return default;

        var charSize = settings.Encoding.GetByteCount("\0");
        var text = new List<byte>();
        for (var address = pointer.Value; ; address += (uint)charSize)
        {
            var character = ReadRaw(address, charSize);
            if (character == null)
                return settings.IsNullTerminated ? default : new ReadResult<string>(settings.Encoding.GetString(text.ToArray()));
            if (character.All(b => b == 0))
                break;
            text.AddRange(character);
        }

        return new ReadResult<string>(settings.Encoding.GetString(text.ToArray()));
    }

    /// <exception cref="InvalidOperationException">The path or the memory it leads to is not held.</exception>
    public void WriteBytes(PointerPath path, byte[] bytes)
    {
        var address = Resolve(path) ?? throw new InvalidOperationException($"Cannot resolve {path}.");
        WriteRaw(address, bytes);
    }

    /// <summary>
    /// Gives the final address of the path, or null when it goes through a null pointer or memory
    /// that nothing holds. With <paramref name="allocate"/>, a null pointer on the way is first
    /// pointed at a new zeroed block.
    /// </summary>
    internal uint? Resolve(PointerPath path, bool allocate = false)
    {
        uint address;
        if (path.ModuleName == null)
            address = path.BaseAddress;
        else if (string.Equals(path.ModuleName, ProcessName, StringComparison.OrdinalIgnoreCase))
            address = ModuleBase;
        else
            return null;

        address += path.Offsets[0];
        foreach (var offset in path.Offsets.Skip(1))
        {
            var pointer = ReadRaw(address, 4);
            if (pointer == null)
                return null;

            var next = BitConverter.ToUInt32(pointer);
            if (next == 0)
            {
                if (!allocate)
                    return null;
                next = AllocateBlock();
                WriteRaw(address, BitConverter.GetBytes(next));
            }

            address = next + offset;
        }

        return IsHeld(address, 1) ? address : null;
    }

    internal uint AllocateBlock()
    {
        var block = _nextBlock;
        _nextBlock += BlockSize;
        return block;
    }

    internal void WriteRaw(uint address, byte[] bytes)
    {
        if (!IsHeld(address, bytes.Length))
            throw new InvalidOperationException($"Address {address:X} is not held by the process.");

        for (var i = 0; i < bytes.Length; i++)
        {
            var at = address + (uint)i;
            if (!_pages.TryGetValue(at / PageSize, out var page))
                _pages[at / PageSize] = page = new byte[PageSize];
            page[at % PageSize] = bytes[i];
        }
    }

    private byte[]? ReadRaw(uint address, int count)
    {
        if (!IsHeld(address, count))
            return null;

        var bytes = new byte[count];
        for (var i = 0; i < count; i++)
        {
            var at = address + (uint)i;
            bytes[i] = _pages.TryGetValue(at / PageSize, out var page) ? page[at % PageSize] : (byte)0;
        }

        return bytes;
    }

    private bool IsHeld(uint address, int count)
    {
        var end = (ulong)address + (ulong)count;
        return (address >= ModuleBase && end <= ModuleBase + ModuleSize)
               || (address >= FirstBlock && end <= _nextBlock && address / BlockSize == (end - 1) / BlockSize);
    }
}

/// <summary>
/// The outcome of a read: the value when it succeeded.
/// </summary>
public readonly struct ReadResult<T>(T value)
{
    public bool IsSuccess { get; } = true;

    public T Value { get; } = value;

    public T? GetValueOrDefault() => IsSuccess ? Value : default;

    public T GetValueOrDefault(T fallback) => IsSuccess ? Value : fallback;
}

public class StringSettings(Encoding encoding, bool isNullTerminated)
{
    public Encoding Encoding { get; } = encoding;

    public bool IsNullTerminated { get; } = isNullTerminated;
}
