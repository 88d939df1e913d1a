namespace MindControl.RedAlert3
{
    /// <summary>
    /// Provides PointerPaths for in-game values in Red Alert 3.
    /// </summary>
    internal interface IRa3PointerPathProvider
    {
        /// <summary>
        /// Gets the PointerPath for the address containing the elapsed time in frames. (should be divided by FPS to get seconds)
        /// </summary>
        PointerPath ElapsedTimePath { get; init; }

        /// <summary>
        /// Gets or inits the PointerPath for the static address of the Global Offset Pointer.
        /// </summary>
        PointerPath GlobalOffsetPath { get; init; }

        /// <summary>
        /// Gets or inits the PointerPath for the flag variable.
        /// </summary>
        PointerPath FlagPath { get; init; }

        /// <summary>
        /// Gets or inits the PointerPath for the command signature (non-zero value) for the current player.
        /// </summary>
        PointerPath CommandSignaturePath { get; init; }


        /// <summary>
        /// Gets or inits the pointer path resolvers for the player data.
        /// </summary>
        IRa3PlayerPointerPathProvider[] PlayerPathProviders { get; init; }

        /// <summary>
        /// Gets or inits the pointer path resolvers for the unit data.
        /// </summary>
        IRa3UnitPointerPathProvider UnitPointerPathProvider { get; init; }
    }
}
