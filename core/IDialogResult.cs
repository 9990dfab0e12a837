namespace LiteRegion.Core
{
    /// <summary>
    /// How a dialog closed, and the parameters it handed back.
    /// </summary>
    public interface IDialogResult
    {
        ButtonResult Result { get; }
        IDialogParameters Parameters { get; }
    }
}
