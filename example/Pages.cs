/*
 * Two sample pages. HomeViewModel reads the "message" navigation parameter, and HomeView shows it
 * when loaded. SettingsViewModel asks the user before the region leaves it.
 */
using LiteRegion.Core;
using System.Windows;
using System.Windows.Controls;

namespace LiteRegion.Example
{
    public class HomeView : UserControl
    {
        public HomeView()
        {
            var text = new TextBlock { Margin = new Thickness(8) };
            Content = text;
            Loaded += (_, _) => text.Text = ((HomeViewModel)DataContext).Message;
        }
    }

    /// <summary>
    /// Shows the value that the caller put in the navigation context.
    /// </summary>
    public class HomeViewModel : INavigationAware
    {
        public string? Message { get; private set; }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // GetValueOrDefault with "as string" leaves Message null when the key is missing or
            // its value is not a string.
            Message = navigationContext.Parameters.GetValueOrDefault("message") as string;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Always false, so navigating to Home again is never skipped and the message is refreshed
        /// each time.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => false;
    }

    public class SettingsView : UserControl
    {
        public SettingsView()
        {
            Content = new TextBlock { Text = "Settings (preloaded). Leaving this page asks first.", Margin = new Thickness(8) };
        }
    }

    /// <summary>
    /// Asks before the region leaves this page.
    /// </summary>
    public class SettingsViewModel : IConfirmNavigation
    {
        public bool ConfirmNavigationRequest(NavigationContext navigationContext)
        {
            // Only a Yes answer returns true; No or closing the box keeps the settings page.
            return MessageBox.Show($"Leave settings for {navigationContext.PageKey}?", "LiteRegion", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }
    }
}
