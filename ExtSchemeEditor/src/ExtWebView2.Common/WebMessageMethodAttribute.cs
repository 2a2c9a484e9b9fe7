namespace ExtWebView2.Common.Attributes
{
    /// <summary>
    /// Marks a method of a <see cref="WebView2InteractionHandler"/> that the page may call: the page's
    /// actionType names the method, and its payload is the method's argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class WebMessageMethodAttribute : Attribute
    {
    }
}
