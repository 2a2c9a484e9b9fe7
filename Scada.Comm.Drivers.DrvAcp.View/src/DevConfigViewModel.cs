/*
 * Backs an editing dialog for an ACP device's read and write item lists. The constructor loads
 * saved items and connection options from the config service. Query fetches a node tree for the
 * configured device id and stores the current options. The add commands turn attribute nodes from
 * that tree into read or write items, then switch tab and request focus so the affected grid shows
 * the item. Save writes both lists back and raises CloseEvent; Cancel only raises CloseEvent.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Scada.Comm.Drivers.DrvAcp.Common;
using Scada.Comm.Drivers.DrvAcp.View.Extensions;
using Scada.Comm.Drivers.DrvAcp.View.Services;
using ScadaAdminPresentation.ViewModels.Interfaces;
using ScadaAdminPresentationCommon.EvaentArgs;
using ScadaAdminPresentationCommon.Interfaces;
using ScadaMapping;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Scada.Comm.Drivers.DrvAcp.View
{
    internal partial class DevConfigViewModel : ObservableObject, ICloseEventVM, ITitleVM, IFocusRequester
    {
        private AcpNodeService acpNodeService = new AcpNodeService();
        private AcpConfigService acpConfigService;

        /// <summary>
        /// A change of selected node re-evaluates CanAdd for both add commands, so their enabled
        /// state follows the selection.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(AddToReadCommand), nameof(AddToWriteCommand))]
        private AcpNode? _selectedNode;
        [ObservableProperty] private ReadItem? _selectedReadItem;
        [ObservableProperty] private WriteItem? _selectedWriteItem;
        [ObservableProperty] private ObservableCollection<AcpNode> _treeSource = [];
        [ObservableProperty] private ObservableCollection<ReadItem> _reads = [];
        [ObservableProperty] private ObservableCollection<WriteItem> _writes = [];
        /// <summary>
        /// Tab 0 holds the read grid and tab 1 the write grid, as AddToRead and AddToWrite assume.
        /// </summary>
        [ObservableProperty] private int tabIndex = 0;

        [ObservableProperty] private ACPConnectionOptions _connectionOptions;

        public event EventHandler? CloseEvent;
        public event EventHandler<FocusRequestArgs>? FocusRequestEvent;
        public string Title => "ACP设备配置";
        public IReadOnlyDictionary<uint, string> DataTypes => AcpDataTypeHelper.DataTypes;

        public DevConfigViewModel(AppDirs appDirs, int commLineNum, int deviceNum)
        {
            this.acpConfigService = new AcpConfigService(appDirs, commLineNum, deviceNum);
            var (read, write) = this.acpConfigService.GetDeviceConfig();
            Reads.AddRange(read);
            Writes.AddRange(write);
            // Falls back to a default options object when none is stored, so Query can always read
            // DeviceId.
            this.ConnectionOptions = this.acpConfigService.GetLineOptions() ?? new();
        }

        [RelayCommand]
        private async Task Query()
        {
            // The tree is cleared before the load and then receives the single returned root.
            TreeSource.Clear();
            // A null DeviceId is passed as an empty string.
            var tree = await acpNodeService.LoadAcpTreeAsync(ConnectionOptions.DeviceId ?? "");
            TreeSource.Add(tree);
            // Options are stored only after the load returns; if it throws, they are not saved.
            this.acpConfigService.SetLineOptions(ConnectionOptions);
        }

        /// <summary>
        /// True only for attribute nodes; a null node or null content yields false.
        /// </summary>
        bool CanAdd => SelectedNode?.Content?.NodeType == acp_idl.PlcAccess.VarQueryNodeType.acp_qntAttribute;

        [RelayCommand(CanExecute = nameof(CanAdd))]
        private async Task AddToWrite(AcpNode node)
        {
            // Items are matched by node name against CmdCode, so adding a node twice reselects the
            // existing item instead of duplicating it.
            var target = Writes.FirstOrDefault(x => node.Content.NodeName == x.CmdCode);
            if (target == null)
            {
                target = AutoMapperService.GetMapper().Map<WriteItem>(node);
                Writes.Add(target);
            }

            if (TabIndex != 1)
            {
                TabIndex = 1;
                // The pause lets the tab change take effect before focus is requested.
                await Task.Delay(50);
            }
            FocusRequestEvent?.Invoke(this, new FocusRequestArgs("WriteDataGrid"));
            SelectedWriteItem = target;
        }
        [RelayCommand(CanExecute = nameof(CanAdd))]
        private async Task AddToRead(AcpNode node)
        {
            // Read items are matched on TagCode, the same way write items are matched on CmdCode.
            var target = Reads.FirstOrDefault(x => node.Content.NodeName == x.TagCode);
            if (target == null)
            {
                target = AutoMapperService.GetMapper().Map<ReadItem>(node);
                Reads.Add(target);
            }

            if (TabIndex != 0)
            {
                TabIndex = 0;
                await Task.Delay(50);
            }
            FocusRequestEvent?.Invoke(this, new FocusRequestArgs("ReadDataGrid"));
            SelectedReadItem = target;
        }

        [RelayCommand]
        private async Task Save()
        {
            this.acpConfigService.SetDeviceConfig(Reads, Writes);
            CloseEvent?.Invoke(this, EventArgs.Empty);
        }
        [RelayCommand]
        private async Task Cancel()
        {
            CloseEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
