/*
 * Stand-in for the host program's hotkeys: a plug-in declares them, the host binds them to keys
 * and triggers them.
 */
namespace BattleScry.Common.Hotkeys;

public class Hotkey(
    string hotkeyCode,
    string displayName,
    string description,
    BindableKeyCode keyCode,
    KeyModifiers keyModifiers,
    bool allowUserBinding = true)
{
    public string HotkeyCode { get; } = hotkeyCode;
    public string DisplayName { get; } = displayName;
    public string Description { get; } = description;
    public BindableKeyCode KeyCode { get; } = keyCode;
    public KeyModifiers KeyModifiers { get; } = keyModifiers;
    public bool AllowUserBinding { get; } = allowUserBinding;

    public event EventHandler? HotkeyTriggered;

    /// <summary>Called by the host when the hotkey is pressed.</summary>
    public void Trigger() => HotkeyTriggered?.Invoke(this, EventArgs.Empty);

    public override string ToString() => $"{HotkeyCode}: {DisplayName} ({KeyModifiers}+{KeyCode}). {Description}";
}

public enum BindableKeyCode
{
    D0,
    D1,
    D2,
    D3,
    D4
}

[Flags]
public enum KeyModifiers
{
    None = 0,
    Alt = 1,
    Control = 2,
    Shift = 4,
    Windows = 8,
    WindowsControl = Windows | Control
}
