/*
 * Collects LiteRegion registrations during service configuration. Each call adds the view and
 * view-model types to the service collection at once. It also queues an action that records the
 * page key or dialog name, replayed on the navigation and dialog services once the provider
 * exists. Every call returns the builder so calls can be chained.
 */
using LiteRegion.Core;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;

namespace LiteRegion.WPF
{
    public class LiteRegionBuilder
    {
        internal IServiceCollection Services { get; }
        internal List<Action<INavigationService>> NavigationConfigurations { get; } = new();
        internal List<Action<IDialogService>> DialogConfigurations { get; } = new();
        internal List<Type> PreloadTypes { get; } = new();

        internal LiteRegionBuilder(IServiceCollection services)
        {
            Services = services;
        }

        public LiteRegionBuilder RegisterForNavigation<TView, TViewModel>(bool preload)
            where TView : FrameworkElement
            where TViewModel : class
        {
            return RegisterForNavigation<TView, TViewModel>(null, ServiceLifetime.Singleton, preload);
        }

        public LiteRegionBuilder RegisterForNavigation<TView, TViewModel>(string? pageKey = null, ServiceLifetime lifetime = ServiceLifetime.Singleton, bool preload = false)
            where TView : FrameworkElement
            where TViewModel : class
        {
            // The key defaults to the view type name, so RegisterForNavigation<HomeView,
            // HomeViewModel>() is reached as "HomeView".
            var key = pageKey ?? typeof(TView).Name;

            // Descriptors are added, not replaced. Registering the same type again adds a second
            // descriptor, and resolution uses the last one.
            Services.Add(new ServiceDescriptor(typeof(TView), typeof(TView), lifetime));
            Services.Add(new ServiceDescriptor(typeof(TViewModel), typeof(TViewModel), lifetime));

            if (preload)
            {
                // Only the view-model type is queued. UseLiteRegion resolves it, which creates a
                // singleton ahead of the first navigation.
                PreloadTypes.Add(typeof(TViewModel));
            }

            NavigationConfigurations.Add(nav => nav.Configure<TView, TViewModel>(key));

            return this;
        }

        /// <summary>
        /// 注册对话框
        /// </summary>
        public LiteRegionBuilder RegisterDialog<TView, TViewModel>()
            where TView : Window
            where TViewModel : class
        {
            // Dialogs default to Transient, so each ShowDialogAsync call gets a new window and
            // view model.
            return RegisterDialog<TView, TViewModel>(null, ServiceLifetime.Transient);
        }

        public LiteRegionBuilder RegisterDialog<TView, TViewModel>(string? name = null, ServiceLifetime lifetime = ServiceLifetime.Transient)
            where TView : Window
            where TViewModel : class
        {
            var dialogName = name ?? typeof(TView).Name;

            Services.Add(new ServiceDescriptor(typeof(TView), typeof(TView), lifetime));
            Services.Add(new ServiceDescriptor(typeof(TViewModel), typeof(TViewModel), lifetime));

            DialogConfigurations.Add(dialog => dialog.RegisterDialog<TView, TViewModel>(dialogName));
            return this;
        }
    }
}
