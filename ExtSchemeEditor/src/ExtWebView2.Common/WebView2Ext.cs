using Microsoft.Web.WebView2.Core;
using System.Runtime.InteropServices;

namespace ExtWebView2.Common
{
    /// <summary>
    /// Process-wide settings for loading WebView2.
    /// </summary>
    public static class WebView2Ext
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetDllDirectoryW(string lpPathName);

        /// <summary>
        /// Adds the folder to the process DLL search path, so that WebView2Loader.dll is found there.
        /// </summary>
        public static bool SetDllDirectory(string path)
        {
            return SetDllDirectoryW(path);
        }
    }

    /// <summary>
    /// Helpers that set up a CoreWebView2 for the hosted editor.
    /// </summary>
    public static class CoreWebView2Ext
    {
        /// <summary>
        /// Turns off the browser's own context menu.
        /// </summary>
        public static CoreWebView2 DisableContextMenu(this CoreWebView2 core)
        {
            core.Settings.AreDefaultContextMenusEnabled = false;
            return core;
        }

        /// <summary>
        /// Turns off the browser's accelerator keys (reload, print, find, zoom, developer tools and the like),
        /// so that they do not act on the hosted page.
        /// </summary>
        public static CoreWebView2 DisableSpecificKeys(this CoreWebView2 core)
        {
            core.Settings.AreBrowserAcceleratorKeysEnabled = false;
            core.Settings.AreDevToolsEnabled = false;
            return core;
        }

        /// <summary>
        /// Joins the handler to the page: messages the page posts go to the handler, and the handler posts to the page.
        /// </summary>
        public static CoreWebView2 RegisterHandler(this CoreWebView2 core, WebView2InteractionHandler handler)
        {
            handler.Attach(core);
            return core;
        }
    }
}
