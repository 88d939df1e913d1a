using System;

namespace MindControl.RedAlert3
{
    /// <summary>
    /// Provides PointerPaths for unit data in Red Alert 3.
    /// </summary>
    internal interface IRa3UnitPointerPathProvider
    {
        /// <summary>
        /// Gets the pointer path to the health data in a unit data block, whose address is given in parameter.
        /// </summary>
        PointerPath GetHealthPointerPath(nuint unitPointer);

        /// <summary>
        /// Gets the pointer path to the cost data in a unit data block, whose address is given in parameter.
        /// </summary>
        PointerPath GetCostPointerPath(nuint unitPointer);

        /// <summary>
        /// Gets the pointer path to the worth data in a unit data block, whose address is given in parameter.
        /// </summary>
        PointerPath GetTypeWorthPointerPath(nuint unitPointer);

        /// <summary>
        /// Gets the pointer path to the entity type id data in a unit data block, whose address is given in parameter.
        /// </summary>
        PointerPath GetEntityTypeBytesPointerPath(nuint unitPointer);

        /// <summary>
        /// Gets the pointer path to the wall identifier string in a unit data block, whose address is given in parameter.
        /// </summary>
        PointerPath GetWallIdentifierPointerPath(nuint unitPointer);

        /// <summary>
        /// Gets the pointer path to the neutral structure identifier string in a unit data block, whose address is given in parameter.
        /// </summary>
        PointerPath GetNeutralStructureIdentifierPointerPath(nuint unitPointer);
    }
}
