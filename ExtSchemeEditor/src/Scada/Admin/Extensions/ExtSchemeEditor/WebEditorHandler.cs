/*
 * Connects one scheme file to the web editor page hosted in a WebView2 control. The constructor
 * reads the file into SavedConfig and its "id", then subscribes to database-table, view-content
 * and image-asset changes, so fresh channel, mapping, role, image and content data can be pushed
 * to the page. When the page reports ready, OnInitComplete sends the saved scheme and all lookup
 * data. The page posts edited content back through OnPostSchemeConfig, which updates CurrentConfig
 * and raises IsConfigModifiedEvent. SaveChangesAsync writes CurrentConfig to the file and makes it
 * the new baseline, and Dispose drops the subscriptions.
 */
using ExtWebView2.Common;
using ExtWebView2.Common.Attributes;

using DataBaseStorage;

using CommunityToolkit.Mvvm.Messaging;
using DryIoc;
using Microsoft.Web.WebView2.WinForms;
using Scada.Admin.Extensions.ExtSchemeEditor.Forms;
using Scada.CustomDataExt.Models;
using Scada.Data.Entities;
using Scada.Data.Models;
using System.Text;
using System.Text.Json;

using XvisualCommon.Interfaces;
using SelroTor.ViewModels.Messages;
using SelroTor.ViewModels.Messages.ConfigDataMessages;
using SelroTor.ViewModels.Messages.DocumentMessage.Views;
using WebViewMessageHandler.Models;

namespace Scada.Admin.Extensions.ExtSchemeEditor
{
    internal class WebEditorHandler : WebView2InteractionHandler
    {
        /// <summary>
        /// Each of these services is resolved from the container on every access rather than
        /// cached.
        /// </summary>
        private IAdminContext Context => _container.Resolve<IAdminContext>();
        private IImageAssetsManager ImageAssets => _container.Resolve<IImageAssetsManager>();
        private StaticDataContext DataContext => _container.Resolve<StaticDataContext>();
        private IMessenger Messenger => _container.Resolve<IMessenger>();


        private readonly string _filePath;
        private readonly IContainer _container;
        private readonly Control? _host;
        /// <summary>
        /// Read from the file's JSON "id" property in LoadConfig and used as the sessionStorage key
        /// for page state.
        /// </summary>
        public string ID { get; private set; }

        /// <summary>
        /// SavedConfig is the content last read from or written to disk; CurrentConfig is the
        /// latest content posted by the page. Comparing the two drives IsConfigModified.
        /// </summary>
        public string SavedConfig { get; private set; } = string.Empty;
        public string CurrentConfig { get; private set; } = string.Empty;

        /// <summary>
        /// Raised with the flag on every CheckConfigModified call, even when the flag has not
        /// changed.
        /// </summary>
        internal EventHandler<bool>? IsConfigModifiedEvent;
        public bool IsConfigModified { get; private set; }

        private bool _disposed;

        /// <summary>
        /// LoadConfig runs before any subscription, so an unreadable file or JSON without "id"
        /// throws from the constructor.
        /// </summary>
        public WebEditorHandler(string filePath, Control host, IContainer container) 
        {
            _host = host;            
            _container = container;            
            _filePath = filePath;
            LoadConfig();
            //注册消息接受
            Messenger.Register<ConfigDatabaseUpdateMessage>(this, (_, msg) =>
            {
                TableUpdateHandler(msg);
            });
            // Registrations are keyed by this handler, which is what Messenger.UnregisterAll(this)
            // in Dispose removes.
            Messenger.Register<ViewContentChangedMessage>(this, (_, msg) =>
            {
                ContentUpdateHandler(msg);
            });
            // This subscription is removed in Dispose.
            ImageAssets.ImagesChanged += ImageAssets_ImagesChanged;
        }
        private void ContentUpdateHandler(ViewContentChangedMessage message)
        {
            PostViewContentChanged(message.Meta);
        }
        private void TableUpdateHandler(ConfigDatabaseUpdateMessage message)
        {
            // Only the Cnl and Role tables trigger a push; any other table name is ignored.
            switch (message.TableName)
            {
                case "Cnl": //数据表通道被更新时，传送数据给编辑器
                    // Mappings are resent together with the channels because both depend on the
                    // channel table's types.
                    PostMappings();
                    PostChannelList();
                    break;
                case "Role":
                    PostRolesList();
                    break;
            }
        }

        private void ImageAssets_ImagesChanged(object sender, IImageAssetsManager.ImageAssetsChangedEventArgs e)
        {
            // When the event is raised off the host's thread, the post is marshalled onto the host
            // control's thread.
            if (_host is not null && _host.InvokeRequired)
            {
                _host.Invoke(() =>
                {
                    PostImageList(e.Images);
                });
            }
            else
            {
                // The event's own list is sent, so the manager is not queried again.
                PostImageList(e.Images);
            }
        }

        /// <summary>
        /// WebPage加载完成后
        /// </summary>
        [WebMessageMethod]
        internal void OnInitComplete()
        {
            // The scheme goes first, then the lookup data the editor needs to render it.
            PostSchemeConfig();
            PostMappings();
            PostChannelList();
            PostImageList();
            PostRolesList();
        }
        
        
        /// <summary>
        /// TS提交配置文件回调
        /// </summary>
        [WebMessageMethod]
        internal void OnPostSchemeConfig(string? schemeConfig)
        {
            // Content shorter than 20 characters is still stored and compared; it is only logged.
            // Null content is logged and dropped, so it neither marks the view modified nor is saved.
            if (schemeConfig is null || schemeConfig.Length < 20)
            {
                Context.ErrLog.WriteError("Error OnPostSchemeConfig:" + schemeConfig);
                if (schemeConfig is null) return;
            }
            // Content shorter than 20 characters is still accepted here.
            CurrentConfig = schemeConfig;
            CheckConfigModified();
        }

        /// <summary>
        /// 提交数据到TS
        /// </summary>
        private void PostSchemeConfig()
        {
            // The page receives the file content exactly as last loaded or saved, not
            // CurrentConfig.
            PostMessage(SavedConfig);
        }

        /// <summary>
        /// 提交通道数据到TS
        /// </summary>
        private void PostChannelList()
        {
            var channelList = AdminDataBaseHelper.GetCnlDto(Context.CurrentProject.ConfigDatabase).ToList();
            //将实时标签/实时事件的通道映射到:遥测/事件
            channelList = MapChannelType(channelList);
            PostMessage(channelList);
        }

        private void PostImageList(IEnumerable<string>? images = null)
        {
            var items = images ?? ImageAssets.Images;
            // Each path is reduced to its file name under "images/", e.g. "C:\assets\pump.png"
            // becomes "images/pump.png".
            var filenames = items.Select(x => $"images/{Path.GetFileName(x)}");
            PostMessage(filenames);
        }

        /// <summary>
        /// 提交角色数据到TS
        /// </summary>
        private void PostRolesList()
        {
            // Only roles with ID 100 or above are sent.
            var roles = DataContext.Role
                .Where(x=>x.ID>=100)
                .Select(x=>new IdNamePair<int,string>(x.ID, x.Name)).ToList();
            PostMessage(roles);
        }

        /// <summary>
        /// 将通道类别转换为对应编辑器渲染组件的类别
        /// 实时标签->遥测
        /// 实时事件->事件
        /// </summary>
        private List<CnlDto> MapChannelType(List<CnlDto> channelList)
        {
            // Mutates the DTOs in place and returns the same list instance.
            channelList.ForEach(x =>
            {
                // Type 3 becomes 1 and type 4 becomes 2; all other types pass through unchanged.
                if (x.ChannelType == 3) x.ChannelType = 1;
                if (x.ChannelType == 4) x.ChannelType = 2;
            });
            return channelList;
        }

        /// <summary>
        /// 获取映射关系
        /// </summary>
        private void PostMappings()
        {
            var configDatabase = Context.CurrentProject.ConfigDatabase;
            var dataTypeMaps = configDatabase.DataTypeTable.ToMapping(x => x.DataTypeID, x => x.Name, true);
            // Types 3 and 4 are dropped from the type map because MapChannelType already rewrites
            // channels of those types to 1 and 2.
            var cnlTypeMaps = configDatabase.CnlTypeTable.ToMapping(x => x.CnlTypeID, x => x.Name, true)
                                .Where(x => x.Key != 3 && x.Key != 4)
                                .ToDictionary(x => x.Key, x => x.Value);
            PostMessage(new MappingPair<Dictionary<int, string>, Dictionary<int, string>>(dataTypeMaps, cnlTypeMaps));
        }

        /// <summary>
        /// 提交透视表内容更新到TS
        /// </summary>
        private void PostViewContentChanged(ViewMeta meta)
        {
            // The changed view's ID is sent wrapped in a one-element array.
            PostMessage(new Guid[] { meta.Id });
        }

        private void CheckConfigModified()
        {
            // Modified whenever the saved and current contents differ under StringComparison with
            // its flag set to true.
            IsConfigModified = !SavedConfig.StringComparison(CurrentConfig, true);
            IsConfigModifiedEvent?.Invoke(this, IsConfigModified);
        }

        internal async Task SaveChangesAsync()
        {
            // The file is written before the length check, so short content is still saved and
            // only logged. The method contains no await and runs synchronously.
            File.WriteAllText(_filePath, CurrentConfig, Encoding.UTF8);
            if (CurrentConfig.Length < 20)
            {
                Context.ErrLog.WriteError("Error SaveChangesAsync:" + CurrentConfig);
            }
            // Once the baseline equals the current content, the following check reports
            // unmodified.
            SavedConfig = CurrentConfig;
            CheckConfigModified();
        }

        private void LoadConfig()
        {
            // 读取内容
            SavedConfig = File.ReadAllText(_filePath);
            // The JsonDocument is disposed when the method ends; ID is extracted as a string
            // before that.
            using var doc = JsonDocument.Parse(SavedConfig);
            var root = doc.RootElement;
            ID = root.GetProperty("id").GetString();
        }

        /// <summary>
        /// 加载上次界面状态
        /// </summary>
        public async Task<string> LoadPageStateAsync()
        {
           // Returns null when the page has stored nothing under this ID.
           return await LoadSessionStorage(ID);           
        }
        //读取Web localSession存储的指定键的值
        private async Task<string?> LoadSessionStorage(string key)
        {
            // The key is serialized as a JSON string literal, so quotes or backslashes in the ID
            // are escaped inside the script.
            string js = $"sessionStorage.getItem({JsonSerializer.Serialize(key)});";
            string result = await WebView.ExecuteScriptAsync(js);
            // ExecuteScriptAsync returns its result JSON-encoded, so Deserialize unwraps the
            // string literal. A missing key comes back as "null" and becomes null, and Trim
            // removes stray quote characters at either end.
            return JsonSerializer.Deserialize<string>(result)?.Trim('"', '\'');
        }

        protected override void OnError(Exception ex)
        {
            // The error is logged before the base handler runs.
            Context.ErrLog.WriteError(ex, nameof(WebEditorHandler));            
            base.OnError(ex);
        }



        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // These unsubscribes run on every call, including the finalizer path, before the
            // _disposed check.
            Messenger.UnregisterAll(this);
            ImageAssets.ImagesChanged -= ImageAssets_ImagesChanged;
            if (!_disposed)
            {
                if (disposing)
                {
                    // Clearing the event releases references held by its subscribers.
                    IsConfigModifiedEvent = null;
                    // 释放托管状态(托管对象)
                    base.Dispose();
                }
                _disposed = true;
            }
        }

        ~WebEditorHandler()
        {
            // The finalizer passes false, so base.Dispose is not called from it.
            Dispose(disposing: false);
        }
    }
}
