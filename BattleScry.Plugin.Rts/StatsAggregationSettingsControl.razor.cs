/*
 * Edits the rolling-stats averaging interval in seconds. It accepts an int or text parsed as an
 * integer, clamps the value to 1–7200 and reports the clamped value to the parent.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace BattleScry.Plugin.Rts;

public partial class StatsAggregationSettingsControl : ComponentBase
{
    private const int RollingStatsAverageIntervalMin = 1;
    private const int RollingStatsAverageIntervalMax = 7200;

    [Parameter]
    public EventCallback<int> OnRollingStatsAverageIntervalChanged { get; set; }

    [Parameter]
    public int RollingStatsAverageIntervalInSeconds { get; set; }

    private async Task OnRollingStatsAverageIntervalInputChanged(ChangeEventArgs e)
    {
        // Tries a raw int, then current-culture text, then invariant text. If all three fail, the
        // input is ignored and no change is raised.
        if (e.Value is not int value && !int.TryParse(e.Value?.ToString(), NumberStyles.Integer, CultureInfo.CurrentCulture, out value) &&
            !int.TryParse(e.Value?.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return;
        }

        // For example, 0 becomes 1 and 10000 becomes 7200.
        RollingStatsAverageIntervalInSeconds = Math.Clamp(value, RollingStatsAverageIntervalMin, RollingStatsAverageIntervalMax);
        await OnRollingStatsAverageIntervalChanged.InvokeAsync(RollingStatsAverageIntervalInSeconds);
    }
}
