namespace LiteRegion.Core
{
    /// <summary>
    /// Describes one navigation. Parameters holds the values the caller puts in for the target
    /// page to read in OnNavigatedTo.
    /// </summary>
    public class NavigationContext
    {
        public NavigationContext(string regionName, string pageKey)
        {
            RegionName = regionName;
            PageKey = pageKey;
        }

        public string RegionName { get; }
        public string PageKey { get; }
        public Dictionary<string, object?> Parameters { get; } = new();
    }
}
