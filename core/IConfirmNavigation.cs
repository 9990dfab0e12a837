namespace LiteRegion.Core
{
    /// <summary>
    /// Implemented by the current page's view model to allow or refuse navigating away from it.
    /// </summary>
    public interface IConfirmNavigation
    {
        bool ConfirmNavigationRequest(NavigationContext navigationContext);
    }
}
