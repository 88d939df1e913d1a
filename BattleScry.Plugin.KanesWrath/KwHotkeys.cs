using BattleScry.Common.Hotkeys;

namespace BattleScry.Plugin.KanesWrath;

/// <summary>
/// List of hotkeys for the Kane's Wrath plugin.
/// </summary>
public static class KwHotkeys
{
    #region Hotkeys
    
    /// <summary>
    /// Reorder teams 1 and 2, then 3 and 4 if 5 and 6 are coop.
    /// </summary>
    public static readonly Hotkey SwapTeams1And2 = new Hotkey("cckw-swapTeams1And2", "Swap teams 1 and 2",
        "Reorders players so that the first team is swapped with the second team.", BindableKeyCode.D1,
        KeyModifiers.WindowsControl);

    /// <summary>
    /// Reorder teams 2 and 3, then 4 and 5 if 6 and 7 are coop.
    /// </summary>
    public static readonly Hotkey SwapTeams2And3 = new Hotkey("cckw-swapTeams2And3", "Swap teams 2 and 3",
        "Reorders players so that the second team is swapped with the third team.", BindableKeyCode.D2,
        KeyModifiers.WindowsControl);

    /// <summary>
    /// Reorder teams 3 and 4, then 5 and 6 if 6 and 7 are coop.
    /// </summary>
    public static readonly Hotkey SwapTeams3And4 = new Hotkey("cckw-swapTeams3And4", "Swap teams 3 and 4",
        "Reorders players so that the third team is swapped with the fourth team.", BindableKeyCode.D3,
        KeyModifiers.WindowsControl);

    /// <summary>
    /// A hotkey to toggle the enabled state of the stackable score feature.
    /// </summary>
    public static readonly Hotkey ToggleScore = new Hotkey("cckw-toggleScore", "Toggle team score",
        "Enables or disables the team score feature. " +
        "You can press this twice to reset the score of all teams.",
        BindableKeyCode.D0, KeyModifiers.Alt | KeyModifiers.Windows);

    /// <summary>
    /// Hotkey to increment the score of team 1.
    /// </summary>
    public static readonly Hotkey Team1ScorePlus = new Hotkey("cckw-team1ScorePlus", "Increment team 1 score",
        "Adds one point to the score of the first team.",
        BindableKeyCode.D1, KeyModifiers.Windows);

    /// <summary>
    /// Hotkey to decrement the score of team 1.
    /// </summary>
    public static readonly Hotkey Team1ScoreMinus = new Hotkey("cckw-team1ScoreMinus", "Decrement team 1 score",
        "Removes one point from the score of the first team.",
        BindableKeyCode.D1, KeyModifiers.Alt | KeyModifiers.Windows);

    /// <summary>
    /// Hotkey to increment the score of team 2.
    /// </summary>
    public static readonly Hotkey Team2ScorePlus = new Hotkey("cckw-team2ScorePlus", "Increment team 2 score",
        "Adds one point to the score of the second team.",
        BindableKeyCode.D2, KeyModifiers.Windows);

    /// <summary>
    /// Hotkey to decrement the score of team 2.
    /// </summary>
    public static readonly Hotkey Team2ScoreMinus = new Hotkey("cckw-team2ScoreMinus", "Decrement team 2 score",
        "Removes one point from the score of the second team.",
        BindableKeyCode.D2, KeyModifiers.Alt | KeyModifiers.Windows);

    /// <summary>
    /// Hotkey to increment the score of team 3.
    /// </summary>
    public static readonly Hotkey Team3ScorePlus = new Hotkey("cckw-team3ScorePlus", "Increment team 3 score",
        "Adds one point to the score of the third team.",
        BindableKeyCode.D3, KeyModifiers.Windows);

    /// <summary>
    /// Hotkey to decrement the score of team 3.
    /// </summary>
    public static readonly Hotkey Team3ScoreMinus = new Hotkey("cckw-team3ScoreMinus", "Decrement team 3 score",
        "Removes one point from the score of the third team.",
        BindableKeyCode.D3, KeyModifiers.Alt | KeyModifiers.Windows);

    /// <summary>
    /// Hotkey to increment the score of team 4.
    /// </summary>
    public static readonly Hotkey Team4ScorePlus = new Hotkey("cckw-team4ScorePlus", "Increment team 4 score",
        "Adds one point to the score of the fourth team.",
        BindableKeyCode.D4, KeyModifiers.Windows);

    /// <summary>
    /// Hotkey to decrement the score of team 4.
    /// </summary>
    public static readonly Hotkey Team4ScoreMinus = new Hotkey("cckw-team4ScoreMinus", "Decrement team 4 score",
        "Removes one point from the score of the fourth team.",
        BindableKeyCode.D4, KeyModifiers.Alt | KeyModifiers.Windows);
    
    #endregion
    
    /// <summary>
    /// Gets all the hotkeys defined in the plugin.
    /// </summary>
    public static Hotkey[] All =>
    [
        SwapTeams1And2,
        SwapTeams2And3,
        SwapTeams3And4,
        ToggleScore,
        Team1ScorePlus,
        Team1ScoreMinus,
        Team2ScorePlus,
        Team2ScoreMinus,
        Team3ScorePlus,
        Team3ScoreMinus,
        Team4ScorePlus,
        Team4ScoreMinus
    ];
}
