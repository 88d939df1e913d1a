/*
 * Declares the RA3 hotkeys as static instances with default bindings; the tracking service
 * subscribes to their HotkeyTriggered events and the plugin hands the All list to the host. The
 * digit key selects the team and the modifiers pick the action: Control adds a point,
 * Control+Shift removes one, Control+Alt swaps teams.
 */
using BattleScry.Common.Hotkeys;

namespace BattleScry.Plugin.RedAlert3;

/// <summary>
/// Contains hotkeys shared by all the RA3 core overlays.
/// </summary>
public static class Ra3Hotkeys
{
    /// <summary>
    /// Builds a new array on each access, so callers can't alter the shared list; a hotkey declared
    /// below but not listed here is never returned by GetHotkeys.
    /// </summary>
    public static Hotkey[] All => [
        SwapTeams1And2, SwapTeams2And3, ToggleScore, Team1ScorePlus, Team1ScoreMinus, Team2ScorePlus, Team2ScoreMinus,
        Team3ScorePlus, Team3ScoreMinus
    ];

    /// <summary>
    /// Control+Alt+1 differs from Team1ScorePlus and Team1ScoreMinus only by modifiers, which keeps
    /// the three digit-1 bindings distinct; allowUserBinding lets users rebind it.
    /// </summary>
    public static readonly Hotkey SwapTeams1And2 = new (
        hotkeyCode: "ra3-swapTeams1And2",
        displayName: "Swap teams 1 and 2",
        description: "Reorders players so that the first team is swapped with the second team.",
        keyCode: BindableKeyCode.D1,
        keyModifiers: KeyModifiers.Control | KeyModifiers.Alt,
        allowUserBinding: true);

    public static readonly Hotkey SwapTeams2And3 = new (
        hotkeyCode: "ra3-swapTeams2And3",
        displayName: "Swap teams 2 and 3",
        description: "Reorders players so that the second team is swapped with the third team.",
        keyCode: BindableKeyCode.D2,
        keyModifiers: KeyModifiers.Control | KeyModifiers.Alt,
        allowUserBinding: true);

    /// <summary>
    /// Control+Shift+0 uses the same modifiers as the decrement hotkeys but digit 0, which no team
    /// hotkey uses, so it doesn't collide with the team-score bindings.
    /// </summary>
    public static readonly Hotkey ToggleScore = new (
        hotkeyCode: "ra3-toggleScore",
        displayName: "Toggle team score",
        description: "Enables or disables the team score feature. You can press this twice to reset the score of all teams.",
        keyCode: BindableKeyCode.D0,
        keyModifiers: KeyModifiers.Control | KeyModifiers.Shift,
        allowUserBinding: true);

    /// <summary>
    /// Team numbers in these hotkey names start at 1; the tracking service maps this hotkey to team
    /// index 0.
    /// </summary>
    public static readonly Hotkey Team1ScorePlus = new(
        hotkeyCode: "ra3-team1ScorePlus",
        displayName: "Increment team 1 score",
        description: "Adds one point to the score of the first team.",
        keyCode: BindableKeyCode.D1,
        keyModifiers: KeyModifiers.Control,
        allowUserBinding: true);

    public static readonly Hotkey Team1ScoreMinus = new(
        hotkeyCode: "ra3-team1ScoreMinus",
        displayName: "Decrement team 1 score",
        description: "Removes one point from the score of the first team.",
        keyCode: BindableKeyCode.D1,
        keyModifiers: KeyModifiers.Control | KeyModifiers.Shift,
        allowUserBinding: true);
    
    public static readonly Hotkey Team2ScorePlus = new(
        hotkeyCode: "ra3-team2ScorePlus",
        displayName: "Increment team 2 score",
        description: "Adds one point to the score of the second team.",
        keyCode: BindableKeyCode.D2,
        keyModifiers: KeyModifiers.Control,
        allowUserBinding: true);

    public static readonly Hotkey Team2ScoreMinus = new(
        hotkeyCode: "ra3-team2ScoreMinus",
        displayName: "Decrement team 2 score",
        description: "Removes one point from the score of the second team.",
        keyCode: BindableKeyCode.D2,
        keyModifiers: KeyModifiers.Control | KeyModifiers.Shift,
        allowUserBinding: true);
    
    /// <summary>
    /// Team 3 is the highest team these hotkeys reach; there is no binding for later teams.
    /// </summary>
    public static readonly Hotkey Team3ScorePlus = new(
        hotkeyCode: "ra3-team3ScorePlus",
        displayName: "Increment team 3 score",
        description: "Adds one point to the score of the third team.",
        keyCode: BindableKeyCode.D3,
        keyModifiers: KeyModifiers.Control,
        allowUserBinding: true);

    public static readonly Hotkey Team3ScoreMinus = new(
        hotkeyCode: "ra3-team3ScoreMinus",
        displayName: "Decrement team 3 score",
        description: "Removes one point from the score of the third team.",
        keyCode: BindableKeyCode.D3,
        keyModifiers: KeyModifiers.Control | KeyModifiers.Shift,
        allowUserBinding: true);
}
