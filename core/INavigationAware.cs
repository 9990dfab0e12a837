namespace LiteRegion.Core
{
    /// <summary>
    /// Implemented by a page view model to be told when it is navigated to and from.
    /// </summary>
    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);
        void OnNavigatedFrom(NavigationContext navigationContext);

        /// <summary>
        /// Returning true when the same instance is navigated to again skips that navigation.
        /// </summary>
        bool IsNavigationTarget(NavigationContext navigationContext);
    }
}
