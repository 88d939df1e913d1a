/*
 * Reads one snapshot of a running match from the game's memory. It first picks the matching set of
 * pointer paths by testing a signature byte. It then reads each player's fields and walks that
 * player's linked unit list to count units, harvesters and structures. Teams are worked out last
 * from pairwise alliance values and written over the finished player states. The same path lookup
 * is used to overwrite a player's color bytes.
 */
using System.Text;
using MindControl.KanesWrath.Internal;
using MindControl.Rts;

namespace MindControl.KanesWrath;

public class KwWatcher : RtsWatcher<KwState, KwPlayerState>
{
    /// <summary>
    /// Order matters: GetPointerPathProvider takes the first layout whose signature byte matches.
    /// </summary>
    private static readonly IKwPointerPathProvider[] PointerPathProviders = [
        new KwPointerPathProviderForV103Steam(),
        new KwPointerPathProviderForV102Steam(),
        new KwPointer4KPathProviderForV102Steam()
    ];
    
    /// <summary>
    /// Player names are read as UTF-16 strings.
    /// </summary>
    private static readonly StringSettings StringSettings = new(Encoding.Unicode, true);
    private static readonly IKwUnitPointerPathProvider UnitPointerPathProvider = new KwUnitPointerPathProvider();
    
    /// <summary>
    /// Passes the process name to watch, and 8. Each layout also builds exactly eight player path
    /// sets and eight relation paths, so player indexes must stay below 8.
    /// </summary>
    public KwWatcher() : base(["cnc3ep1.dat"], 8)
    {
    }

    /// <summary>
    /// A failed read yields 0, which matches no layout; null means no known layout was found.
    /// </summary>
    private static IKwPointerPathProvider? GetPointerPathProvider(ProcessMemory game) =>
        PointerPathProviders.FirstOrDefault(provider =>
            game.Read<byte>(provider.VersionRootSignaturePath).GetValueOrDefault() is 5 or 6);

    protected override KwState ReadState(ProcessMemory game, string processName)
    {
        var pointerPathProvider = GetPointerPathProvider(game);
        // With no known layout, an empty default state is returned and nothing else is read.
        if (pointerPathProvider == null)
        {
            return new KwState();
        }
        
        var elapsedMs = game.Read<int>(pointerPathProvider.ElapsedTimePath).GetValueOrDefault();
        var globalOffset = game.Read<int>(pointerPathProvider.GlobalOffsetPath).GetValueOrDefault();
        
        // Read a "command signature"
        var commandSignatureResult = game.Read<uint>(pointerPathProvider.CommandSignaturePath);

        // Compared against 257 below to decide whether player slots are read.
        var flag = game.Read<int>(pointerPathProvider.FlagPath).GetValueOrDefault();
        
        var state = new KwState
        {
            PlayerStates = Enumerable.Range(0, MaxPlayerCount).Select(i =>
            {
                // Slots stay empty when the command signature is unreadable or zero, when the flag
                // is 257, or in the first 1000 ms. The one exception is a global offset of exactly
                // 1. For example, elapsedMs = 800 with globalOffset = 0 gives eight default slots.
                if (!commandSignatureResult.IsSuccess || commandSignatureResult.Value == 0 || flag == 257 ||
                    elapsedMs <= 1000)
                {
                    if (globalOffset != 1)
                    {
                        return new KwPlayerState();
                    }
                }

                return ReadPlayerState(i, game, pointerPathProvider, elapsedMs);

            }).ToArray()
        };

        // Teams are read even when the slots were left empty, so default player states still
        // receive a team number.
        var teams = this.ReadTeams(game, pointerPathProvider);
        
        for (var i = 0; i < MaxPlayerCount; i++)
        {
            // Slots are structs in an array, so indexing the array writes the team into the stored
            // element.
            state.PlayerStates[i].Team = teams[i];
        }

        state.ElapsedTimeInMs = elapsedMs;

        return state;
    }

    /// <summary>
    /// Builds one slot from its own path set. The unit walk and the per-player reads are
    /// independent of each other, so their order inside the initializer does not matter.
    /// </summary>
    private KwPlayerState ReadPlayerState(
        int index,
        ProcessMemory game,
        IKwPointerPathProvider pointerPathProvider,
        int elapsedMs)
    {
        var playerPointerPathProvider = pointerPathProvider.PlayerPathProviders[index];
        
        var activeSlotResult = game.Read<uint>(playerPointerPathProvider.ActiveSlotPointerPath);
        // A failed read counts as an inactive slot.
        var isActive = activeSlotResult.IsSuccess && activeSlotResult.Value != 0;

        // IsParticipant needs both an active slot and the value 257 at the participant path. The
        // name falls back to an empty string when it cannot be read.
        return new KwPlayerState
        {
            PlayerIndex = index,
            IsActive = isActive,
            Name = game.ReadStringPointer(playerPointerPathProvider.NamePointerPath, StringSettings)
                .GetValueOrDefault() ?? string.Empty,
            Faction = ReadFaction(game.Read<int>(playerPointerPathProvider.FactionSignaturePointerPath)
                .GetValueOrDefault()),
            IsParticipant =
                isActive && game.Read<int>(playerPointerPathProvider.ParticipantSlotPointerPath)
                    .GetValueOrDefault() == 257,
            Color = game.Read<int>(playerPointerPathProvider.ColorPointerPath).GetValueOrDefault(),
            Credits = game.Read<int>(playerPointerPathProvider.PrimaryMoneyPointerPath).GetValueOrDefault() +
                game.Read<int>(playerPointerPathProvider.SecondaryMoneyPointerPath).GetValueOrDefault(),
            MaxPower = game.Read<int>(playerPointerPathProvider.MaxPowerPointerPath).GetValueOrDefault(),
            UsedPower = game.Read<int>(playerPointerPathProvider.UsedPowerPointerPath).GetValueOrDefault(),
            TotalCreditsEarned = game.Read<int>(playerPointerPathProvider.TotalCreditsEarnedPointerPath)
                .GetValueOrDefault(),
            UnitCount = game.Read<int>(playerPointerPathProvider.UnitCountPointerPath).GetValueOrDefault(),
            StructureCount = game.Read<int>(playerPointerPathProvider.StructureCountPointerPath).GetValueOrDefault(),
            DefeatedTimeInMs = ReadDefeatedTimeInMs(game.Read<int>(playerPointerPathProvider.DefeatedTimePointerPath)
                .GetValueOrDefault()),
            UnitData = ReadUnitData(playerPointerPathProvider, game),
            InGameTimeInMs = elapsedMs
        };
    }

    /// <summary>
    /// Walks the player's doubly linked unit list. It goes forward through next pointers from the
    /// first unit until a null pointer, then backward from the first unit through previous pointers
    /// until a null pointer. Only units with positive health are counted.
    /// </summary>
    private KwUnitData ReadUnitData(
        IKwPlayerPointerPathProvider playerPointerPathProvider,
        ProcessMemory game)
    {
        var unitData = new KwUnitData();
        var firstUnitPointer = game.Read<UIntPtr>(playerPointerPathProvider.FirstUnitPointerPath)
            .GetValueOrDefault();

        var unitPointer = firstUnitPointer;
        // When the direction switches, the first backward step runs in the same pass. This keeps
        // the first unit from being counted twice.
        var isDirectionRight = true;
        while (unitPointer != UIntPtr.Zero)
        {
            var health = game.Read<float>(
                UnitPointerPathProvider.GetHealthPointerPath(unitPointer)).GetValueOrDefault();
            // Cost is only read for living units; a dead unit adds nothing to any total.
            var unitCost = health > 0
                ? game.Read<short>(UnitPointerPathProvider.GetCostPointerPath(unitPointer)).GetValueOrDefault()
                : 0;

            if (health > 0)
            {
                unitData.TotalUnitWorth += unitCost;

                var unitTypeBytes = game.ReadBytes(
                    UnitPointerPathProvider.GetUnitTypePointerPath(unitPointer),
                    4).GetValueOrDefault();

                // A short or failed read of the four type bytes leaves the unit in TotalUnitWorth
                // but out of every count.
                if (unitTypeBytes is { Length: 4 })
                {
                    // Byte 2 is tested first, so a unit matching both the harvester test and a
                    // later test is counted only as a harvester.
                    if (unitTypeBytes[2] is 4 or 132)
                    {
                        unitData.HarvesterCount++;
                    }
                    else if (unitTypeBytes[1] == 2 && unitTypeBytes[0] == 146)
                    {
                        // Counted as a structure only when the value at the category path is
                        // non-zero.
                        if (game.Read<int>(UnitPointerPathProvider.GetCategoryStringPointerPath(unitPointer))
                                .GetValueOrDefault() != 0)
                        {
                            unitData.StructureCount++;
                        }
                    }
                    else if (unitTypeBytes[0] % 16 == 2 && unitTypeBytes[0] is not (130 or 178 or 146))
                    {
                        // Vehicles/Planes/Infantries... Yeah: only individual units count.

                        var squadMemberFlag = game.Read<byte>(
                            UnitPointerPathProvider.GetSquadMemberFlagPointerPath(unitPointer));
                        // The unit must pass three checks to count as a military unit: the squad
                        // byte is not 64, the spawning byte is not 32, and the decoy value is not
                        // 512. A failed read of either byte rejects the unit.
                        if (squadMemberFlag.IsSuccess && squadMemberFlag.Value != 64)
                        {
                            var squadSpawning = game.Read<byte>(
                                UnitPointerPathProvider.GetSquadMemberSpawningPointerPath(unitPointer));
                            if (squadSpawning.IsSuccess && squadSpawning.Value != 32)
                            {
                                if (game.Read<int>(UnitPointerPathProvider.GetDecoyFlagPointerPath(unitPointer))
                                        .GetValueOrDefault() != 512)
                                {
                                    unitData.MilitaryUnitCount++;
                                    unitData.MilitaryUnitsWorth += unitCost;
                                }
                            }
                        }
                    }
                }
            }

            // Iterate through next/previous units of the first unit - yeah sometimes it needs to be done on both
            // sides, no clear reason why. 
            if (isDirectionRight)
            {
                unitPointer = game.Read<UIntPtr>(
                    UnitPointerPathProvider.GetNextUnitPointerPath(unitPointer)).GetValueOrDefault();
                // Reaching the end of the forward chain restarts from the first unit and switches
                // to backward traversal.
                if (unitPointer == UIntPtr.Zero)
                {
                    unitPointer = firstUnitPointer;
                    isDirectionRight = false;
                }
            }

            if (!isDirectionRight)
            {
                unitPointer = game.Read<UIntPtr>(
                    UnitPointerPathProvider.GetPreviousUnitPointerPath(unitPointer)).GetValueOrDefault();
            }
        }

        return unitData;
    }

    public override void ChangePlayerColor(int playerIndex, int newColorValue)
    {
        // Single requires exactly one tracked process; a process that cannot be opened returns
        // silently.
        var game = this.Trackers.Single().GetProcessMemory();
        if (game == null)
            return;

        var pointerPathProvider = GetPointerPathProvider(game);
        // ElementAtOrDefault returns null for an out-of-range index, so a bad index or an unknown
        // layout does nothing.
        var playerPointerPathProvider =
            pointerPathProvider?.PlayerPathProviders.ElementAtOrDefault(playerIndex);
        if (playerPointerPathProvider == null)
            return;
        
        try
        {
            var colorBytes = BitConverter.GetBytes(newColorValue);
            // Writes three consecutive copies of the 4-byte color, 12 bytes in all, starting at
            // the color path. For example, 0x00FF0000 becomes the same four bytes repeated three
            // times.
            var allBytes = colorBytes.Concat(colorBytes).Concat(colorBytes).ToArray();

            game.WriteBytes(playerPointerPathProvider.ColorPointerPath, allBytes);
        }
        catch
        {
            // Ignore exceptions
        }
    }

    /// <summary>
    /// Gives every slot a team number starting at 1. Each unassigned slot takes the next number,
    /// and any unassigned slot allied to it takes the same number. For example, if only slots 0 and
    /// 2 are allied, slots 0 and 2 get team 1, slot 1 gets 2, slot 3 gets 3, and so on. Empty slots
    /// also get their own numbers, because a slot always matches itself.
    /// </summary>
    private int[] ReadTeams(ProcessMemory game, IKwPointerPathProvider pointerPathProvider)
    {
        var currentTeam = 1;
        int[] knownTeams = new int[MaxPlayerCount];

        for (var playerIndex = 0; playerIndex < MaxPlayerCount; playerIndex++)
        {
            var foundOne = false;
            for (var otherPlayerIndex = 0; otherPlayerIndex < MaxPlayerCount; otherPlayerIndex++)
            {
                // Slots that already have a team are never reassigned.
                if (knownTeams[otherPlayerIndex] > 0)
                    continue;

                // Reads the other slot's relation toward playerIndex, so only that direction of
                // the alliance is checked.
                if (otherPlayerIndex == playerIndex ||
                    ArePlayersInSameTeam(otherPlayerIndex, playerIndex, game, pointerPathProvider))
                {
                    knownTeams[otherPlayerIndex] = currentTeam;
                    foundOne = true;
                }
            }

            // The number only advances when something was assigned, which keeps the numbering
            // without gaps.
            if (foundOne)
            {
                currentTeam++;
            }
        }

        return knownTeams;
    }

    private bool ArePlayersInSameTeam(
        int targetPlayerIndex,
        int referencePlayerIndex,
        ProcessMemory game,
        IKwPointerPathProvider pointerPathProvider)
    {
        // A failed read yields 0 and so counts as not allied.
        var relationBits =
            game.Read<uint>(pointerPathProvider.PlayerPathProviders[targetPlayerIndex]
                .RelationPointerPaths[referencePlayerIndex]).GetValueOrDefault();
        // 2 means we are allied (various bits set)
        return relationBits == 2;
    }

    /// <summary>
    /// Maps a 32-bit signature read from memory to a faction; any unknown value gives None.
    /// </summary>
    private static KwFaction ReadFaction(int factionSignature) => factionSignature switch
    {
        -861885598 => KwFaction.Gdi,
        -1908590856 => KwFaction.Zocom,
        -314130342 => KwFaction.Nod,
        -78394115 => KwFaction.MarkedOfKane,
        -1832113148 => KwFaction.Traveler59,
        954883008 => KwFaction.SteelTalons,
        1561372978 => KwFaction.BlackHand,
        1534831206 => KwFaction.Scrin,
        814234271 => KwFaction.Reaper17,
        1609478131 => KwFaction.PostCommentator,
        465963534 => KwFaction.Observer,
        _ => KwFaction.None
    };    
    
    /// <summary>
    /// Converts frames to milliseconds. For example, 45 frames gives 45 / 15 * 1000 = 3000 ms. Zero
    /// or negative values mean the player is not defeated and give null.
    /// </summary>
    private static int? ReadDefeatedTimeInMs(int rawDefeatedTime) =>
        rawDefeatedTime > 0
            // 15 equals in-game frames per seconds.
            ? (int)((rawDefeatedTime / 15f) * 1000)
            : null;
}
