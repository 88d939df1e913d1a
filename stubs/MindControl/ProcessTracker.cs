/*
 * Stand-in for the memory library's process tracker. A running game is a memory image file named
 * exactly like its process, in the folder that MINDCONTROL_PROCESS_DIR names (default: "processes"
 * under the current directory). While the file exists its memory is returned; a changed file is
 * loaded afresh, and a removed one means the game is gone. Writes stay in the loaded memory until
 * the file changes.
 */
namespace MindControl;

public class ProcessTracker(string processName) : IDisposable
{
    public const string ProcessDirectoryVariable = "MINDCONTROL_PROCESS_DIR";

    private readonly string _imagePath = Path.Combine(
        Environment.GetEnvironmentVariable(ProcessDirectoryVariable) ?? "processes", processName);
    private readonly object _lock = new();
    private ProcessMemory? _memory;
    private string? _loadedImage;

    public string ProcessName { get; } = processName;

    /// <summary>
    /// Gives the game's memory, or null while no such game runs.
    /// </summary>
    public ProcessMemory? GetProcessMemory()
    {
        lock (_lock)
        {
            if (!File.Exists(_imagePath))
                return _memory = null;

            var image = File.ReadAllText(_imagePath);
            if (_memory == null || image != _loadedImage)
            {
                _memory = ProcessImage.Load(ProcessName, image.Split('\n'));
                _loadedImage = image;
            }

            return _memory;
        }
    }

    public void Dispose()
    {
        lock (_lock)
        {
            _memory = null;
        }
    }
}
