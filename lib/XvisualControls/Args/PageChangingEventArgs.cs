namespace XvisualControls.Args
{
    /// <summary>
    /// Raised before the pager changes its page; a handler that clears AllowChange keeps the page.
    /// </summary>
    public class PageChangingEventArgs : EventArgs
    {
        public bool AllowChange { get; set; } = true;
    }
}
