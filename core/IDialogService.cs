namespace LiteRegion.Core
{
    /// <summary>
    /// Registers dialog windows under names and shows them modally.
    /// </summary>
    public interface IDialogService
    {
        void RegisterDialog<TView, TViewModel>(string name);

        Task<IDialogResult> ShowDialogAsync(string name, IDialogParameters? parameters = null, CancellationToken cancellationToken = default);
    }
}
