/*
 * Lists the factions the watcher can report; None covers any unrecognized signature.
 */
namespace MindControl.KanesWrath;

public enum KwFaction
{
    None,
    Gdi,
    SteelTalons,
    Zocom,
    Nod,
    BlackHand,
    MarkedOfKane,
    Scrin,
    Reaper17,
    Traveler59,
    PostCommentator,
    Observer
}
