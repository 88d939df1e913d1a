namespace BattleScry.Plugin.RedAlert3;

/// <summary>
/// The edition of Red Alert 3 being played.
/// </summary>
public enum Ra3GameVersion
{
    Vanilla
}
