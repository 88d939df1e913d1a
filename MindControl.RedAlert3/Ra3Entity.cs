/*
 * Declares two enums: one sorts game entities by the kind the engine assigns, one sorts players by
 * faction. Entity kinds have explicit numbers, and factions count up from zero.
 */
using System;
using MindControl.Rts;

namespace MindControl.RedAlert3
{
    /// <summary>
    /// Represents the type of an entity as defined by the game engine.
    /// Certain behaviors are linked to the entity type, e.g. most harvesters will always go back harvest after being idle
    /// </summary>
    public enum Ra3EntityType
    {
        /// <summary>
        /// Zero makes Unknown the default value of an unset entity type.
        /// </summary>
        Unknown = 0,
        Misc = 1,
        Harvester = 2,
        Structure = 3,
        NeutralStructure = 4,
        Wall = 5,
        DefensiveStructure = 6,
        NonCombatUnit = 7,
        MilitaryUnit = 8
    }

    /// <summary>
    /// Enum for the factions in Red Alert 3.
    /// </summary>
    public enum Ra3Faction
    {
        /// <summary>
        /// Being first, None takes the value zero and is the default faction.
        /// </summary>
        None,
        Allies,
        Soviets,
        Empire,
        Observer,
        ReplayObserver
    }
}
