namespace LiteRegion.Core
{
    /// <summary>
    /// Implemented by a dialog view model to take part in opening and closing its dialog.
    /// </summary>
    public interface IDialogAware
    {
        /// <summary>
        /// Raised by the view model to close the dialog with the given result.
        /// </summary>
        event Func<IDialogResult, Task>? RequestCloseAsync;

        /// <summary>
        /// Runs before the window is shown; a cancelled token keeps it from showing.
        /// </summary>
        Task OnDialogOpenedAsync(IDialogParameters parameters, CancellationToken cancellationToken);

        /// <summary>
        /// Asked when cancellation would close the dialog; false keeps it open.
        /// </summary>
        Task<bool> OnDialogClosingAsync(DialogCloseReason reason);

        void OnDialogClosed(DialogCloseReason reason);
    }
}
