namespace BattleScry.Plugin.Rts;

public class _Imports
{
    /// <summary>
    /// Left empty on purpose; it gives the generated Razor imports class a body.
    /// </summary>
    protected void Execute() { }
}
