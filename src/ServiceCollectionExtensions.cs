/*
 * Wires LiteRegion into Microsoft.Extensions.DependencyInjection in two phases. AddLiteRegion
 * registers the navigation and dialog services as singletons and runs the builder callback.
 * UseLiteRegion, called on the built provider, hands the navigation service to RegionManager and
 * replays the builder's queued registrations.
 */
using LiteRegion.Core;
using Microsoft.Extensions.DependencyInjection;

namespace LiteRegion.WPF
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddLiteRegion(this IServiceCollection services, Action<LiteRegionBuilder>? configure = null)
        {
            services.AddSingleton<INavigationService, NavigationService>();
            services.AddSingleton<IDialogService, DialogService>();

            if (configure != null)
            {
                var builder = new LiteRegionBuilder(services);
                configure(builder);

                // The builder is stored only when configure is given. Without it, UseLiteRegion
                // finds no builder and skips page, dialog and preload setup.
                services.AddSingleton(builder);
            }

            return services;
        }

        public static IServiceProvider UseLiteRegion(this IServiceProvider serviceProvider)
        {
            var nav = serviceProvider.GetRequiredService<INavigationService>();
            RegionManager.SetNavigationService(nav);

            var builder = serviceProvider.GetService<LiteRegionBuilder>();
            if (builder != null)
            {
                foreach (var config in builder.NavigationConfigurations)
                {
                    config(nav);
                }

                var dialog = serviceProvider.GetRequiredService<IDialogService>();
                foreach (var config in builder.DialogConfigurations)
                {
                    config(dialog);
                }

                // Preloading runs after the mappings are applied. Resolving a singleton here
                // creates and caches it ahead of its first use.
                foreach (var type in builder.PreloadTypes)
                {
                    serviceProvider.GetRequiredService(type);
                }
            }

            return serviceProvider;
        }
    }
}
