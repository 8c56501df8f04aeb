// Stands in for Syncfusion.Blazor's SfDialogService (not served by any registry): queues alerts that the
// SfDialogProvider rendered by the app's layout shows one at a time.
namespace Syncfusion.Blazor.Popups;

public sealed class SfDialogService
{
    private readonly List<Alert> _alerts = new();
    private int _providers;

    internal event Action? Changed;
    internal Alert? Current => _alerts.Count > 0 ? _alerts[0] : null;

    /// <summary>Shows <paramref name="content"/> with an OK button; completes with true when OK is pressed.</summary>
    /// <exception cref="InvalidOperationException">No SfDialogProvider is rendered to show the alert.</exception>
    public Task<bool> AlertAsync(string content, string? title = null)
    {
        if (_providers == 0)
            throw new InvalidOperationException("AlertAsync needs an <SfDialogProvider /> rendered in the app's layout.");
        var alert = new Alert(title, content);
        _alerts.Add(alert);
        Changed?.Invoke();
        return alert.Done.Task;
    }

    internal void Attach(Action changed) { _providers++; Changed += changed; }
    internal void Detach(Action changed) { _providers--; Changed -= changed; }

    internal void Close(Alert alert, bool result)
    {
        _alerts.Remove(alert);
        Changed?.Invoke();
        alert.Done.TrySetResult(result);
    }

    internal sealed class Alert(string? title, string content)
    {
        public string? Title { get; } = title;
        public string Content { get; } = content;
        public TaskCompletionSource<bool> Done { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
    }
}
