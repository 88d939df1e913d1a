/*
 * Edits one player colour held as an integer. The parent passes the integer in, the picker's
 * string is kept locally, and a change goes back as an integer only after the picker has been
 * still for a second. Each change restarts a one-shot timer, whose elapsed handler raises
 * OnColorChanged.
 */
using System.Timers;
using Microsoft.AspNetCore.Components;
using Timer = System.Timers.Timer;

namespace BattleScry.Plugin.Rts.Colors;

public partial class RtsPlayerColorRulesControl : IDisposable
{
    [Parameter] public string DisplayName { get; set; } = string.Empty;
    [Parameter] public int ColorInteger { get; set; }
    [Parameter] public EventCallback<int> OnColorChanged { get; set; }
    
    private string _color;
    private int _shownColorInteger;
    /// <summary>
    /// One-shot 1000 ms timer that fires once, after the last restart.
    /// </summary>
    private readonly Timer _stabilizationTimer = new(1000)
    {
        AutoReset = false,
    };

    public RtsPlayerColorRulesControl()
    {
        _stabilizationTimer.Elapsed += OnColorStable;
        // Parameters are not set yet at construction, so this converts the default 0;
        // OnParametersSet converts each new value, and leaves a colour being picked alone
        // while the value is unchanged.
        _color = ColorConverter.ColorIntToString(ColorInteger);
    }

    protected override void OnParametersSet()
    {
        if (ColorInteger != _shownColorInteger)
            _color = ColorConverter.ColorIntToString(_shownColorInteger = ColorInteger);
        base.OnParametersSet();
    }


    protected void OnColorValueChanged(ChangeEventArgs e)
    {
        _color = e.Value?.ToString() ?? "#000000";
        // Stopping before starting resets the countdown, so dragging the picker gives a single
        // report.
        _stabilizationTimer.Stop();
        _stabilizationTimer.Start();
    }

    protected async void OnColorStable(object? sender, ElapsedEventArgs elapsedEventArgs)
    {
        // Elapsed runs off the render thread, so the callback goes through InvokeAsync.
        await InvokeAsync(() => OnColorChanged.InvokeAsync(ColorConverter.ColorStringToInt(_color)));
    }

    public void Dispose()
    {
        // Detach the handler so the timer no longer calls into this component.
        _stabilizationTimer.Elapsed -= OnColorStable;
        _stabilizationTimer.Dispose();
    }
}
