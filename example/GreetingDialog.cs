/*
 * A sample dialog. The view model builds its greeting from the "name" parameter during opening,
 * and the window copies that text once on Loaded, so the greeting must be set before the window
 * loads. The OK button calls OkAsync, which raises RequestCloseAsync with an OK result carrying an
 * "answer" entry. Both handlers cast DataContext and need it to be a GreetingDialogViewModel.
 */
using LiteRegion.Core;
using System.Windows;
using System.Windows.Controls;

namespace LiteRegion.Example
{
    public class GreetingDialog : Window
    {
        public GreetingDialog()
        {
            Title = "Greeting";
            Width = 300;
            Height = 150;

            var text = new TextBlock { Margin = new Thickness(8) };
            var ok = new Button { Content = "OK", Margin = new Thickness(8) };
            // The async handler awaits the close request so that a failure in it is raised on the
            // UI thread rather than lost.
            ok.Click += async (_, _) => await ((GreetingDialogViewModel)DataContext).OkAsync();

            var panel = new StackPanel();
            panel.Children.Add(text);
            panel.Children.Add(ok);
            Content = panel;
            Loaded += (_, _) => text.Text = ((GreetingDialogViewModel)DataContext).Greeting;
        }
    }

    /// <summary>
    /// Shows the name it was opened with; OK closes the dialog with an answer.
    /// </summary>
    public class GreetingDialogViewModel : IDialogAware
    {
        public event Func<IDialogResult, Task>? RequestCloseAsync;

        public string Greeting { get; private set; } = "";

        public Task OnDialogOpenedAsync(IDialogParameters parameters, CancellationToken cancellationToken)
        {
            // The indexer throws when "name" is missing. A name of "World" gives "Hello, World!".
            Greeting = $"Hello, {parameters["name"]}!";
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closing is never refused, whatever the reason.
        /// </summary>
        public Task<bool> OnDialogClosingAsync(DialogCloseReason reason) => Task.FromResult(true);

        public void OnDialogClosed(DialogCloseReason reason)
        {
        }

        public Task OkAsync()
        {
            var answer = new DialogParameters { ["answer"] = "Nice to meet you." };
            // With no subscriber the call gives null, so a completed task is returned and the
            // click handler has nothing to wait on.
            return RequestCloseAsync?.Invoke(new DialogResult(ButtonResult.OK, answer)) ?? Task.CompletedTask;
        }
    }
}
