/*
 * Mutable string-keyed dictionary that satisfies the dialog parameter interface.
 */
namespace LiteRegion.Core
{
    public class DialogParameters : Dictionary<string, object?>, IDialogParameters
    {
    }
}
