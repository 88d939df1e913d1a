/*
 * Writes an edited name into an alias rule, then raises the rule-changed callback.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace BattleScry.Plugin.Rts.PlayerRules
{
    public partial class PlayerAliasesControl : PlayerRuleControl<PlayerAliasRule>
    {
        private async Task OnNameOverrideChangedAsync(PlayerAliasRule alias, ChangeEventArgs e)
        {
            // A null input value is stored as an empty string.
            alias.NameOverride = e.Value?.ToString() ?? String.Empty;
            await OnRuleChanged.InvokeAsync();
        }
    }
}
