/*
 * Stand-in for the host program's user settings: each plug-in's settings are kept as JSON, one
 * file per plug-in, in the folder that BATTLESCRY_SETTINGS_DIR names (default: "settings" under
 * the current directory).
 */
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;

namespace BattleScry.Common.Settings;

public interface IUserSettingsProvider<T>
{
    T Settings { get; }

    /// <summary>Writes the current settings, to be read back on the next start.</summary>
    Task SaveAsync();
}

/// <summary>Settings that hold the user's hotkey bindings.</summary>
public interface IHotkeySettingsHolder
{
    List<HotkeySetting> HotkeySettings { get; set; }
}

/// <summary>A user's binding of a hotkey; the host keeps it, and no plug-in reads it.</summary>
public class HotkeySetting;

public static class UserSettingsServiceCollectionExtensions
{
    public const string SettingsDirectoryVariable = "BATTLESCRY_SETTINGS_DIR";

    /// <summary>
    /// Registers the plug-in's <see cref="IUserSettingsProvider{T}"/>: a new T until its file exists.
    /// </summary>
    public static IServiceCollection AddPluginUserSettings<T>(this IServiceCollection services, PluginManifest manifest)
        where T : class, new()
    {
        var path = Path.Combine(Environment.GetEnvironmentVariable(SettingsDirectoryVariable) ?? "settings",
            $"{manifest.Id}.json");
        return services.AddSingleton<IUserSettingsProvider<T>>(_ => new JsonFileSettingsProvider<T>(path));
    }

    private class JsonFileSettingsProvider<T>(string path) : IUserSettingsProvider<T> where T : class, new()
    {
        private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };

        public T Settings { get; } = File.Exists(path)
            ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), Options) ?? new T()
            : new T();

        public async Task SaveAsync()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
            await File.WriteAllTextAsync(path, JsonSerializer.Serialize(Settings, Options));
        }
    }
}
