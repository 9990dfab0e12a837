namespace LiteRegion.Core
{
    /// <summary>
    /// What a named region shows: the current view and its view model.
    /// </summary>
    public interface IRegion
    {
        object? CurrentView { get; set; }
        object? CurrentViewModel { get; set; }
    }
}
