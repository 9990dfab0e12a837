/*
 * Provides the RegionName attached property that binds a ContentControl to a navigation region.
 * Setting the name creates a RegionAttachment, kept on the control through a private attached
 * property. The attachment copies the region's CurrentView into Content and follows later changes.
 * Changing or clearing the name detaches the previous attachment first. The navigation service
 * comes from a static field set by UseLiteRegion, which must therefore run before any element sets
 * RegionName.
 */
using LiteRegion.Core;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LiteRegion.WPF
{
    public static class RegionManager
    {
        private static INavigationService? _navigationService;

        public static string? GetRegionName(DependencyObject obj)
        {
            return (string?)obj.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject obj, string? value)
        {
            obj.SetValue(RegionNameProperty, value);
        }

        internal static void SetNavigationService(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements other than ContentControl are ignored without error.
            if (d is not ContentControl contentControl)
            {
                return;
            }

            if (_navigationService == null)
            {
                throw new InvalidOperationException("LiteRegion 尚未初始化：RegionManager.RegionName 附加属性的求值早于 UseLiteRegion() 调用。请确保在 App 启动时先调用 UseLiteRegion()，再创建绑定 RegionName 的视图。");
            }

            var oldAttachment = (RegionAttachment?)contentControl.GetValue(RegionAttachmentProperty);
            oldAttachment?.Detach();

            // A null or empty name leaves the control with no attachment, and Content is already
            // cleared by the detach above.
            if (e.NewValue is not string regionName || string.IsNullOrEmpty(regionName))
            {
                contentControl.SetValue(RegionAttachmentProperty, null);
                return;
            }

            var newAttachment = new RegionAttachment(contentControl, _navigationService, regionName);
            contentControl.SetValue(RegionAttachmentProperty, newAttachment);
            newAttachment.Attach();
        }

        private sealed class RegionAttachment
        {
            private readonly ContentControl _control;
            private readonly INavigationService _navigationService;
            private readonly string _regionName;
            private IRegion? _region;

            public RegionAttachment(ContentControl control, INavigationService navigationService, string regionName)
            {
                _control = control;
                _navigationService = navigationService;
                _regionName = regionName;
            }

            public void Attach()
            {
                // Detaching first makes Attach repeatable without stacking handlers. It also drops
                // the Loaded subscription left behind by an unload.
                Detach();
                _region = _navigationService.GetRegion(_regionName);
                _control.Content = _region.CurrentView;
                // Only regions implementing INotifyPropertyChanged are followed. Other regions
                // show only the view present at attach time.
                if (_region is INotifyPropertyChanged observable)
                {
                    observable.PropertyChanged += OnRegionPropertyChanged;
                }
                // Unloading the control (its view navigated away or its window closed) detaches
                // it from the long-lived region; loading it again attaches it again.
                _control.Unloaded += OnControlUnloaded;
            }

            public void Detach()
            {
                _control.Unloaded -= OnControlUnloaded;
                _control.Loaded -= OnControlLoaded;
                if (_region is INotifyPropertyChanged observable)
                {
                    observable.PropertyChanged -= OnRegionPropertyChanged;
                }
                _region = null;
                _control.Content = null;
            }

            /// <summary>
            /// Detach clears Content, releasing the view from this control. The Loaded handler
            /// restores the region's current view, which may have changed while the control was
            /// unloaded.
            /// </summary>
            private void OnControlUnloaded(object sender, RoutedEventArgs e)
            {
                Detach();
                _control.Loaded += OnControlLoaded;
            }

            private void OnControlLoaded(object sender, RoutedEventArgs e)
            {
                Attach();
            }

            private void OnRegionPropertyChanged(object? sender, PropertyChangedEventArgs e)
            {
                // Only CurrentView changes update Content; the view model reaches the view through
                // its DataContext.
                if (e.PropertyName == nameof(Region.CurrentView) && _region != null)
                {
                    _control.Content = _region.CurrentView;
                }
            }
        }

        private static readonly DependencyProperty RegionAttachmentProperty = DependencyProperty.RegisterAttached(
            "RegionAttachment", typeof(RegionAttachment), typeof(RegionManager), new PropertyMetadata(null));

        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager),
            new PropertyMetadata(null, OnRegionNameChanged));
    }
}
