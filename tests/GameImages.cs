using MindControl;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BattleScry.Tests;

/// <summary>
/// A temporary folder of game memory images, named by MINDCONTROL_PROCESS_DIR while it lives.
/// </summary>
public sealed class GameImages : IDisposable
{
    public string Directory { get; } = System.IO.Directory.CreateTempSubdirectory("games").FullName;

    public GameImages()
    {
        Environment.SetEnvironmentVariable(ProcessTracker.ProcessDirectoryVariable, Directory);
    }

    public void Write(string processName, params string[] lines) =>
        File.WriteAllLines(Path.Combine(Directory, processName), lines);

    public void Remove(string processName) => File.Delete(Path.Combine(Directory, processName));

    public void Dispose()
    {
        Environment.SetEnvironmentVariable(ProcessTracker.ProcessDirectoryVariable, null);
        System.IO.Directory.Delete(Directory, true);
    }
}
