/*
 * Keeps one WebView2 control pre-created, so an editor can obtain a control whose core
 * initialization is already under way. The singleton's constructor points the native loader search
 * at runtimes/<arch>/native under the application directory. InitializeNextWebView starts creating
 * a control. GetAsync hands out the pending task under a lock and at once starts the next one, so
 * a caller waits only for whatever remains of the current creation.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System.Runtime.InteropServices;

/// <summary>
/// WebView2创建工厂(缓存WebView2控件,减少延时加载公共依赖)
/// </summary>
public class WebView2Factory
{
    /// <summary>
    /// 获取实例
    /// </summary>
    public static WebView2Factory Instance
    {
        get
        {
            return _lazy.Value;
        }
    }
    /// <summary>
    /// Lazy with a factory only is thread-safe by default, so one factory instance is created.
    /// </summary>
    private static Lazy<WebView2Factory> _lazy = new(() => new WebView2Factory());

    private readonly object _lock = new();
    private Task<WebView2>? _nextWebViewTask;

    private WebView2Factory()
    {
        SetWebView2LoaderPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "runtimes"));
    }

    /// <summary>
    /// 初始化下一个WebView控件
    /// </summary>
    public void InitializeNextWebView()
    {
        _nextWebViewTask = CreateWebViewAsync();
    }

    private async Task<WebView2> CreateWebViewAsync()
    {
        var webView = new WebView2() { Dock = DockStyle.Fill };
        // Awaited so the returned control already has its CoreWebView2 initialized with the
        // default environment.
        await webView.EnsureCoreWebView2Async();
        return webView;
    }

    /// <summary>
    /// 获取WEbViews实例
    /// </summary>
    public async Task<WebView2> GetAsync()
    {
        Task<WebView2> webViewTask;
        lock (_lock)
        {
            // When nothing was preloaded yet, creation starts now and this caller awaits it.
            if (_nextWebViewTask == null)
            {
                InitializeNextWebView();
            }

            webViewTask = _nextWebViewTask!;
            // Pre-starts a control for the next caller.
            InitializeNextWebView();
        }

        // Awaited outside the lock, since a lock block cannot contain an await.
        return await webViewTask;
    }

    /// <summary>
    /// 设置WEbView2Loader.dll动态链接库路径
    /// </summary>
    /// <exception cref="FileNotFoundException"></exception>
    public static void SetWebView2LoaderPath(string runTimePath)
    {
        string? dllDirectory = null;

        // The native folder name is chosen from the process architecture.
        switch (RuntimeInformation.ProcessArchitecture)
        {
            case Architecture.X64:
                dllDirectory = Path.Combine(runTimePath, "win-x64", "native");
                break;
            case Architecture.X86:
                dllDirectory = Path.Combine(runTimePath, "win-x86", "native");
                break;
            case Architecture.Arm64:
                dllDirectory = Path.Combine(runTimePath, "win-arm64", "native");
                break;
        }
        // On any other architecture dllDirectory stays null, Directory.Exists returns false, and this
        // throws.
        if (Directory.Exists(dllDirectory))
        {
            ExtWebView2.Common.WebView2Ext.SetDllDirectory(dllDirectory);
        }
        else
        {
            throw new FileNotFoundException("Unable to found runtimes floder for WebView2Loader.dll ");
        }
    }
}
