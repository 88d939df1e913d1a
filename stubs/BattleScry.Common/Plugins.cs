/*
 * Stand-in for the host program: what a plug-in offers the host (IGamePlugin), what the host tells
 * it about itself (PluginManifest), and the credits it shows.
 */
using BattleScry.Common.Hotkeys;
using Microsoft.Extensions.DependencyInjection;

namespace BattleScry.Common;

/// <summary>
/// A game plug-in. The host creates it with its parameterless constructor, then calls
/// <see cref="Initialize"/> to let it register its services.
/// </summary>
public interface IGamePlugin
{
    ICollection<ResourceCredit> ResourceCredits { get; }

    List<Hotkey> GetHotkeys();

    void Initialize(IServiceCollection services, PluginManifest manifest);
}

/// <summary>
/// What the host knows of a loaded plug-in; <see cref="Id"/> tells plug-ins (and their settings) apart.
/// </summary>
public record PluginManifest(string Id);

/// <summary>
/// The game tracking service a plug-in registers; the host turns tracking on and off through it.
/// </summary>
public interface IGameTrackingService
{
    bool IsTracking { get; }

    void ToggleTracking(bool targetTrackingState);

    object GetCurrentState();
}

/// <summary>
/// A plug-in's dashboard: a component the host finds among the plug-in's services and shows.
/// </summary>
public interface IDashboardComponent : Microsoft.AspNetCore.Components.IComponent;

public class ResourceCredit(string name)
{
    public string Name { get; } = name;
    public string? Author { get; init; }
    public ResourceCreditKind Kind { get; init; }
    public string? Url { get; init; }
    public string? Description { get; init; }
    public ResourceLicense? License { get; init; }

    public override string ToString() =>
        $"{Name} ({Kind}{(Author == null ? "" : $", {Author}")}){(Url == null ? "" : $" {Url}")}: {Description}" +
        (License == null ? "" : $" Licence: {License.Name} {License.Url}");
}

public enum ResourceCreditKind
{
    Person,
    Game,
    Tool,
    Library,
    Font,
    Author,
    Plugin
}

public record ResourceLicense(string Name, string Url);
