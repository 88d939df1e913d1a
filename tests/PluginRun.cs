using System.Collections.Concurrent;
using System.Text.Json;
using BattleScry.Common;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace BattleScry.Tests;

/// <summary>
/// A plug-in started as the host starts it: Initialize on a service collection with logging,
/// then its services resolved; its games and settings live in a temporary folder.
/// </summary>
public sealed class PluginRun : IDisposable
{
    public GameImages Games { get; } = new();
    public ServiceProvider Services { get; private set; } = null!;
    public IServiceCollection Registrations { get; private set; } = null!;

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    public PluginRun Start(IGamePlugin plugin, string id, object? settings = null)
    {
        Registrations = Initialize(plugin, id, new ServiceCollection(), settings);
        Services = Registrations.BuildServiceProvider();
        return this;
    }

    /// <summary>Writes the plug-in's settings file, if given, then lets the plug-in register its services.</summary>
    public IServiceCollection Initialize(IGamePlugin plugin, string id, IServiceCollection services, object? settings = null)
    {
        if (settings != null)
        {
            Directory.CreateDirectory(Games.SettingsDirectory);
            File.WriteAllText(Path.Combine(Games.SettingsDirectory, $"{id}.json"), JsonSerializer.Serialize(settings));
        }

        plugin.Initialize(services.AddLogging(), new PluginManifest(id));
        return services;
    }

    /// <summary>Waits until the condition holds, as the watcher polls the game.</summary>
    public static void Until(Func<bool> condition) =>
        Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(5)), "The condition did not hold in time.");

    public void Dispose()
    {
        Services?.GetService<IGameTrackingService>()?.ToggleTracking(false);
        Services?.Dispose();
        Games.Dispose();
    }
}

/// <summary>
/// Records what an overlay asks of its page.
/// </summary>
public class RecordingJsRuntime : IJSRuntime
{
    public ConcurrentQueue<string> Calls { get; } = new();

    public bool Saw(string call) => Calls.Contains(call);

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args)
    {
        Calls.Enqueue(string.Join(" ", [identifier, .. (args ?? []).Take(1).Select(a => a as string ?? a?.GetType().Name)]));
        return ValueTask.FromResult<TValue>(default!);
    }

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args) =>
        InvokeAsync<TValue>(identifier, args);
}
