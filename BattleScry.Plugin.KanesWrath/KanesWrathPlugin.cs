/*
 * Connects the Kane's Wrath plugin to the host by providing its credits and hotkeys and, in
 * Initialize, by recording the manifest and registering the plugin's services. ResourceCredits
 * builds a new array on every read, and GetHotkeys copies KwHotkeys.All into a new list, so
 * callers can modify what they receive without touching shared data. The static Manifest stays
 * null until Initialize runs, so any code that reads it depends on Initialize having been called
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using BattleScry.Common;
using BattleScry.Common.Hotkeys;
using BattleScry.Common.Settings;

namespace BattleScry.Plugin.KanesWrath;

using Microsoft.Extensions.DependencyInjection;
using BattleScry.Plugin.KanesWrath.Settings;

/// <summary>
/// Main entry point of the plugin.
/// </summary>
/// <remarks>
/// This type has a mandatory parameterless constructor.
/// The type name and assembly name has special importance.
/// </remarks>
public class KanesWrathPlugin : IGamePlugin
{
    /// <summary>
    /// Gets the manifest of the plugin as determined at load-time.
    /// </summary>
    public static PluginManifest Manifest { get; private set; } = null!;
    
    /// <inheritdoc />
    public ICollection<ResourceCredit> ResourceCredits =>
    new ResourceCredit[]
    {
        new ResourceCredit("Obrito")
        {
            Kind = ResourceCreditKind.Person,
            Url = "https://github.com/Obrito",
            Description = "Author of the plugin."
        },

        new ResourceCredit("C&C3: Kane's Wrath")
        {
            Author = "Electronic Arts",
            Kind = ResourceCreditKind.Game,
            Url = "https://www.ea.com/games/command-and-conquer/command-and-conquer-3-kanes-wrath",
            Description = "Some of the graphical assets of the game are used in the plugin, either directly or as a model, for the cover art, icon art, and some of the icons in the default template."
        },

        new ResourceCredit("Vexlor")
        {
            Kind = ResourceCreditKind.Person,
            Url = "https://vexlor.example",
            Description = "C&C caster. Provided some ideas, design leads, and inspiration."
        },

        new ResourceCredit("Quillan")
        {
            Kind = ResourceCreditKind.Person,
            Description = "C&C3: Kane's Wrath player. Designed the player templates."
        },

        new ResourceCredit("Cheat Engine")
        {
            Author = "Corvin Hale",
            Kind = ResourceCreditKind.Tool,
            Url = "https://www.cheatengine.org",
            Description = "Hacking tool used to find out how to get the data we want from the game."
        },
        
        new ResourceCredit("MindControl")
        {
            Author = "Obrito",
            Kind = ResourceCreditKind.Library,
            Url = "https://github.com/Obrito/mind-control/",
            Description = "Library used to read and write the memory of the game."
        },

        new ResourceCredit("Oxanium")
        {
            Author = "Talia Brandt",
            Kind = ResourceCreditKind.Font,
            Url = "https://fonts.google.com/specimen/Oxanium",
            Description = "Font used in some overlays.",
            License = new ResourceLicense("Open Font License",
                "https://scripts.sil.org/cms/scripts/page.php?site_id=nrsi&id=OFL")
        }
    };
    
    /// <inheritdoc />
    public List<Hotkey> GetHotkeys() => KwHotkeys.All.ToList();
    
    /// <inheritdoc />
    public void Initialize(IServiceCollection services, PluginManifest manifest)
    {
        // Because the property is static, any type can reach the manifest without injection. A
        // second Initialize call overwrites the first value.
        Manifest = manifest;

        // Register our services.
        services.AddSingleton<KwTrackingService>();
        // The factory resolves the KwTrackingService singleton, so IGameTrackingService and
        // KwTrackingService share one instance. This matters because that constructor subscribes
        // to the static hotkeys, and a second instance would react to every key press again.
        services.AddSingleton<IGameTrackingService>(sp => sp.GetRequiredService<KwTrackingService>());
        // Both overlays are registered under IGameOverlay and both are kept, so resolving all
        // IGameOverlay services yields the two of them. Being transient, each resolution creates a
        // new overlay that receives the same tracking singleton.
        services.AddTransient<IGameOverlay, KwPlayerOverlay>();
        services.AddTransient<IGameOverlay, KwGameOverlay>();
        services.AddTransient<IDashboardComponent, KwDashboard>();
        services.AddPluginUserSettings<KwSettings>(manifest);
    }
}
