/*
 * Wraps an RTS game watcher so that the displayed game state can be adjusted by hand or by rules:
 * map title, player names, player and team order, team scores and player colors. The constructor
 * creates the watcher, sizes the override arrays and subscribes to the watcher's events,
 * re-raising them through virtual handlers. At game start, InitializeOverrides computes automatic
 * team and player orders and name aliases from the starting state, and once the game has started,
 * colors are pushed back into the game. TransformState builds the displayed state from a raw state
 * using the current overrides, and the move and score methods change those overrides so the next
 * transformed state reflects them.
 */
using BattleScry.Common.MindControl;
using BattleScry.Plugin.Rts.Colors;
using BattleScry.Plugin.Rts.PlayerRules;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using MindControl.Rts;
using System.Collections.Concurrent;

namespace BattleScry.Plugin.Rts;

/// <summary>
/// The type parameters tie a watcher to its raw game and player state structs and to the
/// transformed structs this class builds from them.
/// </summary>
public abstract class RtsTrackingService<TWatcher, TState, TPlayerState, TTransformedState, TTransformedPlayerState> : MindControlTrackingService<TWatcher, TState, TTransformedState>, IDisposable
	where TWatcher : RtsWatcher<TState, TPlayerState>, new()
	where TState : struct, IRtsState<TPlayerState>
	where TPlayerState : struct, IRtsPlayerState
	where TTransformedState : struct, IRtsBsState<TState, TPlayerState, TTransformedPlayerState>
	where TTransformedPlayerState : struct, IRtsBsPlayerState<TPlayerState>
{
	public event RtsPlayerEventHandler? PlayerDefeated;
	protected virtual void OnPlayerDefeated(object? sender, RtsPlayerEventArgs e) => PlayerDefeated?.Invoke(sender, e);

	public event RtsPlayerEventHandler? PlayerSlotClosed;
	protected virtual void OnPlayerSlotClosed(object? sender, RtsPlayerEventArgs e) => PlayerSlotClosed?.Invoke(sender, e);
	public event RtsPlayerEventHandler? PlayerSlotOpened;
	protected virtual void OnPlayerSlotOpened(object? sender, RtsPlayerEventArgs e) => PlayerSlotOpened?.Invoke(sender, e);
	public event RtsPlayerColorChangedEventHandler? PlayerColorChanged;
	protected virtual void OnPlayerColorChanged(object? sender, RtsPlayerColorChangedEventArgs e) => PlayerColorChanged?.Invoke(sender, e);

	public event EventHandler? GameStarted;
	protected virtual void OnGameStarted(object? sender, EventArgs e)
	{
		// Colors are sent to the game before subscribers hear of the start.
		ApplyCustomColors();
		GameStarted?.Invoke(sender, e);
	}

	/// <summary>
	/// Runs at each game start, so manual reordering from the previous game is replaced by freshly
	/// computed automatic positions.
	/// </summary>
	protected virtual void OnGameStarting(object? sender, RtsGameEventArgs<TState, TPlayerState> e)
	{
		// Initialize values that require game state
		InitializeOverrides(e.GameState);
	}

	public event EventHandler? GameEnded;
	protected virtual void OnGameEnded(object? sender, EventArgs e) => GameEnded?.Invoke(sender, e);


	public RtsStateOverride GameStateOverride { get; }
	/// <summary>
	/// One entry per player slot, matched to the raw player list by position.
	/// </summary>
	public RtsPlayerOverride[] PlayerOverrides { get; }
	/// <summary>
	/// One entry per team number: TeamOverrides[t - 1] belongs to team t.
	/// </summary>
	public RtsTeamOverride[] TeamOverrides { get; }
	public int MaxPlayerCount => Watcher.MaxPlayerCount;
	/// <summary>
	/// Each of these four defaults to null, which turns its feature off: no palette, no aliases, no
	/// per-player colors and no rolling stats.
	/// </summary>
	protected virtual RtsColorOverrideSetting? ColorOverride => null;
	protected virtual IList<PlayerAliasRule>? PlayerAliases => null;
	protected virtual IList<PlayerColorRule>? PlayerColorRules => null;
	protected virtual TimeSpan? RollingStatsAverageInterval => null;

	private readonly ILogger<RtsTrackingService<TWatcher, TState, TPlayerState, TTransformedState, TTransformedPlayerState>> _logger;
	protected RtsTrackingService(ILogger<RtsTrackingService<TWatcher, TState, TPlayerState, TTransformedState, TTransformedPlayerState>> logger)
		: base(logger, new TWatcher())
	{
		_logger = logger;

		GameStateOverride = new();
		PlayerOverrides = Enumerable.Range(0, Watcher.MaxPlayerCount).Select(_ => new RtsPlayerOverride()).ToArray();
		TeamOverrides = Enumerable.Range(0, Watcher.MaxPlayerCount).Select(_ => new RtsTeamOverride()).ToArray();

		// Watcher events go through the virtual On* methods, so subclasses can intercept them
		// before the public events fire.
		Watcher.PlayerDefeated += OnPlayerDefeated;
		Watcher.GameStarting += OnGameStarting;
		Watcher.GameStarted += OnGameStarted;
		Watcher.GameEnded += OnGameEnded;
		Watcher.PlayerSlotClosed += OnPlayerSlotClosed;
		Watcher.PlayerSlotOpened += OnPlayerSlotOpened;
		Watcher.PlayerColorChanged += OnPlayerColorChanged;
	}

	protected override TTransformedState TransformState(TState inputState)
	{
		// Raw player i takes PlayerOverrides[i], and its team number t reads TeamOverrides[t - 1],
		// so team numbers are 1-based. TeamScore is taken from the first team override holding the
		// same display position, so a score follows the position rather than the original team. A
		// blank NameOverride falls back to the game name. Players are sorted by ReorderedIndex, so
		// list positions are display positions.
		return new TTransformedState()
		{
			OriginalState = inputState with
			{
				MapTitle = GetMapTitleOverrideFor(inputState.MapTitle)
			},
			PlayerStates = inputState.PlayerStates?
			.Select((p, i) => new TTransformedPlayerState()
			{
				OriginalState = p,
				DisplayName = string.IsNullOrWhiteSpace(PlayerOverrides[i].NameOverride) ? p.Name : PlayerOverrides[i].NameOverride,
				ReorderedTeam = TeamOverrides[p.Team - 1].ReorderedTeamIndex,
				TeamScore = TeamOverrides.FirstOrDefault(t => t.ReorderedTeamIndex == TeamOverrides[p.Team - 1].ReorderedTeamIndex)?.Score,
				ReorderedIndex = PlayerOverrides[i].ReorderedPlayerIndex
			}).OrderBy(p => p.ReorderedIndex).ToArray(),
		};
	}

	/// <summary>
	/// A blank override leaves the game's map title.
	/// </summary>
	protected virtual string GetMapTitleOverrideFor(string originalMapTitle)
	{
		if (!string.IsNullOrWhiteSpace(GameStateOverride.MapTitle))
			return GameStateOverride.MapTitle;

		return originalMapTitle;
	}

	private Dictionary<int, int> GetReorderedTeamIndexDictionary(TState gameState)
	{
		// Teams with any participant rank first. Ties are broken by XOR of the members' name hash
		// codes, which depends only on the set of names and not on their order; a null name adds
		// 0. Example: team 1 with participants and team 2 with none give {1: 0, 2: 1}. With no
		// player list, the default structs all have team 0, giving {0: 0}.
		var teamReorderDictionary = (gameState.PlayerStates ?? new TPlayerState[Watcher.MaxPlayerCount])
			.GroupBy(p => p.Team)
			.OrderByDescending(t => t.Any(p => p.IsParticipant))
			.ThenBy(t => t.Select(p => p.Name?.GetHashCode() ?? 0).Aggregate((p1, p2) => p1 ^ p2))
			.Select((t, i) => new KeyValuePair<int, int>(t.Key, i))
			.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

		return teamReorderDictionary;
	}

	/// <summary>
	/// Example: participants Bob in slot 1 (team ranked 0) and Al in slot 0 (team ranked 1), plus
	/// an observer in slot 2, give {1: 0, 0: 1, 2: 2}.
	/// </summary>
	private Dictionary<int, int> GetReorderedPlayerIndexDictionary(TState gameState, Dictionary<int, int> teamReorderDictionary)
	{
		// Players are ranked participants first, then by their team's rank, then by name, then by
		// slot index. The result maps the original PlayerIndex to its display position; the default
		// structs that stand in for a missing list all have index 0, which keeps its first position.
		var playerReorderDictionary = (gameState.PlayerStates ?? new TPlayerState[Watcher.MaxPlayerCount])
			.OrderByDescending(p => p.IsParticipant)
			.ThenBy(p => teamReorderDictionary.GetValueOrDefault(p.Team))
			.ThenBy(p => p.Name)
			.ThenBy(p => p.PlayerIndex)
			.Select((p, i) => new KeyValuePair<int, int>(p.PlayerIndex, i))
			.DistinctBy(kvp => kvp.Key)
			.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

		return playerReorderDictionary;
	}

	public int PlayerIndexToReorderedPlayerIndex(int playerIndex)
	{
		var ts = LatestState.PlayerStates;
		if (ts == null)
			return -1;

		// A PlayerIndex that is not found yields the default entry, so the result is 0; -1 only
		// means there is no player list.
		return ts.FirstOrDefault(p => p.OriginalState.PlayerIndex == playerIndex).ReorderedIndex;
	}

	private void InitializeOverrides(TState state)
	{
		var teamReorderDictionary = GetReorderedTeamIndexDictionary(state);
		var playerReorderDictionary = GetReorderedPlayerIndexDictionary(state, teamReorderDictionary);

		// Scores are captured by automatic team rank before the loop overwrites them. A team that
		// lands on the same automatic rank as a team in the previous game inherits that score.
		var scores = TeamOverrides
			.Select(to => new { to.AutoReorderedTeamIndex, to.Score })
			.ToList();
		for (int i = 0; i < MaxPlayerCount; i++)
		{
			// Without a player list, player is null, the original name becomes empty and no alias
			// lookup runs.
			var player = state.PlayerStates?[i];
			var o = PlayerOverrides[i];
			o.OriginalName = player?.Name ?? string.Empty;
			o.OriginalPlayerIndex = i;
			// Slot i is looked up as PlayerIndex i; a slot with no entry gets position 0.
			o.ReorderedPlayerIndex = playerReorderDictionary.GetValueOrDefault(i);
			o.NameOverride = player == null ? string.Empty : GetNameOverrideFor(player.Value.Name);
			// Team override i stands for team number i + 1; a team number with no players gets
			// automatic rank 0.
			var to = TeamOverrides[i];
			to.OriginalTeamIndex = i + 1;
			to.AutoReorderedTeamIndex = teamReorderDictionary.GetValueOrDefault(i + 1);
			to.ReorderedTeamIndex = to.AutoReorderedTeamIndex;
			// When no earlier team held this rank, the score starts at 0 if scoring is on and
			// stays null otherwise.
			to.Score = scores.FirstOrDefault(tsr => tsr.AutoReorderedTeamIndex == to.AutoReorderedTeamIndex)?.Score ?? (IsTeamScoreEnabled ? 0 : null);
		}
	}

	/// <summary>
	/// Simulate game start (for testing purpose)
	/// </summary>
	public void SimulateGameStart()
	{
		// Goes through OnGameStarted, so custom colors are applied as at a real start, but
		// OnGameStarting is not raised and overrides are not recomputed.
		OnGameStarted(this, EventArgs.Empty);
	}

	/// <summary>
	/// Simulate a game end event
	/// </summary>
	public void SimulateGameEnd()
	{
		OnGameEnded(this, EventArgs.Empty);
	}

	/// <summary>
	/// Simulate a player defeat
	/// </summary>
	/// <param name="playerIndex">The index of the player (in the original order)</param>
	public void SimulatePlayerDefeat(int playerIndex)
	{
		OnPlayerDefeated(this, new RtsPlayerEventArgs(playerIndex));
	}

	public void ChangePlayerColor(int playerIndex, int newColorInteger)
	{
		// playerIndex is a display position, because transformed players are sorted by
		// ReorderedIndex. It is translated to the game's own PlayerIndex before the watcher is
		// called, and the early return happens only when there is no player list.
		var originalIndex = LatestState.PlayerStates?.ElementAtOrDefault(playerIndex).OriginalState.PlayerIndex;
		if (originalIndex == null)
			return;

		Watcher.ChangePlayerColor(originalIndex.Value, newColorInteger);
	}

	protected string GetNameOverrideFor(string originalName)
	{
		// Rules are tried in list order and the first match wins. The empty result means no alias,
		// which TransformState treats as keeping the game name.
		foreach (var aliasRule in PlayerAliases ?? [])
		{
			if (aliasRule.Matches(originalName))
				return aliasRule.NameOverride;
		}

		return string.Empty;
	}

	protected int? GetColorOverrideFor(string playerName)
	{
		// First matching rule wins; null means the player keeps the palette color.
		foreach (var colorRule in PlayerColorRules ?? [])
		{
			if (colorRule.Matches(playerName))
				return colorRule.Color;
		}

		return null;
	}

	protected void ApplyCustomColors()
	{
		// The one-second limit is checked against the latest transformed state, so
		// SimulateGameStart recolors only while that state is still under 1000 ms.
		if (LatestState.PlayerStates == null || ColorOverride == null || LatestState.OriginalState.ElapsedTimeInMs >= 1000)
			return; // Only update colors at the beginning of the game (or for tests)

		// Only participants form teams here, keyed by the game's team number.
		var realTeams = LatestState.PlayerStates
			.Where(p => p.OriginalState.IsParticipant)
			.GroupBy(p => p.OriginalState.Team)
			.ToList();

		// When every participant team has one player, or there are no participants at all, the
		// game counts as free-for-all. The FFA palette then goes across the whole display list in
		// display order, non-participants included.
		if (realTeams.All(g => g.Count() == 1))
		{
			if (ColorOverride.IsEnabledForFfa)
				ApplyTeamColors(LatestState.PlayerStates, ColorOverride.FfaColors);
		}
		else
		{
			if (ColorOverride.IsEnabledForTeamGames)
			{
				foreach (var realTeamGroup in realTeams)
				{
					// Team t uses TeamColors[t - 1]; teams beyond the configured palettes keep
					// their colors.
					var teamColorsIndex = realTeamGroup.Key - 1;
					if (ColorOverride.TeamColors.Length > teamColorsIndex)
					{
						var teamSetting = ColorOverride.TeamColors[teamColorsIndex];
						ApplyTeamColors(realTeamGroup.ToList(), teamSetting);
					}
				}
			}
		}

		// Now see if some players have custom color preferences
		foreach (var player in LatestState.PlayerStates)
		{
			// Per-player rules run last, so they win over any palette color set above.
			var overrideColor = GetColorOverrideFor(player.OriginalState.Name);
			if (overrideColor != null)
				Watcher.ChangePlayerColor(player.OriginalState.PlayerIndex, overrideColor.Value);
		}
	}

	private void ApplyTeamColors(IList<TTransformedPlayerState> players, RtsTeamColorsSetting? setting)
	{
		if (setting == null)
			return;

		// Color i goes to player i in list order, and players beyond the palette's length keep
		// their colors. Example: three players and two colors recolor only the first two.
		for (int i = 0; i < players.Count; i++)
		{
			if (setting.Colors.Length <= i)
				break;

			var player = players[i];
			var color = setting.Colors[i];
			Watcher.ChangePlayerColor(player.OriginalState.PlayerIndex, color);
		}
	}

	protected float? ComputeRollingStatPerIntervalForPlayer(int playerIndex, TimeSpan aggregationInterval, Func<TPlayerState, int> selector)
	{
		// playerIndex here is a position in the watcher's raw state, not a display position.
		var player = Watcher.LatestState.PlayerStates?.ElementAtOrDefault(playerIndex);
		if (player == null)
			return null;

		var pastState = GetFirstHistoryStateInRollingInterval();
		var pastPlayer = pastState?.PlayerStates?.ElementAtOrDefault(playerIndex);
		if (pastPlayer == null)
			return null;

		int pastValue = selector(pastPlayer.Value);
		int currentValue = selector(player.Value);
		var actualDuration = TimeSpan.FromMilliseconds(Watcher.LatestState.ElapsedTimeInMs - pastState.Value.ElapsedTimeInMs);
		var variation = currentValue - pastValue;
		// The change is scaled to the requested interval. Example: with a 60 s interval, a value
		// going from 100 to 130 over 30 s gives a normalizer of 0.5 and a result of 60.
		var normalizer = actualDuration / aggregationInterval;
		float value = (float)(variation / normalizer);
		// Zero elapsed time makes the normalizer 0, which gives infinity or NaN; both are returned
		// as null.
		if (!float.IsFinite(value))
			return null;

		return value;
	}

	private TState? GetFirstHistoryStateInRollingInterval()
	{
		if (RollingStatsAverageInterval == null || Watcher.StateHistory.Count == 0)
			return null;

		// The interval is clamped to int.MaxValue before the cast. Example: at 90000 ms with a 60
		// s interval, the threshold is 30000, and the first history state at or after it is
		// returned.
		int targetThreshold = Watcher.LatestState.ElapsedTimeInMs - (int)Math.Min(int.MaxValue, RollingStatsAverageInterval.Value.TotalMilliseconds);
		return Watcher.StateHistory.FirstOrDefault(state => state.ElapsedTimeInMs >= targetThreshold);
	}

	/// <summary>
	/// Scoring counts as on when any team holds a non-null score.
	/// </summary>
	public bool IsTeamScoreEnabled => TeamOverrides.Any(t => t.Score != null);
	public void SetScoreActive(bool isScoreEnabled)
	{
		foreach (var team in TeamOverrides)
		{
			team.Score = isScoreEnabled ? 0 : null;
		}
	}

	public void AddScore(int reorderedTeamIndex, int increment)
	{
		var team = TeamOverrides.FirstOrDefault(t => t.ReorderedTeamIndex == reorderedTeamIndex);
		// A missing team or a null score ignores the increment.
		if (team?.Score == null)
			return;

		// Scores are clamped at 0: a score of 2 with increment -5 becomes 0.
		team.Score = Math.Max(0, team.Score.Value + increment);
	}

	public bool CanMovePlayerUp(int targetReorderedIndex)
	{
		return targetReorderedIndex > 0;
	}

	public bool CanMovePlayerDown(int targetReorderedIndex)
	{
		// Participants sort ahead of the others, so only positions before the last participant can
		// move down. With no player list, the lifted comparison is false.
		return targetReorderedIndex < LatestState.PlayerStates?.Count(p => p.OriginalState.IsParticipant) - 1;
	}

	public void MoveTeamDown(int reorderedTeamIndex)
	{
		// Moving team r down is the same swap as moving team r + 1 up.
		MoveTeamUp(reorderedTeamIndex + 1);
	}

	public void MoveTeamUp(int reorderedTeamIndex)
	{
		// Fetch the top player (which determines the team position)
		var player = LatestState.PlayerStates?.FirstOrDefault(p => p.ReorderedTeam == reorderedTeamIndex);
		// A team number with no players yields a default entry whose IsParticipant is false, so
		// nothing moves.
		if (player == null || player.Value.OriginalState.IsParticipant == false)
			return;

		// The team's top player is first in its team, so when it can move up, MovePlayer takes the
		// full-team branch.
		MovePlayer(player.Value.ReorderedIndex, true);
	}

	public void MovePlayer(int targetPlayerReorderedIndex, bool goUp)
	{
		// All lookups read LatestState, which still holds the positions from before this call; the
		// changes made here show only in the next transformed state.
		var player = LatestState.PlayerStates?.FirstOrDefault(p => p.ReorderedIndex == targetPlayerReorderedIndex);
		var o = PlayerOverrides.FirstOrDefault(p => p.ReorderedPlayerIndex == targetPlayerReorderedIndex);
		var teamOverride = TeamOverrides.FirstOrDefault(t => t.ReorderedTeamIndex == player?.ReorderedTeam);
		if ((goUp && !CanMovePlayerUp(targetPlayerReorderedIndex)) || (!goUp && !CanMovePlayerDown(targetPlayerReorderedIndex)) || player == null || o == null || teamOverride == null)
			return;

		var startingPlayersOfTeam = LatestState.PlayerStates?
			.Where(p => p.ReorderedTeam == player.Value.ReorderedTeam)
			.OrderBy(p => p.ReorderedIndex)
			.ToList()
			?? [];

		int swappedIndexModifier = goUp ? -1 : 1;

		// A player at its team's edge in the direction of travel moves its whole team past the
		// adjacent team. Otherwise it swaps with its neighbour.
		if ((goUp && startingPlayersOfTeam.FirstOrDefault().ReorderedIndex == targetPlayerReorderedIndex) ||
			(!goUp && startingPlayersOfTeam.LastOrDefault().ReorderedIndex == targetPlayerReorderedIndex))
		{
			// Full team swap

			// Swap teams
			var adjacentTeamPlayers = LatestState.PlayerStates?
				.Where(p => p.ReorderedTeam == player.Value.ReorderedTeam + swappedIndexModifier)
				.ToList()
				?? [];

			// Swap players
			var sortedPlayerOverrides = PlayerOverrides
				.OrderBy(po => po.ReorderedPlayerIndex)
				.ToList();
			foreach (var playerInTeam in startingPlayersOfTeam)
			{
				// Indexing the sorted overrides by display position relies on the
				// ReorderedPlayerIndex values forming exactly 0 to MaxPlayerCount - 1.
				var playerOverride = sortedPlayerOverrides[playerInTeam.ReorderedIndex];
				// Example: team A at positions 2 and 3 moving up past team B at 0 and 1 puts A's
				// players at 0 and 1 and B's players at 2 and 3.
				int newReorderedPlayerIndex = playerInTeam.ReorderedIndex + (goUp ? -1 : 1) * adjacentTeamPlayers.Count;
				playerOverride.ReorderedPlayerIndex = newReorderedPlayerIndex;
			}
			foreach (var adjacentTeamPlayer in adjacentTeamPlayers)
			{
				var playerOverride = sortedPlayerOverrides[adjacentTeamPlayer.ReorderedIndex];
				int newReorderedPlayerIndex = adjacentTeamPlayer.ReorderedIndex + (goUp ? 1 : -1) * startingPlayersOfTeam.Count;
				playerOverride.ReorderedPlayerIndex = newReorderedPlayerIndex;
			}

			// Swap
			var adjacentTo = TeamOverrides.FirstOrDefault(t => t.ReorderedTeamIndex == teamOverride.ReorderedTeamIndex + swappedIndexModifier);
			if (adjacentTo == null)
				return;

			// The adjacent team takes this team's old position, and this team moves one step in
			// the direction of travel.
			adjacentTo.ReorderedTeamIndex -= swappedIndexModifier;
			teamOverride.ReorderedTeamIndex += swappedIndexModifier;
		}
		else
		{
			// Swap players within a team
			var adjacentTo = PlayerOverrides.FirstOrDefault(p => p.ReorderedPlayerIndex == player.Value.ReorderedIndex + swappedIndexModifier);
			if (adjacentTo == null)
				return;

			// Example: moving position 3 down sets the neighbour at 4 to 3 and this player to 4.
			adjacentTo.ReorderedPlayerIndex -= swappedIndexModifier;
			o.ReorderedPlayerIndex += swappedIndexModifier;
		}

	}
	public void Dispose()
	{
		Dispose(isDisposing: true);
		GC.SuppressFinalize(this);
	}

	private void Dispose(bool isDisposing)
	{
		// Only the explicit Dispose path releases the watcher; a false flag does nothing.
		if (!isDisposing)
			return;

		Watcher.Dispose();
	}
}
