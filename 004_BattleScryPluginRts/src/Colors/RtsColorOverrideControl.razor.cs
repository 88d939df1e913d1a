using Microsoft.AspNetCore.Components;

namespace BattleScry.Plugin.Rts.Colors;

public partial class RtsColorOverrideControl
{
    [Parameter] public RtsColorOverrideSetting? Setting { get; set; }
    
    private bool _isEnabledForTeams;
    private bool _isEnabledForFfa;
    
    /// <summary>
    /// The checkbox state is toggled locally rather than read from the event, so it stays in step
    /// only while nothing else changes the setting.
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
    /// Setting is required; the flags are copied once here, so later changes to the setting object
    /// are not reflected in the checkboxes.
    /// </summary>
    protected override void OnInitialized()
    {
        CheckParameters();
        _isEnabledForTeams = Setting!.IsEnabledForTeamGames;
        _isEnabledForFfa = Setting!.IsEnabledForFfa;
        base.OnInitialized();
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
