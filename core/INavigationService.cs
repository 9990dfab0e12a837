namespace LiteRegion.Core
{
    /// <summary>
    /// Registers pages under keys and swaps the view and view model shown in a named region.
    /// </summary>
    public interface INavigationService
    {
        IRegion GetRegion(string regionName);

        /// <summary>
        /// Registers a page; the key defaults to the view's type name.
        /// </summary>
        void Configure<TView, TViewModel>(string? pageKey = null) where TView : class where TViewModel : class;

        void NavigateTo(string regionName, string pageKey, Action<NavigationContext>? configureContext = null);

        void NavigateTo<TViewModel>(string regionName, Action<NavigationContext>? configureContext = null) where TViewModel : class;
    }
}
