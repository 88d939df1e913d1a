using BattleScry.Common.Settings;
using MindControl;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BattleScry.Tests;

/// <summary>
/// A temporary folder of game memory images and plug-in settings, named by
/// MINDCONTROL_PROCESS_DIR and BATTLESCRY_SETTINGS_DIR while it lives.
/// </summary>
public sealed class GameImages : IDisposable
{
    public string Directory { get; } = System.IO.Directory.CreateTempSubdirectory("games").FullName;

    public string SettingsDirectory => Path.Combine(Directory, "settings");

    public GameImages()
    {
        Environment.SetEnvironmentVariable(ProcessTracker.ProcessDirectoryVariable, Directory);
        Environment.SetEnvironmentVariable(UserSettingsServiceCollectionExtensions.SettingsDirectoryVariable, SettingsDirectory);
    }

    /// <summary>Writes the image whole at once, as a running watcher must never see half of it.</summary>
    public void Write(string processName, params string[] lines)
    {
        var path = Path.Combine(Directory, processName);
        File.WriteAllLines(path + ".new", lines);
        File.Move(path + ".new", path, true);
    }

    public void Remove(string processName) => File.Delete(Path.Combine(Directory, processName));

    public void Dispose()
    {
        Environment.SetEnvironmentVariable(ProcessTracker.ProcessDirectoryVariable, null);
        Environment.SetEnvironmentVariable(UserSettingsServiceCollectionExtensions.SettingsDirectoryVariable, null);
        System.IO.Directory.Delete(Directory, true);
    }
}
