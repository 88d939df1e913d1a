using MindControl.Rts;

namespace MindControl.RedAlert3
{
    /// <summary>
    /// Represents the in-game state of a Red Alert 3 player.
    /// </summary>
    public struct Ra3PlayerState : IRtsPlayerState
    {
        /// <summary>
        /// The game's internal index for this player. The first player is 0, the second is 1, and so on.
        /// </summary>
        /// <remarks>
        /// This is the index that, if used in <see cref="RedAlert3Watcher.ChangePlayerColor(int, int)"/>, will change their color.
        /// </remarks>
        public int PlayerIndex { get; set; }

        /// <summary>
        /// Whether the player is playing in the game (either as a human or AI) or not.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Whether the player is a human participating in the game online or not.
        /// AIs are never considered participants, neither are the replay observer and the local observer.
        /// </summary>
        public bool IsParticipant { get; set; }

        /// <summary>
        /// The player's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The faction that the player belongs to.
        /// </summary>
        public Ra3Faction Faction { get; set; }

        /// <summary>
        /// A value that identifies the faction that was parsed to produce the <see cref="Faction"/> we see.
        /// ASP idents are in big-endian and the values in this property are converted to little-endian for easier comparison with the ASCII text.
        /// </summary>
        public int FactionSignature { get; set; }

        /// <summary>
        /// The player's team number. With N players, teams go from 1 to N.
        /// Players in the same team are allied to each other. Different teams are enemies.
        /// </summary>
        public int Team { get; set; }

        /// <summary>
        /// A signed value representing the color the player has picked. First byte is alpha, second byte is blue, third byte is green, fourth byte is red.
        /// </summary>
        public int Color { get; set; }

        /// <summary>
        /// How many credits (money) the player currently has.
        /// </summary>
        public int Credits { get; set; }

        /// <summary>
        /// How much power the player's constructed power generators (nuclear/atom/bio) and command centers provide.
        /// </summary>
        public int MaxPower { get; set; }

        /// <summary>
        /// How much power the player's ongoing constructions, harvesters, and certain units and structures consume.
        /// </summary>
        public int UsedPower { get; set; }

        /// <summary>
        /// The total amount of credits the player has spent during this game. Includes unit and structure construction and supply trucks and such.
        /// </summary>
        public int TotalCreditsSpent { get; set; }

        /// <summary>
        /// The total amount of credits the player has generated during this game. Includes harvesting.
        /// </summary>
        public int TotalCreditsEarned { get; set; }

        /// <summary>
        /// The amount of units that the player owns. Excludes destroyed units.
        /// </summary>
        public int TotalUnitsCreated { get; set; }

        /// <summary>
        /// The amount of units that the player has lost.
        /// </summary>
        public int TotalUnitsLost { get; set; }

        /// <summary>
        /// The amount of units that the player owns at the moment.
        /// </summary>
        public int UnitCount { get; set; }

        /// <summary>
        /// The amount of structures that the player owns. Excludes destroyed structures.
        /// </summary>
        public int StructureCount { get; set; }

        /// <summary>
        /// The total amount of structures the player has built during this game.
        /// </summary>
        public int TotalStructuresCreated { get; set; }

        /// <summary>
        /// The amount of structures that the player has had destroyed during this game.
        /// </summary>
        public int TotalStructuresLost { get; set; }

        /// <summary>
        /// The amount of times that the player has used a support power (like the ion cannon or spy satellite) during this game.
        /// </summary>
        public int TotalSupportPowersUsed { get; set; }

        /// <summary>
        /// The amount of times that the player has used unit abilities (like soldier barrage, tank hunter missiles, deploying a mobile war factory, etc) during this game.
        /// </summary>
        public int TotalUnitAbilitiesUsed { get; set; }

        /// <summary>
        /// If the player has been defeated during the game, this is the moment when they have stopped playing, in milliseconds.
        /// Null otherwise.
        /// </summary>
        public int? DefeatedTimeInMs { get; set; }

        /// <summary>
        /// A quick way to check if <see cref="DefeatedTimeInMs"/> is not null or not.
        /// </summary>
        public bool IsDefeated => DefeatedTimeInMs != null;

        /// <summary>
        /// The current time of the game, in milliseconds.
        /// </summary>
        public int InGameTimeInMs { get; set; }

        /// <summary>
        /// Details about the player's units and structures.
        /// </summary>
        public Ra3UnitData UnitData { get; set; }
    }
}
