/*
 * Stand-in for the host program's overlays. The host opens an overlay page, hands the overlay its
 * query string and, once the page is ready, its IJSRuntime; from then on the overlay drives the
 * page's template through the script functions named below. Before that, nothing is sent.
 */
using Microsoft.Extensions.Primitives;
using Microsoft.JSInterop;

namespace BattleScry.Common;

public interface IGameOverlay : IDisposable
{
    /// <summary>The overlay's type, as the host's overlay address names it.</summary>
    string OverlayTypeIdentifier { get; }

    Task<bool> CanShowAsync();

    Task InitializeQueryParameters(Dictionary<string, StringValues> queryParameters);

    Task OnOverlayReadyAsync(IJSRuntime jsRuntime);
}

public abstract class GameOverlay : IGameOverlay
{
    // The overlay page's script functions.
    public const string InitializeTemplateFunction = "battleScry.initializeTemplate";
    public const string UpdateTemplateFunction = "battleScry.updateTemplate";
    public const string InvokeTemplateFunction = "battleScry.invokeTemplate";
    public const string ShowFunction = "battleScry.show";
    public const string HideFunction = "battleScry.hide";

    private IJSRuntime? _jsRuntime;

    public abstract string OverlayTypeIdentifier { get; }

    public abstract Task<bool> CanShowAsync();

    public virtual Task InitializeQueryParameters(Dictionary<string, StringValues> queryParameters) =>
        Task.CompletedTask;

    public virtual Task OnOverlayReadyAsync(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
        return Task.CompletedTask;
    }

    public virtual void Dispose()
    {
    }

    protected Task InitializeTemplateAsync(object? state) => CallPageAsync(InitializeTemplateFunction, state);

    protected Task UpdateTemplateAsync(object? state) => CallPageAsync(UpdateTemplateFunction, state);

    /// <summary>Calls the template's hook <paramref name="name"/> with the arguments.</summary>
    protected Task InvokeTemplatedJavaScriptAsync(string name, params object?[] args) =>
        CallPageAsync(InvokeTemplateFunction, name, args);

    protected void RequestOverlayShow() => _ = CallPageAsync(ShowFunction);

    protected void RequestOverlayHide() => _ = CallPageAsync(HideFunction);

    private async Task CallPageAsync(string function, params object?[] args)
    {
        if (_jsRuntime == null)
            return;

        try
        {
            await _jsRuntime.InvokeVoidAsync(function, args);
        }
        catch (JSDisconnectedException)
        {
            // The page has closed.
        }
    }
}
