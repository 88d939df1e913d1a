/*
 * Stand-in for the memory library's state watcher: polls ReadState at the given rate while
 * running. Each update reads the state, stores it as LatestState, then calls OnBeforeUpdate,
 * raises StateUpdated and calls OnAfterUpdate. An update that throws is logged and watching goes on.
 */
namespace MindControl.State;

public class StateEventArgs<T>(T state) : EventArgs
{
    public T State { get; } = state;
}

public abstract class StateWatcher<T>(int updatesPerSecond)
{
    private readonly object _updateLock = new();
    private CancellationTokenSource? _cancellation;

    public bool IsRunning => _cancellation != null;

    public T LatestState { get; private set; } = default!;

    public event EventHandler<StateEventArgs<T>>? StateUpdated;

    protected abstract T ReadState();

    protected virtual void OnBeforeUpdate(T previousState, T newState)
    {
    }

    protected virtual void OnAfterUpdate(T previousState, T newState)
    {
    }

    public void Start()
    {
        if (_cancellation != null)
            return;

        _cancellation = new CancellationTokenSource();
        var cancellationToken = _cancellation.Token;
        _ = Task.Run(() => WatchAsync(cancellationToken));
    }

    public void Stop()
    {
        _cancellation?.Cancel();
        _cancellation = null;
    }

    /// <summary>
    /// Runs one update: what the polling loop does at each tick.
    /// </summary>
    public void UpdateState()
    {
        lock (_updateLock)
        {
            var previousState = LatestState;
            var newState = ReadState();
            LatestState = newState;
            OnBeforeUpdate(previousState, newState);
            StateUpdated?.Invoke(this, new StateEventArgs<T>(newState));
            OnAfterUpdate(previousState, newState);
        }
    }

    private async Task WatchAsync(CancellationToken cancellationToken)
    {
        using var timer = new PeriodicTimer(TimeSpan.FromSeconds(1.0 / updatesPerSecond));
        try
        {
            do
            {
                try
                {
                    UpdateState();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"{GetType().Name}: update failed: {e}");
                }
            } while (await timer.WaitForNextTickAsync(cancellationToken));
        }
        catch (OperationCanceledException)
        {
        }
    }
}
