/*
 * Debounces color edits for a list of color rules. Each edit updates the rule at once, but
 * OnRuleChanged fires only after one second without further edits.
 */
using System;
using System.Timers;
using Microsoft.AspNetCore.Components;

namespace BattleScry.Plugin.Rts.PlayerRules;

public partial class PlayerColorRulesControl : PlayerRuleControl<PlayerColorRule>, IDisposable
{
    private readonly System.Timers.Timer _stabilizationTimer;

    public PlayerColorRulesControl()
    {
        _stabilizationTimer = new System.Timers.Timer(1000);
        // Fires once per quiet period instead of every second.
        _stabilizationTimer.AutoReset = false;
        _stabilizationTimer.Elapsed += OnColorStable;
    }

    private async void OnColorStable(object? sender, ElapsedEventArgs e)
    {
        // Elapsed is raised off the render dispatcher, so the callback is marshalled back through
        // InvokeAsync.
        await InvokeAsync(async () =>
        {
            await OnRuleChanged.InvokeAsync();
        });
    }

    private void OnColorValueChanged(PlayerColorRule rule, ChangeEventArgs e)
    {
        rule.ColorString = e.Value?.ToString() ?? string.Empty;
        // Stop then Start restarts the full one-second countdown on every edit.
        _stabilizationTimer.Stop();
        _stabilizationTimer.Start();
    }

    public void Dispose()
    {
        _stabilizationTimer.Elapsed -= OnColorStable;
        _stabilizationTimer.Dispose();
    }
}
