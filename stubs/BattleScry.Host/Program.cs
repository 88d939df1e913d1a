/*
 * Stand-in for the host program: loads the plug-in named on the command line (assembly
 * BattleScry.Plugin.<Name>, type <Name>Plugin), lets it register its services, prints its credits
 * and hotkeys, turns tracking on, serves its dashboard at "/" and its overlays at
 * "/overlay/{type}", and triggers the hotkey whose code is typed on the console.
 */
using System.Reflection;
using BattleScry.Common;
using BattleScry.Host.Components;

var name = args.FirstOrDefault(a => !a.StartsWith('-') && !a.Contains('='));
if (name == null)
{
    Console.Error.WriteLine("Usage: BattleScry.Host <KanesWrath|RedAlert3> [--urls http://127.0.0.1:5000]");
    return 1;
}

var pluginAssembly = Assembly.Load($"BattleScry.Plugin.{name}");
var plugin = (IGamePlugin)Activator.CreateInstance(pluginAssembly.GetType($"BattleScry.Plugin.{name}.{name}Plugin", true)!)!;

var builder = WebApplication.CreateBuilder(args);
// Serves the framework's scripts from the build output, in every environment.
builder.WebHost.UseStaticWebAssets();
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
plugin.Initialize(builder.Services, new PluginManifest(name));
var dashboards = builder.Services.Where(s => s.ServiceType == typeof(IDashboardComponent))
    .Select(s => s.ImplementationType!).ToArray();
builder.Services.AddSingleton(new HostedPlugin(name, dashboards));

var app = builder.Build();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

Console.WriteLine($"Plug-in {name} loaded. Credits:");
foreach (var credit in plugin.ResourceCredits)
    Console.WriteLine($"  {credit}");
var hotkeys = plugin.GetHotkeys();
Console.WriteLine("Hotkeys (type a code and Enter to trigger it):");
foreach (var hotkey in hotkeys)
    Console.WriteLine($"  {hotkey}");

app.Services.GetRequiredService<IGameTrackingService>().ToggleTracking(true);

_ = Task.Run(() =>
{
    while (Console.ReadLine() is { } line)
    {
        var code = line.Trim();
        if (code.Length == 0)
            continue;

        var hotkey = hotkeys.FirstOrDefault(h => h.HotkeyCode == code);
        if (hotkey == null)
        {
            Console.WriteLine($"No hotkey has the code {code}.");
            continue;
        }

        hotkey.Trigger();
        Console.WriteLine($"Triggered {hotkey.DisplayName}.");
    }
});

app.Run();
return 0;

/// <summary>The loaded plug-in's name and dashboard components.</summary>
public record HostedPlugin(string Name, Type[] Dashboards);
