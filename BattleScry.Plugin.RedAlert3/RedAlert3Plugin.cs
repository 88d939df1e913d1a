/*
 * Registers the RA3 plugin with the host: Initialize stores the manifest and adds the tracking
 * service, overlays, dashboard and user settings to the dependency-injection container, while
 * GetHotkeys and ResourceCredits supply the hotkey list and the credits shown for the plugin.
 */
using System.Collections.Generic;
using BattleScry.Common;
using BattleScry.Common.Hotkeys;
using BattleScry.Common.Settings;
using BattleScry.Plugin.RedAlert3.Settings;
using Microsoft.Extensions.DependencyInjection;

namespace BattleScry.Plugin.RedAlert3;

/// <summary>
/// Plugin functionality for the C&amp;C: Red Alert 3 game.
/// </summary>
public class RedAlert3Plugin : IGamePlugin
{
    /// <summary>
    /// Static and null until Initialize assigns it, so reading it earlier gives null despite the
    /// non-nullable type.
    /// </summary>
    public static PluginManifest Manifest { get; private set; } = null!;
    /// <summary>
    /// A fresh collection is built on every access.
    /// </summary>
    public ICollection<ResourceCredit> ResourceCredits => [
        new ResourceCredit("Obrito") { Kind = ResourceCreditKind.Author, Url = "https://github.com/Obrito", Description = "Author of the plugin." },
        new ResourceCredit("C&C: Red Alert 3") { Author = "Electronic Arts", Kind = ResourceCreditKind.Game, Url = "https://www.ea.com/games/command-and-conquer/command-and-conquer-red-alert-3", Description = "Some of the graphical assets of the game are used in the plugin, either directly or as a model, for the cover art, icon art, and some of the icons in the default template." },
        new ResourceCredit("Castor Vale") { Kind = ResourceCreditKind.Author, Url = "https://caster.example/channel", Description = "C&C caster. Provided some ideas, design leads, and inspiration." },
        new ResourceCredit("Nomad") { Kind = ResourceCreditKind.Author, Description = "C&C3: Kane's Wrath player. Designed the player templates." },
        new ResourceCredit("Cheat Engine") { Author = "Kernel Fox", Kind = ResourceCreditKind.Library, Url = "https://www.cheatengine.org", Description = "Hacking tool used to find out how to get the data we want from the game." },
        new ResourceCredit("MindControl") { Author = "Obrito", Kind = ResourceCreditKind.Plugin, Url = "https://github.com/Obrito/mind-control/", Description = "Library used to read and write the memory of the game." },
        new ResourceCredit("Oxanium") { Author = "Jana Weber", Kind = ResourceCreditKind.Font, Url = "https://fonts.google.com/specimen/Oxanium", Description = "Font used in some overlays.", License = new ResourceLicense("Open Font License", "https://scripts.sil.org/cms/scripts/page.php?site_id=nrsi&id=OFL") }
    ];

    /// <summary>
    /// Copies the hotkeys into a new list, so the host can modify it without touching Ra3Hotkeys.
    /// </summary>
    public List<Hotkey> GetHotkeys() => [..Ra3Hotkeys.All];

    public void Initialize(IServiceCollection services, PluginManifest manifest)
    {
        Manifest = manifest;

        services.AddSingleton<Ra3TrackingService>();
        // Forwards to the singleton above so both service types resolve to the same instance
        // instead of creating a second tracker with its own hotkey subscriptions.
        services.AddSingleton<IGameTrackingService>(sp => sp.GetRequiredService<Ra3TrackingService>());
        // Transient, so each resolution creates a new overlay; registering both under IGameOverlay
        // lets a consumer resolving all IGameOverlay services receive both.
        services.AddTransient<IGameOverlay, Ra3PlayerOverlay>();
        services.AddTransient<IGameOverlay, Ra3GameOverlay>();
        services.AddTransient<IDashboardComponent, Ra3Dashboard>();
        
        services.AddPluginUserSettings<Ra3Settings>(manifest);
    }
}
