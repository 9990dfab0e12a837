/*
 * Unit tests for the navigation and dialog services that run without a window. They cover region
 * change notifications, the rules for page keys and dialog names that are registered twice, and
 * navigating by a view model that no page registers. Four empty classes stand in as views and view
 * models, and the services only record their types.
 */
using LiteRegion.Core;
using LiteRegion.WPF;
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel;
using Xunit;

namespace LiteRegion.Tests
{
    /// <summary>
    /// Resolves the services as a program does after AddLiteRegion. AddLiteRegion itself can't run
    /// here: it loads LiteRegionBuilder, whose constraints name WPF types, so the provider gets the
    /// same two singletons that AddLiteRegion adds. Only code that names no WPF type runs here.
    /// </summary>
    public class LiteRegionTests
    {
        private class PageView { }
        private class OtherView { }
        private class PageViewModel { }
        private class OtherViewModel { }

        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own provider and
        /// registrations don't carry over between tests.
        /// </summary>
        private readonly IServiceProvider _provider = new ServiceCollection()
            .AddSingleton<INavigationService, NavigationService>()
            .AddSingleton<IDialogService, DialogService>()
            .BuildServiceProvider();

        /// <summary>
        /// Both are singletons, so every use of this property within a test returns the same
        /// service and sees the same registrations.
        /// </summary>
        private INavigationService Navigation => _provider.GetRequiredService<INavigationService>();

        [Fact]
        public void Region_NotifiesOnlyWhenANewInstanceIsSet()
        {
            var region = Navigation.GetRegion("Main");
            var changed = new List<string?>();
            ((INotifyPropertyChanged)region).PropertyChanged += (_, e) => changed.Add(e.PropertyName);
            var view = new object();
            var viewModel = new object();

            // Setting the same instances a second time must not raise notifications, so only the
            // first two assignments count.
            region.CurrentView = view;
            region.CurrentViewModel = viewModel;
            region.CurrentView = view;
            region.CurrentViewModel = viewModel;

            Assert.Equal(new[] { nameof(IRegion.CurrentView), nameof(IRegion.CurrentViewModel) }, changed);
        }

        [Fact]
        public void Configure_DefaultsTheKeyToTheViewName_AcceptsTheSamePairAndRejectsAnother()
        {
            Navigation.Configure<PageView, PageViewModel>();

            // The key "PageView" is already taken by another view and view model pair, so this
            // registration is rejected.
            Assert.Throws<ArgumentException>(() => Navigation.Configure<OtherView, OtherViewModel>(nameof(PageView)));
            // Registering the same pair again under the same key is accepted without an exception.
            Navigation.Configure<PageView, PageViewModel>(nameof(PageView));
        }

        [Fact]
        public void NavigateTo_ViewModelThatNoPageRegisters_Throws()
        {
            Navigation.Configure<PageView, PageViewModel>();

            // Only PageViewModel is registered, so no page key can be found for OtherViewModel.
            Assert.Throws<ArgumentException>(() => Navigation.NavigateTo<OtherViewModel>("Main"));
        }

        [Fact]
        public void RegisterDialog_AcceptsTheSamePairAndRejectsAnother()
        {
            var dialogs = _provider.GetRequiredService<IDialogService>();
            dialogs.RegisterDialog<PageView, PageViewModel>("Confirm");
            dialogs.RegisterDialog<PageView, PageViewModel>("Confirm");

            // The same name with a different view type is a conflict, even though the view model
            // type is the same.
            Assert.Throws<ArgumentException>(() => dialogs.RegisterDialog<OtherView, PageViewModel>("Confirm"));
        }
    }
}
