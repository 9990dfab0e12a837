namespace LiteRegion.Core
{
    public enum DialogCloseReason
    {
        /// <summary>The view model requested the close.</summary>
        Normal,
        /// <summary>The user closed the window.</summary>
        WindowClosed,
        /// <summary>The caller's cancellation token was cancelled.</summary>
        Cancelled
    }
}
