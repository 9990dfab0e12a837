namespace LiteRegion.Core
{
    public enum ButtonResult
    {
        /// <summary>The window was closed by the user.</summary>
        None,
        /// <summary>The dialog's own Cancel button.</summary>
        Cancel,
        /// <summary>The dialog's own OK button.</summary>
        OK,
        /// <summary>The caller's cancellation token was cancelled.</summary>
        Cancelled
    }
}
