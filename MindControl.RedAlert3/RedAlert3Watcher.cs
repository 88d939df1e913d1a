/*
 * Turns a polled game process into a Ra3State snapshot and can rewrite a slot's colour in memory.
 * ReadState picks a path provider by process name, reads match-wide values and decides whether the
 * slots are worth reading. It then fills each slot through ReadPlayerState, which walks the slot's
 * unit table via ReadUnitData, GetEntityType and GetEntityWorth. Teams are derived afterwards from
 * pairwise relation values and written into every slot, and failed reads fall back to zero, null
 * or an empty string.
 */
using MindControl.Rts;
using System.Text;

namespace MindControl.RedAlert3;

public class RedAlert3Watcher : RtsWatcher<Ra3State, Ra3PlayerState>
{
    /// <summary>
    /// Keys must match the process name ReadState receives exactly, because the dictionary lookup
    /// there throws KeyNotFoundException for any other name.
    /// </summary>
    private static readonly Dictionary<string, IRa3PointerPathProvider> PathProviders = new Dictionary<string, IRa3PointerPathProvider>
    {
        { "ra3_1.12.game", new Ra3PointerPathsForV112Steam() },
        { "ra3_1.13.game", new Ra3PointerPathsForV113Steam() }
    };

    private readonly StringSettings _stringSettings = new(Encoding.Unicode, true);

    /// <summary>
    /// Every index below MaxPlayerCount indexes the six-entry provider and relation arrays, so
    /// MaxPlayerCount must stay at most six.
    /// </summary>
    public RedAlert3Watcher() : base(PathProviders.Keys.ToArray(), 6)
    {
    }

    protected override Ra3State ReadState(ProcessMemory game, string processName)
    {
        var pathProvider = PathProviders[processName];

        // Each match-wide value becomes 0 when its read fails, and a zero signature is one of the
        // conditions below that leaves slots at default.
        var elapsedMs = game.Read<int>(pathProvider.ElapsedTimePath).GetValueOrDefault(0);
        var globalOffset = game.Read<int>(pathProvider.GlobalOffsetPath).GetValueOrDefault(0);
        var signature = game.Read<uint>(pathProvider.CommandSignaturePath).GetValueOrDefault(0u);
        var flag = game.Read<int>(pathProvider.FlagPath).GetValueOrDefault(0);

        // Slots stay default when any of the three conditions holds, unless globalOffset is 1,
        // which forces reading. For example, signature 5, flag 0 and elapsed 800 give defaults,
        // but the same values with globalOffset 1 read every slot.
        var state = new Ra3State()
        {
            // default if the game's process is not hooked up or in-game, if the game hasn't started (we can read game data in the menu), if on the "retry" loading screen, or if the game just started < 1 sec ago
            PlayerStates = Enumerable.Range(0, MaxPlayerCount).Select(i =>
                (signature == 0 || flag == 0x101 || elapsedMs <= 1000) && globalOffset != 1 ? default : ReadPlayerState(i, game, pathProvider, elapsedMs)).ToArray()
        };
        // Teams are read even for default slots. Setting Team through the array element changes
        // the stored struct in place, because an array element is a variable, not a copy.
        var teams = ReadTeams(game, pathProvider);
        for (var i = 0; i < MaxPlayerCount; ++i)
        {
            state.PlayerStates[i].Team = teams[i];
        }
        state.ElapsedTimeInMs = elapsedMs;
        return state;
    }

    /// <summary>
    /// Each field is read on its own, so one failed path gives 0 for that field while the others
    /// are still filled, and a missing name becomes an empty string.
    /// </summary>
    private Ra3PlayerState ReadPlayerState(int index, ProcessMemory game, IRa3PointerPathProvider pathProvider, int elapsedMs)
    {
        var playerPathProvider = pathProvider.PlayerPathProviders[index];
        var factionSignature = game.Read<int>(playerPathProvider.FactionSignaturePointerPath).GetValueOrDefault(0);

        return new Ra3PlayerState
        {
            PlayerIndex = index,
            IsActive = game.Read<uint>(playerPathProvider.ActiveSlotPointerPath).GetValueOrDefault(0u) != 0,
            Name = game.ReadStringPointer(playerPathProvider.NamePointerPath, _stringSettings).GetValueOrDefault(null) ?? string.Empty,
            Faction = ReadFaction(factionSignature),
            FactionSignature = factionSignature,
            IsParticipant = game.Read<int>(playerPathProvider.ParticipantSlotPointerPath).GetValueOrDefault(0) != 0,
            Color = game.Read<int>(playerPathProvider.ColorPointerPath).GetValueOrDefault(0),

            Credits = game.Read<int>(playerPathProvider.MoneyPointerPath).GetValueOrDefault(0),
            MaxPower = game.Read<int>(playerPathProvider.MaxPowerPointerPath).GetValueOrDefault(0),
            UsedPower = game.Read<int>(playerPathProvider.UsedPowerPointerPath).GetValueOrDefault(0),
            TotalCreditsEarned = game.Read<int>(playerPathProvider.TotalCreditsEarnedPointerPath).GetValueOrDefault(0),
            UnitCount = game.Read<int>(playerPathProvider.UnitCountPointerPath).GetValueOrDefault(0),
            StructureCount = game.Read<int>(playerPathProvider.StructureCountPointerPath).GetValueOrDefault(0),
            DefeatedTimeInMs = ReadDefeatedTimeInMs(game.Read<int>(playerPathProvider.DefeatedTimePointerPath).GetValueOrDefault(0)),
            InGameTimeInMs = elapsedMs,
            UnitData = ReadUnitData(playerPathProvider, pathProvider.UnitPointerPathProvider, game)
        };
    }

    /// <summary>
    /// Walks the table as consecutive 4-byte pointers from start up to but excluding end, so start
    /// 0x1000 and end 0x1010 visit four entries. Every live entity adds to TotalUnitWorth. Walls,
    /// neutral and defensive structures, non-combat, misc and unknown entities add worth but are
    /// never counted.
    /// </summary>
    private Ra3UnitData ReadUnitData(IRa3PlayerPointerPathProvider playerPointerPathProvider, IRa3UnitPointerPathProvider unitPointerPathProvider, ProcessMemory game)
    {
        Ra3UnitData unitData = new();

        var unitTableStart = game.Read<UIntPtr>(playerPointerPathProvider.UnitTableStartPointerPath).GetValueOrDefault(0);
        var unitTableEnd = game.Read<UIntPtr>(playerPointerPathProvider.UnitTableEndPointerPath).GetValueOrDefault(0);
        for (var p = unitTableStart; p.ToUInt32() < unitTableEnd.ToUInt32(); p = UIntPtr.Add(p, 4))
        {
            var unitPointer = game.Read<UIntPtr>(p).GetValueOrDefault(0);
            // A health value of zero or below, or a failed read, skips the entity, so it adds
            // neither worth nor counts.
            var healthPercentage = game.Read<float>(unitPointerPathProvider.GetHealthPointerPath(unitPointer)).GetValueOrDefault(0f);
            // isDead/Sold
            if (healthPercentage > 0)
            {
                var entityType = GetEntityType(unitPointer, unitPointerPathProvider, game);
                var entityWorth = GetEntityWorth(unitPointer, unitPointerPathProvider, game, entityType);
                unitData.TotalUnitWorth += entityWorth;
                switch (entityType)
                {
                    case Ra3EntityType.Harvester:
                        ++unitData.HarvesterCount;
                        break;
                    case Ra3EntityType.Structure:
                        ++unitData.StructureCount;
                        break;
                    case Ra3EntityType.MilitaryUnit:
                        ++unitData.MilitaryUnitCount;
                        unitData.MilitaryUnitsWorth += entityWorth;
                        break;
                }
            }
        }

        return unitData;
    }

    /// <summary>
    /// Tests in a fixed order. The last byte must be 0x00, 0x10 or 0x08, or the result is Misc.
    /// Next, a third byte of 0x02 means Harvester before the first two bytes are looked at. So
    /// bytes A2 00 00 00 give MilitaryUnit, while 92 02 02 00 give Harvester. An unmatched
    /// combination, or a failed or short read, gives Unknown.
    /// </summary>
    private static Ra3EntityType GetEntityType(UIntPtr unitPointer, IRa3UnitPointerPathProvider unitPointerPathProvider, ProcessMemory game)
    {
        var entityTypeBytes = game.ReadBytes(unitPointerPathProvider.GetEntityTypeBytesPointerPath(unitPointer), 4).GetValueOrDefault(null);
        if (entityTypeBytes != null && entityTypeBytes.Length == 4)
        {
            var bitfield1 = entityTypeBytes[0];
            var bitfield2 = entityTypeBytes[1];
            var saleStatus = entityTypeBytes[2];
            var indestructibility = entityTypeBytes[3];

            if (indestructibility == 0x00 || indestructibility == 0x10 || indestructibility == 0x08)
            {
                if (saleStatus == 0x02)
                {
                    return Ra3EntityType.Harvester;
                }
                else if (bitfield2 == 0x02 && bitfield1 == 0x92)
                {
                    // Within the structure family the wall value is tested first, then zero means
                    // neutral, and any other value means a regular Structure.
                    if (game.Read<int>(unitPointerPathProvider.GetWallIdentifierPointerPath(unitPointer)).GetValueOrDefault(0) == 0x04000000)
                    {
                        return Ra3EntityType.Wall;
                    }
                    else if (game.Read<int>(unitPointerPathProvider.GetNeutralStructureIdentifierPointerPath(unitPointer)).GetValueOrDefault(0) == 0)
                    {
                        return Ra3EntityType.NeutralStructure;
                    }
                    else
                    {
                        return Ra3EntityType.Structure;
                    }
                }
                else if (bitfield2 == 0x02 && bitfield1 == 0xB2)
                {
                    return Ra3EntityType.DefensiveStructure;
                }
                else if (bitfield1 == 0x82)
                {
                    return Ra3EntityType.NonCombatUnit;
                }
                else if (bitfield1 == 0xA2)
                {
                    return Ra3EntityType.MilitaryUnit;
                }
            }
            else
            {
                return Ra3EntityType.Misc;
            }
        }

        return Ra3EntityType.Unknown;
    }

    /// <summary>
    /// Structures take a float cost truncated toward zero, so 1999.9 becomes 1999. Every other type
    /// takes a 16-bit worth widened to int, and a failed read gives 0.
    /// </summary>
    private int GetEntityWorth(UIntPtr unitPointer, IRa3UnitPointerPathProvider unitPointerPathProvider, ProcessMemory game, Ra3EntityType entityType)
    {
        int entityWorth;
        if (entityType == Ra3EntityType.Structure)
        {
            entityWorth = (int)game.Read<float>(unitPointerPathProvider.GetCostPointerPath(unitPointer)).GetValueOrDefault(0f);
        }
        else
        {
            entityWorth = game.Read<short>(unitPointerPathProvider.GetTypeWorthPointerPath(unitPointer)).GetValueOrDefault(0);
        }

        return entityWorth;
    }

    /// <summary>
    /// Changes a specific player's color to a new color value in real time.
    /// Make sure to call <see cref="RtsWatcher{TState, TPlayerState}.ReadState"/> a first time to hook up the game, if you
    /// haven't already (for you to know which game is that one we're writing to).
    /// </summary>
    /// <remarks>
    /// In the game's main menu, it's the main menu manager that updates the actual visible colors of
    /// the player list. The main menu will not reflect color changes until you are back from a match.
    /// </remarks>
    /// <param name="playerIndex">The index of the player whose color needs changing. E.g. if we want player 2's color changed to red, it's 1.</param>
    /// <param name="newColorValue">The new color value, in a signed 32 int format, with A (alpha) B (blue) G (green) R (red) order for bytes.</param>
    public override void ChangePlayerColor(int playerIndex, int newColorValue)
    {
        // Uses the first tracker whose process memory is available. When none is, or the index has
        // no slot provider (negative or above 5), nothing is written.
        var tracked = Trackers.Select(t => new
        {
            Game = t.GetProcessMemory(),
            Tracker = t
        })
        .FirstOrDefault(t => t.Game != null);
        if (tracked != null)
        {
            var providers = PathProviders[tracked.Tracker.ProcessName];

            var playerPointerPathProvider = providers.PlayerPathProviders.ElementAtOrDefault(playerIndex);
            if (playerPointerPathProvider != null)
            {
                try
                {
                    // The four colour bytes are repeated three times, so 12 bytes are written from
                    // the colour path. On a little-endian machine, 0x000000FF becomes FF 00 00 00
                    // three times.
                    var newColorValueBytes = BitConverter.GetBytes(newColorValue);
                    var bytes =
                    newColorValueBytes
                        .Concat(newColorValueBytes)
                        .Concat(newColorValueBytes)
                        .ToArray();
                    tracked.Game?.WriteBytes(playerPointerPathProvider.ColorPointerPath, bytes);
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// Assigns team numbers greedily in slot order. For each slot i, every unassigned slot that is
    /// i itself or reads as same team toward i gets the next number, which advances only when
    /// something was assigned. If slots 0 and 2 are allied, both get 1, slot 1 gets 2, slot 2
    /// assigns nothing and slot 3 gets 3.
    /// </summary>
    private int[] ReadTeams(ProcessMemory game, IRa3PointerPathProvider pathProvider)
    {
        var nextTeamIndex = 1;
        var teams = new int[MaxPlayerCount];
        for (var i = 0; i < MaxPlayerCount; ++i)
        {
            var wasTeamCreated = false;
            for (var j = 0; j < MaxPlayerCount; ++j)
            {
                if (teams[j] <= 0)
                {
                    if (j == i || ArePlayersInSameTeam(j, i, game, pathProvider))
                    {
                        teams[j] = nextTeamIndex;
                        wasTeamCreated = true;
                    }
                }
            }
            if (wasTeamCreated)
            {
                ++nextTeamIndex;
            }
        }

        return teams;
    }

    /// <summary>
    /// Reads the target slot's relation toward the reference slot, so the check goes one way only.
    /// Only exactly 2 counts, and a failed read gives 0 and false.
    /// </summary>
    private bool ArePlayersInSameTeam(int targetPlayerIndex, int referencePlayerIndex, ProcessMemory game, IRa3PointerPathProvider pathProvider)
    {
        var relationBits = game.Read<uint>(pathProvider.PlayerPathProviders[targetPlayerIndex].RelationPointerPaths[referencePlayerIndex]).GetValueOrDefault(0u);

        return relationBits == 2;
    }

    /// <summary>
    /// Unlisted signatures, including 0 from a failed read, map to None.
    /// </summary>
    private static Ra3Faction ReadFaction(int factionSignature) =>
        factionSignature switch
        {
            -1240455317 => Ra3Faction.Soviets,
            -2046484723 => Ra3Faction.Allies,
            1030177768 => Ra3Faction.Empire,
            1609478131 => Ra3Faction.Observer,
            465963534 => Ra3Faction.ReplayObserver,
            _ => Ra3Faction.None,
        };

    /// <summary>
    /// A positive raw value is divided by 15 and scaled to milliseconds, so 300 becomes 20000. Zero
    /// or a negative value means not defeated and gives null.
    /// </summary>
    private static int? ReadDefeatedTimeInMs(int rawDefeatedTime) => rawDefeatedTime > 0 ? (int)((rawDefeatedTime / 15f) * 1000f) : null;
}
