/*
 * Maps page keys to view and view-model types and swaps the content of named regions. NavigateTo
 * resolves the target view model, lets the current view model refuse the navigation or keep
 * itself, and sends leave and arrive notifications. It then resolves the view, sets the view model
 * as its DataContext and stores both in the region, whose change notification updates any attached
 * ContentControl. Callback exceptions are traced rather than thrown, so a failing view model
 * cannot stop navigation midway.
 */
using LiteRegion.Core;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics;
using System.Windows;

namespace LiteRegion.WPF
{
    public class NavigationService : INavigationService
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly Dictionary<string, (Type ViewType, Type ViewModelType)> _pages = new();
        /// <summary>
        /// Regions are created on first request by either GetRegion or NavigateTo. Navigating to a
        /// region before any control names it still stores the view for a control that attaches
        /// later.
        /// </summary>
        private readonly Dictionary<string, Region> _regions = new();

        public NavigationService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public IRegion GetRegion(string regionName)
        {
            if (!_regions.TryGetValue(regionName, out var region))
            {
                region = new Region();
                _regions[regionName] = region;
            }
            return region;
        }

        public void Configure<TView, TViewModel>(string? pageKey = null) where TView : class where TViewModel : class
        {
            var key = pageKey ?? typeof(TView).Name;
            var entry = (typeof(TView), typeof(TViewModel));
            // Re-registering a key with the same pair is a no-op; a different pair throws.
            if (_pages.TryGetValue(key, out var existing) && (existing.ViewType != entry.Item1 || existing.ViewModelType != entry.Item2))
            {
                throw new ArgumentException(
                    $"Page key '{key}' is already registered for {existing.ViewType.Name}/{existing.ViewModelType.Name}, " +
                    $"cannot re-register for {entry.Item1.Name}/{entry.Item2.Name}.");
            }
            _pages[key] = entry;
        }

        public void NavigateTo(string regionName, string pageKey, Action<NavigationContext>? configureContext = null)
        {
            if (!_pages.TryGetValue(pageKey, out var pageType))
            {
                throw new ArgumentException($"Page '{pageKey}' is not registered.");
            }

            var context = new NavigationContext(regionName, pageKey);
            configureContext?.Invoke(context);

            var targetRegion = GetRegion(regionName);

            // 当前 ViewModel 可通过 IConfirmNavigation 拒绝导航
            if (targetRegion.CurrentViewModel is IConfirmNavigation confirmNav)
            {
                // A throw in ConfirmNavigationRequest yields default(bool), which is false,
                // through SafeInvoke, so a failing check cancels the navigation.
                if (!SafeInvoke(() => confirmNav.ConfirmNavigationRequest(context), pageKey, nameof(IConfirmNavigation.ConfirmNavigationRequest)))
                    return;
            }

            var (viewType, viewModelType) = pageType;
            // The view model is resolved before the notifications. With the default singleton
            // lifetime it is the same instance on every call, which the next check relies on.
            var newViewModel = _serviceProvider.GetRequiredService(viewModelType);

            // 同一 ViewModel 实例重复导航且目标接受重复导航，则跳过
            if (ReferenceEquals(targetRegion.CurrentViewModel, newViewModel)
                && newViewModel is INavigationAware sameAware
                && SafeInvoke(() => sameAware.IsNavigationTarget(context), pageKey, nameof(INavigationAware.IsNavigationTarget)))
            {
                return;
            }

            // 发送"导航离开"通知 —— INavigationAware 作为独立可选接口
            if (targetRegion.CurrentViewModel is INavigationAware oldAware)
            {
                SafeInvoke(() => oldAware.OnNavigatedFrom(context), pageKey, nameof(INavigationAware.OnNavigatedFrom));
            }

            // 发送"导航至"通知
            if (newViewModel is INavigationAware newAware)
            {
                SafeInvoke(() => newAware.OnNavigatedTo(context), pageKey, nameof(INavigationAware.OnNavigatedTo));
            }

            // The view is resolved after the notifications, and the cast requires a
            // FrameworkElement.
            var newView = (FrameworkElement)_serviceProvider.GetRequiredService(viewType);
            newView.DataContext = newViewModel;

            // The view is set before the view model, so a handler reacting to CurrentView still
            // sees the old CurrentViewModel.
            targetRegion.CurrentView = newView;
            targetRegion.CurrentViewModel = newViewModel;
        }

        /// <summary>
        /// Used for bool callbacks. On an exception it returns default(T), false for bool, which
        /// callers read as refusal.
        /// </summary>
        private static T? SafeInvoke<T>(Func<T?> action, string pageKey, string callbackName)
        {
            try
            {
                return action();
            }
            catch (Exception ex)
            {
                Trace.TraceError($"LiteRegion: {callbackName} for '{pageKey}' threw: {ex}");
                return default;
            }
        }

        private static void SafeInvoke(Action action, string pageKey, string callbackName)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Trace.TraceError($"LiteRegion: {callbackName} for '{pageKey}' threw: {ex}");
            }
        }

        public void NavigateTo<TViewModel>(string regionName, Action<NavigationContext>? configureContext = null)
            where TViewModel : class
        {
            var pageKey = FindPageKey<TViewModel>();
            NavigateTo(regionName, pageKey, configureContext);
        }

        /// <summary>
        /// Linear scan of the registered pages. When several keys share a view-model type, the
        /// first one enumerated wins; an unregistered view model throws.
        /// </summary>
        private string FindPageKey<TViewModel>() where TViewModel : class
        {
            var vmType = typeof(TViewModel);
            foreach (var kvp in _pages)
            {
                if (kvp.Value.ViewModelType == vmType)
                {
                    return kvp.Key;
                }
            }

            throw new ArgumentException($"ViewModel '{typeof(TViewModel).Name}' is not registered.");
        }
    }
}
