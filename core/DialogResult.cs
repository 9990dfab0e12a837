/*
 * Immutable pair of how a dialog closed and the parameters it returned, fixed at construction.
 */
namespace LiteRegion.Core
{
    public class DialogResult : IDialogResult
    {
        public DialogResult(ButtonResult result, IDialogParameters parameters)
        {
            Result = result;
            Parameters = parameters;
        }

        public ButtonResult Result { get; }
        public IDialogParameters Parameters { get; }
    }
}
