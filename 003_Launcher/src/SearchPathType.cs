namespace Launcher
{
    /// <summary>
    /// Where TrySearchSubApp looks for a sub-application's executable; None means not found.
    /// </summary>
    public enum SearchPathType
    {
        None,
        Subdirectory,
        CurrentDirectory,
        Registry,
        Uninstall
    }
}
