/*
 * Generic Blazor base component that edits, in place, the rule list passed in by its parent. It
 * can add, delete and reorder rules and change their match kind or pattern. After each edit it
 * raises OnRuleChanged so the parent can react.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace BattleScry.Plugin.Rts.PlayerRules;

/// <summary>
/// A UI component that allows users to view and edit a list of <see cref="PlayerRule"/>.
/// </summary>
public abstract class PlayerRuleControl<TRule> : ComponentBase
    where TRule : PlayerRule, new()
{
    [Parameter]
    public EventCallback OnRuleChanged { get; set; }

    [Parameter]
    public IList<TRule> Rules { get; set; } = new List<TRule>();

    protected TRule? DraggedItem;
    protected bool CanDrag = true;

    protected async Task AddRuleAsync(TRule? itemBefore = null)
    {
        // A null itemBefore inserts at the top, as does an itemBefore missing from the list, since
        // IndexOf gives -1 and adding 1 makes 0.
        var index = itemBefore == null ? 0 : Rules.IndexOf(itemBefore) + 1;
        Rules.Insert(index, new TRule());

        await OnRuleChanged.InvokeAsync();
    }

    protected async Task DeleteRuleAsync(TRule rule)
    {
        Rules.Remove(rule);
        await OnRuleChanged.InvokeAsync();
    }

    protected async Task MoveToAsync(TRule? movedRule, TRule targetRule)
    {
        // Nothing happens when there is no dragged rule, when a rule is dropped on itself, or when
        // the target has left the list.
        if (movedRule == null || movedRule == targetRule || !Rules.Contains(targetRule))
        {
            return;
        }

        // Dragging downward lands after the target and dragging upward lands before it. For
        // [A,B,C], moving A onto C gives [B,C,A], while moving C onto A gives [C,A,B].
        var insertAfter = Rules.IndexOf(movedRule) < Rules.IndexOf(targetRule);

        Rules.Remove(movedRule);
        var targetIndex = Rules.IndexOf(targetRule); // Must be recalculated after Remove()

        if (insertAfter)
        {
            targetIndex++;
        }

        Rules.Insert(targetIndex, movedRule);

        await OnRuleChanged.InvokeAsync();
        StateHasChanged();
    }

    protected async Task OnMatchKindChangedAsync(TRule rule, ChangeEventArgs e)
    {
        // An unparseable value resets the rule to the enum's default kind.
        rule.MatchKind = System.Enum.TryParse<PlayerRuleMatchKind>(e.Value?.ToString(), out var matchKind)
            ? matchKind
            : default;

        await OnRuleChanged.InvokeAsync();
    }

    protected async Task OnPatternChangedAsync(PlayerRule rule, ChangeEventArgs e)
    {
        rule.Pattern = e.Value?.ToString() ?? string.Empty;
        await OnRuleChanged.InvokeAsync();
    }
}
