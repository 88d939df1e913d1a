/*
 * Runs the memory watchers of both games synchronously against image files. Each test writes an
 * image, calls UpdateState once and inspects LatestState, the events raised or raw bytes in the
 * image. Every fixture owns a GameImages folder that points process lookup at itself, and it
 * disposes the watcher before that folder is deleted.
 */
using MindControl.KanesWrath;
using MindControl.RedAlert3;

namespace BattleScry.Tests;

public class KwWatcherTests : IDisposable
{
    /// <summary>
    /// Declared before the watcher, so the process directory variable is already set when the
    /// watcher is constructed.
    /// </summary>
    private readonly GameImages _games = new();
    private readonly OpenKwWatcher _watcher = new();

    /// <summary>
    /// Exposes the first tracker's process memory, so a test can read back raw bytes the watcher
    /// wrote.
    /// </summary>
    private class OpenKwWatcher : KwWatcher
    {
        public MindControl.ProcessMemory Memory => Trackers[0].GetProcessMemory()!;
    }

    public void Dispose()
    {
        _watcher.Dispose();
        _games.Dispose();
    }

    /// <summary>
    /// Writes the image and runs one update on the test's own thread, so the returned state
    /// reflects exactly that image.
    /// </summary>
    private KwState Read(params string[] image)
    {
        _games.Write(KwImage.Process, image);
        _watcher.UpdateState();
        return _watcher.LatestState;
    }

    [Fact]
    public void ReadsPlayersUnitsAndTeamsOfAMatch()
    {
        // The test expects Alice's credits to be 1000 + 234 = 1234 from two fields. Her units form
        // a list reached from her slot: each unit's +360 pointer leads to the next, and u1's +364
        // leads back to u0.
        var state = Read(KwImage.Match(2000,
        [
            .. KwImage.Player(0, "Alice"), .. KwImage.Player(1, "Bob"), .. KwImage.Player(2, "Carol"),
            KwImage.Allied(2, 0),
            $"{KwImage.Slot(0, "4C")} int -861885598",
            $"{KwImage.Slot(0, "60,4")} int 1000",
            $"{KwImage.Slot(0, "60,10")} int 234",
            $"{KwImage.Slot(0, "1F0,4")} int 5000",
            $"{KwImage.Slot(1, "1F0,134")} int 45",
            // Units: u1 is first; u2 and the dead u3 follow, u0 precedes.
            $"{KwImage.Slot(0, "25C,0")} ptr @u1",
            "@u1+360 ptr @u2", "@u2+360 ptr @u3", "@u1+364 ptr @u0",
            "@u1+2CC,8 float 100", "@u1+4,18,244 short 300", "@u1+4,124 bytes A2 00 00 00",
            "@u2+2CC,8 float 50", "@u2+4,18,244 short 1400", "@u2+4,124 bytes 02 00 04 00",
            "@u3+2CC,8 float 0", "@u3+4,18,244 short 700", "@u3+4,124 bytes A2 00 00 00",
            "@u0+2CC,8 float 2000", "@u0+4,18,244 short 2000", "@u0+4,124 bytes 92 02 00 00", "@u0+4,28 int 1"
        ]));

        Assert.True(state.IsGameOngoing);
        Assert.Equal(2000, state.ElapsedTimeInMs);
        var alice = state.PlayerStates[0];
        Assert.Equal(("Alice", KwFaction.Gdi, 1234, 5000, true), (alice.Name, alice.Faction, alice.Credits, alice.TotalCreditsEarned, alice.IsParticipant));
        // Only the listed units count toward the unit value: 300 (u1) + 1400 (u2) + 2000 (u0) =
        // 3700. u3, written with 0 at +2CC,8, is left out.
        Assert.Equal(new KwUnitData(3700, 1, 300, 1, 1), alice.UnitData);
        Assert.Equal(3000, state.PlayerStates[1].DefeatedTimeInMs);
        Assert.Null(alice.DefeatedTimeInMs);
        // Carol, allied toward Alice, shares team 1. Bob gets 2, and each remaining slot gets a
        // team of its own, 3 to 7.
        Assert.Equal([1, 2, 1, 3, 4, 5, 6, 7], state.PlayerStates.Select(p => p.Team));
    }

    [Fact]
    public void LeavesSlotsEmptyOutsideARunningMatchUnlessTheGlobalOffsetIsOne()
    {
        string[] alice = KwImage.Player(0, "Alice");
        // Each read changes one thing. At 1000 ms the match is not running, and the 257 at the
        // global 1C,144 field or a 0 at 1C,C also stop it. At 1000 ms, the extra 1 at 7FBF4C,18
        // still lets the players be read.
        Assert.False(Read(KwImage.Match(1000, alice)).IsGameOngoing);
        Assert.False(Read(KwImage.Match(2000, [.. alice, "cnc3ep1.dat+7F7B10,1C,144 int 257"])).IsGameOngoing);
        Assert.False(Read(KwImage.Match(2000, [.. alice, "cnc3ep1.dat+7F7B10,1C,C uint 0"])).IsGameOngoing);
        Assert.True(Read(KwImage.Match(2000, alice)).IsGameOngoing);
        Assert.Equal("Alice", Read(KwImage.Match(1000, [.. alice, "cnc3ep1.dat+7FBF4C,18 int 1"])).PlayerStates[0].Name);
    }

    [Fact]
    public void ChoosesTheLayoutBySignatureByte()
    {
        // With no signature byte in the image the watcher reads no match, even though a time is
        // present.
        Assert.False(Read("cnc3ep1.dat+807C88 int 2000").IsGameOngoing);

        // Signature byte 6 selects a second set of offsets, and both time and player name are read
        // from those addresses.
        var state = Read("cnc3ep1.dat+809667 byte 6", "cnc3ep1.dat+7FB1B0 int 2000", "cnc3ep1.dat+809668,1C,C uint 1",
            "cnc3ep1.dat+809668,30,C uint 1", "cnc3ep1.dat+809668,30,38 string Alice");
        Assert.Equal((2000, "Alice"), (state.ElapsedTimeInMs, state.PlayerStates[0].Name));
    }

    [Fact]
    public void ChangePlayerColorWritesTheColourThreeTimesAndTheNextReadSeesIt()
    {
        Read(KwImage.Match(2000, KwImage.Player(0, "Alice", 5)));

        // The colour goes into the image and the next update reads it back. The 12 bytes at the
        // colour field hold three little-endian copies of 0x00FF0000.
        _watcher.ChangePlayerColor(0, 0x00FF0000);
        _watcher.UpdateState();

        Assert.Equal(0x00FF0000, _watcher.LatestState.PlayerStates[0].Color);
        Assert.Equal(Enumerable.Repeat(new byte[] { 0, 0, 0xFF, 0 }, 3).SelectMany(b => b),
            _watcher.Memory.ReadBytes(KwImage.Slot(0, "8C"), 12).Value);
    }
}

public class RedAlert3WatcherTests : IDisposable
{
    private readonly GameImages _games = new();
    private readonly RedAlert3Watcher _watcher = new();

    public void Dispose()
    {
        _watcher.Dispose();
        _games.Dispose();
    }

    [Fact]
    public void ReadsAMatchWithTheLayoutOfItsProcessName()
    {
        const string slot0 = "RA3_1.13.game+8F214C,38";
        // Units come from a pointer table between the +444 and +448 pointers: 0x10 bytes, so four
        // entries.
        _games.Write("ra3_1.13.game",
            "RA3_1.13.game+8E0F98 int 2000", "RA3_1.13.game+8F214C,28,10 uint 1",
            $"{slot0},10 uint 1", $"{slot0},34 int 1", $"{slot0},14 string Alice", $"{slot0},28 int -1240455317",
            $"{slot0},C,0,5C,8,88,0,4 int 800",
            $"{slot0},444 ptr @table", $"{slot0},448 ptr @table+10",
            "@table+0 ptr @tank", "@table+4 ptr @plant", "@table+8 ptr @miner", "@table+C ptr @wall",
            "@tank+33C,4 float 1", "@tank+4,C0 bytes A2 00 00 00", "@tank+4,304 short 800",
            "@plant+33C,4 float 1", "@plant+4,C0 bytes 92 02 00 00", "@plant+4,C4 int 1", "@plant+4,14,B4 float 1999.9",
            "@miner+33C,4 float 1", "@miner+4,C0 bytes 92 02 02 00", "@miner+4,304 short 1400",
            "@wall+33C,4 float 1", "@wall+4,C0 bytes 92 02 00 00", "@wall+4,C4 int 67108864", "@wall+4,304 short 50");

        _watcher.UpdateState();

        var alice = _watcher.LatestState.PlayerStates[0];
        Assert.Equal(("Alice", Ra3Faction.Soviets, 800, true), (alice.Name, alice.Faction, alice.Credits, alice.IsParticipant));
        // The plant's 1999.9 counts as 1999, cut rather than rounded.
        Assert.Equal(new Ra3UnitData(800 + 1999 + 1400 + 50, 1, 800, 1, 1), alice.UnitData);

        // A 1.12 image at other offsets is read by the same watcher in the next update.
        _games.Write("ra3_1.12.game", "RA3_1.12.game+8D8C78 int 3000", "RA3_1.12.game+8EDE2C,28,10 uint 1",
            "RA3_1.12.game+8EDE2C,38,10 uint 1");
        _watcher.UpdateState();
        Assert.Equal((3000, true), (_watcher.LatestState.ElapsedTimeInMs, _watcher.LatestState.IsGameOngoing));
    }

    [Fact]
    public void ChangePlayerColorWritesIntoTheGame()
    {
        _games.Write("ra3_1.12.game", "RA3_1.12.game+8D8C78 int 3000", "RA3_1.12.game+8EDE2C,28,10 uint 1",
            "RA3_1.12.game+8EDE2C,38,10 uint 1", "RA3_1.12.game+8EDE2C,38,80 int 7");
        _watcher.UpdateState();

        // The image starts with 7 at slot field 80, and the following update reads back the new
        // colour.
        _watcher.ChangePlayerColor(0, 0x0000FF);
        _watcher.UpdateState();

        Assert.Equal(0x0000FF, _watcher.LatestState.PlayerStates[0].Color);
    }
}

public class RtsWatcherTests : IDisposable
{
    private readonly GameImages _games = new();
    private readonly KwWatcher _watcher = new();
    private readonly List<string> _events = [];

    public RtsWatcherTests()
    {
        // The handlers log each event in raise order, with its time, index or colour, so whole
        // sequences can be compared.
        _watcher.GameStarting += (_, e) => _events.Add($"starting {e.GameState.ElapsedTimeInMs}");
        _watcher.StateUpdated += (_, _) => _events.Add("updated");
        _watcher.GameStarted += (_, _) => _events.Add("started");
        _watcher.GameEnded += (_, _) => _events.Add("ended");
        _watcher.PlayerDefeated += (_, e) => _events.Add($"defeated {e.PlayerIndex}");
        _watcher.PlayerSlotOpened += (_, e) => _events.Add($"opened {e.PlayerIndex}");
        _watcher.PlayerSlotClosed += (_, e) => _events.Add($"closed {e.PlayerIndex}");
        _watcher.PlayerColorChanged += (_, e) => _events.Add($"color {e.PlayerIndex} {e.NewColor}");
    }

    public void Dispose()
    {
        _watcher.Dispose();
        _games.Dispose();
    }

    /// <summary>
    /// With no lines the image file is removed, which ends the match. Colour events to 0 are
    /// dropped, leaving only the players' own colours.
    /// </summary>
    private List<string> Step(params string[] image)
    {
        _events.Clear();
        if (image.Length == 0)
            _games.Remove(KwImage.Process);
        else
            _games.Write(KwImage.Process, image);
        _watcher.UpdateState();
        return _events.Where(e => !e.StartsWith("color") || !e.EndsWith(" 0")).ToList();
    }

    [Fact]
    public void RaisesMatchEventsInOrder()
    {
        string[] players = [.. KwImage.Player(0, "Alice", 3), .. KwImage.Player(1, "Bob", 4)];
        // The first update raises starting before updated and started, then, for each slot, opened
        // before its colour.
        Assert.Equal(["starting 1500", "updated", "started", "opened 0", "color 0 3", "opened 1", "color 1 4"],
            Step(KwImage.Match(1500, players)));

        // A value at Bob's 1F0,134 field defeats him, and his colour change to 9 is raised in the
        // same update.
        Assert.Equal(["updated", "defeated 1", "color 1 9"],
            Step(KwImage.Match(1600, [.. players, $"{KwImage.Slot(1, "1F0,134")} int 30", $"{KwImage.Slot(1, "8C")} int 9"])));

        Assert.Equal(["updated", "closed 1"], Step(KwImage.Match(1700, KwImage.Player(0, "Alice", 3))));

        Assert.Equal(["updated", "ended", "closed 0"], Step());
    }

    [Fact]
    public void KeepsHistoryOnItsGrid()
    {
        foreach (var elapsed in new[] { 1500, 1550, 1900, 1950, 2150 })
            Step(KwImage.Match(elapsed, KwImage.Player(0, "Alice")));

        Assert.Equal([1500, 1550, 1900, 1950, 2150], _watcher.StateHistory.Select(s => s.ElapsedTimeInMs));

        // After time falls to 300, the history keeps nothing of the first match. With the extra
        // line at 7FBF4C,18, the next five steps leave only 100, 250 and 420.
        Step(KwImage.Match(300, KwImage.Player(0, "Alice")));
        foreach (var elapsed in new[] { 100, 150, 250, 350, 420 })
            Step([.. KwImage.Match(elapsed, KwImage.Player(0, "Alice")), "cnc3ep1.dat+7FBF4C,18 int 1"]);

        Assert.Equal([100, 250, 420], _watcher.StateHistory.Select(s => s.ElapsedTimeInMs));
    }
}
