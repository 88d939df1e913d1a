/*
 * Edits a team's colour list one player slot at a time. Each new colour is written in place into
 * the shared setting's array, and then the parent is notified.
 */
using Microsoft.AspNetCore.Components;

namespace BattleScry.Plugin.Rts.Colors;

public partial class RtsTeamColorsControl
{
    [Parameter] public RtsTeamColorsSetting? Setting { get; set; }
    [Parameter] public string DisplayName { get; set; } = string.Empty;
    [Parameter] public EventCallback OnColorChanged { get; set; }

    protected override void OnParametersSet()
    {
        CheckParameters();
        base.OnParametersSet();
    }

    private void CheckParameters()
    {
        if (Setting == null)
        {
            throw new InvalidOperationException("A setting must be provided for this control.");
        }
    }
    
    private async Task OnPlayerColorChanged(int playerIndex, int newColor)
    {
        CheckParameters();
        
        // A slot at or past the array's end is ignored, since the array is never grown here.
        if (playerIndex >= Setting!.Colors.Length)
            return;

        Setting.Colors[playerIndex] = newColor;
        await OnColorChanged.InvokeAsync();
    }
}
