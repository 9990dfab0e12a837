/*
 * Shows a registered view and view-model pair as a modal WPF window owned by the main window, and
 * turns the window's lifetime into an awaitable IDialogResult. RegisterDialog maps a name to the
 * pair. ShowDialogAsync resolves both types from the service provider and does all window work
 * through the application dispatcher. Its TaskCompletionSource is completed by one of three paths:
 * the view model raising RequestCloseAsync, the cancellation token, or the window being closed
 * directly. Local flags shared by these paths (closed, closing, shown) let the first path settle
 * the result and make the others return without effect.
 */
using LiteRegion.Core;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics;
using System.Windows;

namespace LiteRegion.WPF
{
    public class DialogService : IDialogService
    {
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Maps a dialog name to its view and view-model types, filled by RegisterDialog and read
        /// by ShowDialogAsync.
        /// </summary>
        private readonly Dictionary<string, (Type ViewType, Type ViewModelType)> _dialogs = new();

        public DialogService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public void RegisterDialog<TView, TViewModel>(string name)
        {
            var entry = (typeof(TView), typeof(TViewModel));
            // Registering the same pair under a name again leaves the entry unchanged. A different
            // pair throws: "Confirm" registered for ConfirmView/ConfirmViewModel and then for
            // AlertView/AlertViewModel fails on the second call.
            if (_dialogs.TryGetValue(name, out var existing) && (existing.ViewType != entry.Item1 || existing.ViewModelType != entry.Item2))
            {
                throw new ArgumentException(
                    $"Dialog '{name}' is already registered for {existing.ViewType.Name}/{existing.ViewModelType.Name}, " +
                    $"cannot re-register for {entry.Item1.Name}/{entry.Item2.Name}.");
            }
            _dialogs[name] = entry;
        }

        public async Task<IDialogResult> ShowDialogAsync(string name, IDialogParameters? parameters = null, CancellationToken cancellationToken = default)
        {
            // The name is checked before the token, so an unknown name throws even when
            // cancellation was already requested.
            if (!_dialogs.TryGetValue(name, out var entry))
            {
                throw new ArgumentException($"Dialog {name} is not registered.");
            }

            parameters ??= new DialogParameters();

            // An already-cancelled token returns Cancelled without entering the dispatcher or
            // resolving any service.
            if (cancellationToken.IsCancellationRequested)
            {
                return new DialogResult(ButtonResult.Cancelled, new DialogParameters());
            }

            // InvokeAsync with an async lambda yields a DispatcherOperation whose Task is a
            // Task<Task<IDialogResult>>. Unwrap flattens it, so callers await the dialog result
            // itself rather than only the start of the lambda.
            return await Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                var tcs = new TaskCompletionSource<IDialogResult>();
                // The view type must be a Window or this cast throws. The lifetime chosen at
                // registration decides whether each call gets a fresh window and view model.
                var view = (Window)_serviceProvider.GetRequiredService(entry.ViewType);
                var viewModel = _serviceProvider.GetRequiredService(entry.ViewModelType);

                view.DataContext = viewModel;

                // closed means the result is settled and handlers are unhooked. closing means a
                // cancellation-driven close is consulting the view model, so close requests are
                // ignored meanwhile. shown means ShowDialog has started; before that, a close
                // request is only stored.
                bool closed = false;
                bool closing = false;
                bool shown = false;
                IDialogResult? pendingCloseResult = null;
                CancellationTokenRegistration cancellationRegistration = default;
                Func<IDialogResult, Task>? requestCloseHandler = null;

                // Exceptions from OnDialogClosed are traced and swallowed, so they cannot fault
                // the dialog task after its result is set.
                void OnClosedInternal(DialogCloseReason reason)
                {
                    if (viewModel is IDialogAware aware)
                    {
                        try
                        {
                            aware.OnDialogClosed(reason);
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceError($"LiteRegion: OnDialogClosed threw: {ex}");
                        }
                    }
                }

                void UnregisterRequestClose()
                {
                    if (requestCloseHandler != null && viewModel is IDialogAware aware)
                    {
                        aware.RequestCloseAsync -= requestCloseHandler;
                    }
                }

                // Runs for closes not started by HandleRequestClose, which unhooks this handler
                // first. A close driven by the cancellation path reports Cancelled with reason
                // Cancelled. Any other close, such as the title-bar button, reports None with
                // reason WindowClosed.
                void ViewClosedHandler(object? sender, EventArgs e)
                {
                    if (closed)
                    {
                        return;
                    }
                    closed = true;
                    view.Closed -= ViewClosedHandler;
                    cancellationRegistration.Dispose();
                    UnregisterRequestClose();
                    var buttonResult = cancellationToken.IsCancellationRequested ? ButtonResult.Cancelled : ButtonResult.None;
                    tcs.TrySetResult(new DialogResult(buttonResult, new DialogParameters()));
                    OnClosedInternal(cancellationToken.IsCancellationRequested ? DialogCloseReason.Cancelled : DialogCloseReason.WindowClosed);
                }

                // The flags are set and the Closed handler removed before view.Close, so the close
                // does not also report a None result. The result is set before closing, so the
                // caller receives the view model's result.
                async Task HandleRequestClose(IDialogResult result)
                {
                    if (closed || closing)
                    {
                        return;
                    }

                    // 尚未显示（ShowDialog 之前）：暂存结果，由显示前的检查统一处理。
                    if (!shown)
                    {
                        pendingCloseResult = result;
                        await Task.CompletedTask;
                        return;
                    }

                    closed = true;
                    view.Closed -= ViewClosedHandler;
                    cancellationRegistration.Dispose();
                    UnregisterRequestClose();

                    tcs.TrySetResult(result);
                    view.Close();
                    OnClosedInternal(DialogCloseReason.Normal);

                    await Task.CompletedTask;
                }

                // 1. 先订阅 RequestCloseAsync 和 OnDialogOpenedAsync，确保用户在初始化期间调用 RequestCloseAsync 能被捕获。
                if (viewModel is IDialogAware dialogAware)
                {
                    requestCloseHandler = HandleRequestClose;
                    dialogAware.RequestCloseAsync += requestCloseHandler;

                    try
                    {
                        // Exceptions other than a cancellation of this token propagate out of the
                        // dispatcher lambda and fault the returned task.
                        await dialogAware.OnDialogOpenedAsync(parameters, cancellationToken);
                    }
                    catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                    {
                        dialogAware.RequestCloseAsync -= requestCloseHandler;
                        return new DialogResult(ButtonResult.Cancelled, new DialogParameters());
                    }
                }

                // 2. 订阅取消请求
                cancellationRegistration = cancellationToken.Register(() =>
                {
                    if (closed)
                    {
                        return;
                    }
                    _ = HandleCancellationRequested();
                });

                async Task HandleCancellationRequested()
                {
                    closing = true;
                    try
                    {
                        // Returning false from OnDialogClosingAsync vetoes the cancellation.
                        // closing is reset and the window stays open, so later close requests work
                        // again. A throw is traced and treated as consent to close.
                        if (viewModel is IDialogAware dialogAware && !await dialogAware.OnDialogClosingAsync(DialogCloseReason.Cancelled))
                        {
                            closing = false;
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError($"LiteRegion: OnDialogClosingAsync threw: {ex}");
                    }
                    // view.Close raises Closed, and ViewClosedHandler then settles the result as
                    // Cancelled because the token is cancelled.
                    Application.Current?.Dispatcher.InvokeAsync(() =>
                    {
                        if (!closed)
                        {
                            view.Close();
                        }
                    });
                }

                view.Closed += ViewClosedHandler;

                // Owner is the main window if one exists; WindowStartupLocation centers the dialog
                // relative to that owner.
                view.Owner = Application.Current?.MainWindow;
                view.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // Cancelled during opening without an exception: the window is never shown, and
                // the view model no longer holds it through its close-request handler.
                if (cancellationToken.IsCancellationRequested)
                {
                    UnregisterRequestClose();
                    tcs.TrySetResult(new DialogResult(ButtonResult.Cancelled, new DialogParameters()));
                }
                else if (pendingCloseResult != null)
                {
                    // 视图尚未显示 —— 结果已在 HandleRequestClose 中暂存。
                    closed = true;
                    view.Closed -= ViewClosedHandler;
                    cancellationRegistration.Dispose();
                    if (requestCloseHandler != null && viewModel is IDialogAware dialogAware2)
                    {
                        dialogAware2.RequestCloseAsync -= requestCloseHandler;
                    }
                    tcs.TrySetResult(pendingCloseResult);
                    OnClosedInternal(DialogCloseReason.Normal);
                }
                else
                {
                    shown = true;
                    // ShowDialog blocks this dispatcher callback in a nested message loop until
                    // the window closes. Close requests and the dispatched cancellation close
                    // still run on this thread during that time.
                    view.ShowDialog();
                    // ShowDialog 返回后若仍有暂存结果且任务未完成，则以该结果完成，确保调用方不会死锁。
                    if (pendingCloseResult != null && !closed)
                    {
                        closed = true;
                        cancellationRegistration.Dispose();
                        if (requestCloseHandler != null && viewModel is IDialogAware dialogAware2)
                        {
                            dialogAware2.RequestCloseAsync -= requestCloseHandler;
                        }
                        tcs.TrySetResult(pendingCloseResult);
                        view.Close();
                        OnClosedInternal(DialogCloseReason.Normal);
                    }
                }

                return await tcs.Task;
            }).Task.Unwrap();
        }
    }
}
