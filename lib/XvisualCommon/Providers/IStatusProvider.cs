namespace XvisualCommon.Providers
{
    /// <summary>
    /// What the status bar and the window title show.
    /// </summary>
    public interface IStatusProvider
    {
        string Culture { get; set; }
        string Title { get; set; }
    }
}
