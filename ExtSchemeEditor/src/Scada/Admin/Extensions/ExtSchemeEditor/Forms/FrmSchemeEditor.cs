/*
 * Hosts a WebView2-based scheme editor for one view of the current project. The main constructor
 * resolves the admin context and ViewBuilder from the DryIoc container and builds the view's file
 * path. It then starts InitializeWebView, which attaches the control, creates a WebEditorHandler,
 * routes every web request through WebView_WebResourceRequested and navigates to the virtual
 * editor host. That event handler answers the page itself: ViewNodes and SchemeDocument come back
 * as JSON from ViewBuilder, /images paths are read from the view directory, and other editor-host
 * paths are read from the WebEditor folder beside the executable. Save delegates to the handler
 * and then broadcasts a message, and closing disposes the handler and drops messenger
 * registrations.
 */
using CommunityToolkit.Mvvm.Messaging;
using Scada.Admin.Interfaces;
using Scada.Admin.Project;
using Scada.Config;
using Scada.CustomDataExt.Consts;
using Scada.CustomDataExt.Enums;
using Scada.CustomDataExt.Models;
using Scada.Lang;
using Scada.Web;
using Scada.Log;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using WebViewMessageHandler.Models;
using XvisualCommon.Interfaces;
using SelroTor.ViewModels.Messages.DocumentMessage.Views;
using CoreWebView2Environment = Microsoft.Web.WebView2.Core.CoreWebView2Environment;
using CoreWebView2WebResourceContext = Microsoft.Web.WebView2.Core.CoreWebView2WebResourceContext;
using CoreWebView2WebResourceRequestedEventArgs = Microsoft.Web.WebView2.Core.CoreWebView2WebResourceRequestedEventArgs;
using CoreWebView2WebResourceResponse = Microsoft.Web.WebView2.Core.CoreWebView2WebResourceResponse;
using DryIoc;
using Scada.Admin.Extensions.ExtSchemeEditor.Models;
using ExtWebView2.Common;
using System.Windows.Forms;

namespace Scada.Admin.Extensions.ExtSchemeEditor.Forms
{
    public class FrmSchemeEditor : Form, IChildForm, IViweChildForm, IDocumentForm, INotifyPropertyChanged
    {
        /// <summary>
        /// Webview服务和依赖注入的服务提供者
        /// </summary>
        private readonly DryIoc.IContainer _container;
        /// <summary>
        /// WebResourceRequested兜底域名
        /// </summary>
        private const string HostName = "editor.local";

        private Microsoft.Web.WebView2.WinForms.WebView2? webView = null;
        private Microsoft.Web.WebView2.Core.CoreWebView2 core;
        private readonly IAdminContext adminContext;
        private readonly ConfigDatabase configDatabase;
        private string fileName;
        /// <summary>
        /// Created in InitializeWebView only after the awaited WebView2 instance arrives, so it
        /// stays null until then; Save and OnFormClosing both allow for that.
        /// </summary>
        private WebEditorHandler handler;
        /// <summary>
        /// 标题，组态名称
        /// </summary>
        private string title;
        /// <summary>
        /// 子表单标签
        /// </summary>
        private ChildFormTag childFormTag;
        /// <summary>
        /// 数据资源管理器
        /// </summary>
        private IImageAssetsManager AssetsManager;
        /// <summary>
        /// 列表构造器
        /// </summary>
        private readonly ViewBuilder _viewBuilder;
        /// <summary>
        /// Scada 的表单选项
        /// </summary>
        private OptionList options;

        private System.ComponentModel.IContainer components = null;

        /// <inheritdoc />
        public string Title
        {
            get => this.title;
            // SetField raises PropertyChanged only when the new title differs from the stored one.
            set => this.SetField(ref title, value);
        }

        /// <inheritdoc />
        public ChildFormTag ChildFormTag
        {
            get => this.childFormTag;
            // The handler's modified-state event writes into this tag and does nothing while it is
            // null.
            set => this.SetField(ref childFormTag, value);
        }

        /// <summary>
        /// 视图目录路径
        /// </summary>
        private string ViewDir => adminContext.CurrentProject.Views.ViewDir;

        /// <summary>
        /// 组态定义文件的元数据信息
        /// </summary>
        public ViewMeta Meta { get; }

        /// <summary>
        /// WebEidtor的静态资源路径（映射路径）
        /// </summary>
        private string WebEditorPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebEditor");



        /// <summary>
        /// 设计器专用构造函数
        /// </summary>
        public FrmSchemeEditor()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 主构造函数
        /// </summary>
        /// <param name="meta"></param>
        /// <param name="container"></param>
        public FrmSchemeEditor(ViewMeta meta, DryIoc.IContainer container) : this()
        {
            // Stored first because InitializeWebView later passes the same container on to
            // WebEditorHandler.
            _container = container;
            Meta = meta;
            // 初始化Scada相关
            adminContext = container.Resolve<IAdminContext>() ?? throw new ArgumentNullException(nameof(adminContext));
            adminContext.AppConfig.CustomOptions.TryGetValue("Editor", out options);
            _viewBuilder = container.Resolve<ViewBuilder>();
            // Throws when there is no current project or it has no configuration database, so
            // later code reads CurrentProject without null checks.
            configDatabase = adminContext.CurrentProject?.ConfigDatabase
                ?? throw new ScadaException("Configuration database must not be null.");
            // The meta file name is relative to the project's view directory; for example, ViewDir
            // C:\Proj\Views with FileName a.json gives C:\Proj\Views\a.json, which becomes the
            // handler's file.
            fileName = Path.Combine(adminContext.CurrentProject.Views.ViewDir, meta.FileName);
            // 设置标题
            Title = this.Text = meta.Name;
            // 获取WebView并添加到控件
            InitializeWebView();

            // 注册组态设置更改时的消息
            WeakReferenceMessenger.Default.Register<ViewSettingChangedMessage>(this, (r, m) =>
            {
                // 设置标题
                if (m.Meta.Id == Meta.Id)
                {
                    // The Id check limits this to a rename of the view this form edits, updating
                    // both the window caption and the bound Title.
                    Title = this.Text = m.Meta.Name;
                }
            });
        }



        /// <summary>
        /// 初始化WebView2特性（事件和资源）
        /// </summary>
        private async void InitializeWebView()
        {
            // 获取 WebView2 实例
            webView = await WebView2Factory.Instance.GetAsync();
            // The control joins the form only after the await completes, so the form shows no
            // editor until the factory returns.
            this.Controls.Add(webView);

            // Cached so the resource handler and the ReturnJson and ReturnFile helpers can reach
            // core.Environment to build responses.
            this.core = webView.CoreWebView2;
            // 初始化交互式处理器
            handler = new WebEditorHandler(fileName, this, _container);
            // 导航到目标 URL
            string editorUrl = $"https://{HostName}/index.html#/project?id={handler.ID}&lang={Locale.Culture}&t={DateTime.Now.Ticks}";
            // 禁用右键菜单
            webView.CoreWebView2.DisableContextMenu().DisableSpecificKeys();
            // 注册WebResouce过滤器
            core.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
            // 绑定资源请求事件
            core.WebResourceRequested += WebView_WebResourceRequested!;

            // Forwards the handler's modified flag to the child form tag, so the host can mark the
            // document as unsaved.
            handler.IsConfigModifiedEvent += (_, modified) =>
            {
                if (ChildFormTag != null)
                    ChildFormTag.Modified = modified;
            };

            // 注册交互式处理器
            core.RegisterHandler(handler);
            // 导航
            core.Navigate(editorUrl);
        }


        #region WebResouceRequested
        private void WebView_WebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            // 验证源
            Uri uri = new Uri(e.Request.Uri);


            // 处理 CORS：添加必要的响应头
            e.Request.Headers.SetHeader("Access-Control-Allow-Origin", "*");  // 允许所有来源

            // 处理跨域请求
            // 获取 ViewNodes 列表
            if (uri.LocalPath?.Trim()?.EndsWith("ViewNodes", true, CultureInfo.CurrentCulture) == true)
            {
                // Builds the node tree from the project's views config file and wraps it so the
                // JSON has a single nodes property.
                var nodes = new { nodes = _viewBuilder.BuildTree(adminContext.CurrentProject.Views.ConfigFile) };
                e.Response = ReturnJson(nodes);

            }
            else if (uri.LocalPath?.Trim()?.EndsWith("/Api/Scheme/SchemeDocument", true, CultureInfo.CurrentCulture) == true
                && Regex.Match(uri.Query, @"[?&]viewId=([0-9a-fA-F-]{36})", RegexOptions.IgnoreCase) is { Success: true } idMatch)
            {
                // 获取 ViewDocument
                if (Guid.TryParse(idMatch.Groups[1].Value, out Guid id))
                {
                    // Loads the view with this id from the view directory and returns its Json
                    // string under the Doc property.
                    var result = new { Doc = _viewBuilder.GetView(id, adminContext.CurrentProject.Views.ViewDir).Json };
                    e.Response = ReturnJson(result);
                }
                else
                {
                    // The regex only demands 36 hex digits or dashes, so a value with dashes in
                    // the wrong places still reaches here; the reply then has an empty Doc and an
                    // error text.
                    var result = new { Doc = "", error = "Invalid viewId format." };
                    e.Response = ReturnJson(result);
                }
            }
            else if (uri?.LocalPath?.StartsWith("/images", true, CultureInfo.CurrentCulture) == true)
            {
                // 组态用到的图片 ImageAssets 转发路径
                // 构造完整的文件路径
                string filePath = Path.Combine(ViewDir, uri?.LocalPath.TrimStart('/'));

                // LocalPath keeps its images prefix, so /images/pump.png maps to
                // ViewDir\images\pump.png; a path that resolves outside ViewDir and a missing file
                // both get a 404.
                if (IsPathInside(ViewDir, filePath) && File.Exists(filePath))
                {
                    e.Response = ReturnFile(filePath);
                }
                else
                {
                    // A 404 response with no content stream.
                    e.Response = core.Environment.CreateWebResourceResponse(null, 404, "Not Found", "");  // Not Found
                }
            }
            else if (string.Equals(uri.Host, HostName, StringComparison.OrdinalIgnoreCase))
            {
                // 拼接本地文件路径（根据 URL 路径）
                string filePath = Path.Combine(WebEditorPath, uri.LocalPath.TrimStart('/'));
                // 处理静态资源
                if (IsPathInside(WebEditorPath, filePath) && File.Exists(filePath))
                {
                    // For example, /index.html maps to WebEditor\index.html; as with images, paths
                    // outside the folder or files that don't exist fall through to a 404.
                    e.Response = ReturnFile(filePath);
                }
                else
                {
                    e.Response = core.Environment.CreateWebResourceResponse(null, 404, "Not Found", "");  // Not Found
                }
            }

        }

        /// <summary>
        /// 返回Json资源响应
        /// </summary>
        private CoreWebView2WebResourceResponse? ReturnJson<T>(T result)
        {
            // Uses default System.Text.Json options, so anonymous property names such as Doc and
            // error keep their C# casing in the output.
            string jsonResponse = JsonSerializer.Serialize(result);
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonResponse));
            // 创建 Web 资源响应
            CoreWebView2WebResourceResponse response = core.Environment.CreateWebResourceResponse(stream, 200, "OK", $"Content-Type: application/json");
            // These CORS headers are added to JSON replies only; file replies built by ReturnFile
            // carry just the content type.
            response.Headers.AppendHeader("Access-Control-Allow-Origin", "*");
            response.Headers.AppendHeader("Access-Control-Allow-Methods", "GET, POST, OPTIONS");
            response.Headers.AppendHeader("Access-Control-Allow-Headers", "Content-Type");
            // 设置资源响应
            return response;
        }
        #endregion

        /// <summary>
        /// 判断路径是否位于指定目录之内
        /// </summary>
        private static bool IsPathInside(string baseDir, string path)
        {
            // Path.GetFullPath throws on malformed paths; any exception counts as outside, so the
            // caller answers 404.
            try
            {
                // An empty base resolves to the current working directory.
                string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
                // The trailing separator stops prefix matches on sibling folders: base C:\Views
                // would otherwise accept C:\ViewsOld\a.png.
                if (!Path.EndsInDirectorySeparator(fullBase))
                    fullBase += Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                // The comparison ignores case, matching how Windows file paths compare.
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 返回文件资源响应
        /// </summary>
        /// <returns></returns>
        private CoreWebView2WebResourceResponse ReturnFile(string path)
        {
            // The whole file is read into memory, and the stream is handed to the response.
            var fileStream = new MemoryStream(File.ReadAllBytes(path));
            return core.Environment.CreateWebResourceResponse(fileStream, 200, "OK", "Content-Type: " + GetContentType(path));
        }

        /// <summary>
        /// 根据文件扩展名获取 MIME 类型
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string GetContentType(string filePath)
        {
            // Lowercased so .PNG and .png map alike; a file with no extension yields an empty
            // string and takes the default branch.
            string extension = Path.GetExtension(filePath).ToLower();

            switch (extension)
            {
                case ".html":
                case ".htm":
                    return "text/html";
                case ".css":
                    return "text/css";
                case ".js":
                    return "application/javascript";
                case ".json":
                    return "application/json";
                case ".xml":
                    return "application/xml";
                case ".png":
                    return "image/png";
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".gif":
                    return "image/gif";
                case ".svg":
                    return "image/svg+xml";
                case ".ico":
                    return "image/x-icon";
                case ".woff":
                    return "font/woff";
                case ".woff2":
                    return "font/woff2";
                case ".ttf":
                    return "font/ttf";
                case ".otf":
                    return "font/otf";
                case ".mp4":
                    return "video/mp4";
                case ".ogg":
                    return "audio/ogg";
                case ".webm":
                    return "video/webm";
                case ".mp3":
                    return "audio/mpeg";
                case ".wav":
                    return "audio/wav";
                case ".avi":
                    return "video/x-msvideo";
                case ".mov":
                    return "video/quicktime";
                case ".wmv":
                    return "video/x-ms-wmv";
                case ".mpeg":
                case ".mpg":
                    return "video/mpeg";
                case ".flv":
                    return "video/x-flv";
                case ".mkv":
                    return "video/x-matroska";
                case ".3gp":
                    return "video/3gpp";
                case ".3g2":
                    return "video/3gpp2";
                case ".asf":
                    return "video/x-ms-asf";
                case ".m4v":
                    return "video/x-m4v";
                // Any extension not listed above is served as a generic binary stream.
                default:
                    return "application/octet-stream";  // 默认 MIME 类型
            }
        }

        /// <summary>
        /// async void means callers cannot await the save. ViewContentChangedMessage is sent only
        /// after SaveChangesAsync completes; before the handler exists there is nothing to save.
        /// </summary>
        public async void Save()
        {
            if (handler == null) return;
            await handler.SaveChangesAsync();
            // 通知变更
            WeakReferenceMessenger.Default.Send(new ViewContentChangedMessage(Meta));
        }

        /// <inheritdoc />
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The handler is null when the WebView never finished initializing, hence the
            // conditional dispose.
            handler?.Dispose();
            base.OnFormClosing(e);

            // Removes the ViewSettingChangedMessage registration made in the constructor so the
            // messenger no longer calls into this form.
            WeakReferenceMessenger.Default.UnregisterAll(this);
        }


        #region INotifyPropertyChanged实现

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性发生改变后执行的方法
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 直接设置字段的值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <param name="propertyName"></param>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values return false without raising PropertyChanged, so repeated assignments
            // stay silent.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components holds only the container created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both constructors run this, the main one through its this() call.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "FrmSchemeEditor";
        }
    }
}
