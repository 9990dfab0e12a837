/*
 * Entry point and main window of the sample. Main registers two pages and one dialog, builds the
 * provider and calls UseLiteRegion. It then runs the main window with the navigation and dialog
 * services. The window marks a ContentControl as the region "MainRegion", and its buttons navigate
 * that region or open the dialog.
 */
using LiteRegion.Core;
using LiteRegion.WPF;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Controls;

namespace LiteRegion.Example
{
    internal static class Program
    {
        /// <summary>
        /// WPF needs its UI thread to be single-threaded apartment, so Main must carry this
        /// attribute.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            var services = new ServiceCollection();
            // Home is transient, so each navigation to it can get a fresh view model. Settings is
            // registered with preload enabled.
            services.AddLiteRegion(b => b
                .RegisterForNavigation<HomeView, HomeViewModel>(lifetime: ServiceLifetime.Transient)
                .RegisterForNavigation<SettingsView, SettingsViewModel>(preload: true)
                .RegisterDialog<GreetingDialog, GreetingDialogViewModel>());
            var provider = services.BuildServiceProvider();

            // Before the first window that binds a region.
            provider.UseLiteRegion();

            new Application().Run(new MainWindow(
                provider.GetRequiredService<INavigationService>(), provider.GetRequiredService<IDialogService>()));
        }
    }

    /// <summary>
    /// A region under a row of buttons: navigate by page key, navigate by view model, open a dialog.
    /// </summary>
    public class MainWindow : Window
    {
        public MainWindow(INavigationService navigation, IDialogService dialogs)
        {
            Title = "LiteRegion example";
            Width = 520;
            Height = 300;

            var region = new ContentControl();
            // This region name has to match the string each NavigateTo call passes.
            RegionManager.SetRegionName(region, "MainRegion");

            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            // The page key is the view's type name, the default key described on Configure. The
            // context callback adds the message that HomeViewModel reads.
            AddButton(buttons, "Home (page key)", (_, _) => navigation.NavigateTo("MainRegion", nameof(HomeView),
                context => context.Parameters["message"] = $"Navigated by page key at {DateTime.Now:T}"));
            // Navigates by view model type, with no page key and no parameters.
            AddButton(buttons, "Settings (view model)", (_, _) => navigation.NavigateTo<SettingsViewModel>("MainRegion"));
            AddButton(buttons, "Greeting (dialog)", async (_, _) =>
            {
                // The "name" entry is the key GreetingDialogViewModel reads while opening.
                var result = await dialogs.ShowDialogAsync(nameof(GreetingDialog), new DialogParameters { ["name"] = Environment.UserName });
                // When "answer" is absent, TryGetValue leaves answer null and the message shows it
                // blank.
                result.Parameters.TryGetValue("answer", out var answer);
                MessageBox.Show(this, $"Result: {result.Result}, answer: {answer}");
            });

            var root = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Top);
            root.Children.Add(buttons);
            root.Children.Add(region);
            Content = root;
        }

        /// <summary>
        /// Adds a margined button with the given click handler to the end of the panel.
        /// </summary>
        private static void AddButton(Panel panel, string text, RoutedEventHandler click)
        {
            var button = new Button { Content = text, Margin = new Thickness(4) };
            button.Click += click;
            panel.Children.Add(button);
        }
    }
}
