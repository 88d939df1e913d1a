using Microsoft.AspNetCore.Components;

namespace BattleScry.Plugin.Rts.Colors;

public partial class RtsColorOverrideControl
{
    [Parameter] public RtsColorOverrideSetting? Setting { get; set; }
    
    private bool _isEnabledForTeams;
    private bool _isEnabledForFfa;
    
    /// <summary>
    /// The checkbox state is toggled locally rather than read from the event.
    /// </summary>
    private async Task IsEnabledForTeamsChanged(ChangeEventArgs e)
    {
        if (Setting == null)
            return;
        
        _isEnabledForTeams = !_isEnabledForTeams;
        Setting.IsEnabledForTeamGames = _isEnabledForTeams;
        await OnSettingChanged.InvokeAsync();
    }
    
    private async Task IsEnabledForFfaChanged(ChangeEventArgs e)
    {
        if (Setting == null)
            return;
        
        _isEnabledForFfa = !_isEnabledForFfa;
        Setting.IsEnabledForFfa = _isEnabledForFfa;
        await OnSettingChanged.InvokeAsync();
    }
    
    [Parameter] public EventCallback OnSettingChanged { get; set; }

    /// <summary>
    /// Setting is required; the flags are copied from it each time the parent passes it in, so a
    /// reloaded setting shows in the checkboxes.
    /// </summary>
    protected override void OnParametersSet()
    {
        CheckParameters();
        _isEnabledForTeams = Setting!.IsEnabledForTeamGames;
        _isEnabledForFfa = Setting!.IsEnabledForFfa;
        base.OnParametersSet();
    }

    private void CheckParameters()
    {
        if (Setting == null)
        {
            throw new InvalidOperationException("A setting must be provided for this control.");
        }
    }

    private async Task OnAnyColorChanged()
    {
        await OnSettingChanged.InvokeAsync();
    }
}
