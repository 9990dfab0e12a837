namespace LiteRegion.Core
{
    /// <summary>
    /// The string-keyed values a caller hands a dialog, and a dialog hands back in its result.
    /// </summary>
    public interface IDialogParameters : IDictionary<string, object?>
    {
    }
}
