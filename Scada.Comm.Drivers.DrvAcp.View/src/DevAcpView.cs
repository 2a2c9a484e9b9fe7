/*
 * Supplies the Administrator's device view for this driver: ShowProperties opens a resizable
 * configuration window, and GetCnlPrototypes loads the device's read and write items through
 * AcpConfigService and turns them into channel prototypes. Read items become input/output
 * channels, and write items become output channels.
 */
using System.Windows;
using Scada;
using Scada.Admin.App.Extension;
using Scada.Comm.Devices;
using Scada.Comm.Drivers.DrvAcp.View.Services;
using Scada.Data.Const;
using Scada.Data.Entities;
using Scada.Data.Models;

namespace Scada.Comm.Drivers.DrvAcp.View;

internal class DevAcpView : DeviceView
{
    public DevAcpView(DriverView parentView, Config.LineConfig lineConfig, Config.DeviceConfig deviceConfig) : base(parentView, lineConfig, deviceConfig)
    {
        CanShowProperties = true;
    }

    public override bool ShowProperties()
    {
        var viewModel = new DevConfigViewModel(AppDirs, LineConfig.CommLineNum, DeviceNum);
        var window = new DevConfigView()
        {
            DataContext = viewModel
        };
        window.ShowWindow("", setting =>
        {
            setting.SizeToContent = SizeToContent.Manual;
            setting.ResizeMode = ResizeMode.CanResize;
        });
        return false;
    }

    public override Config.PollingOptions GetPollingOptions()
    {
        return Config.PollingOptions.CreateWithDefaultDelay();
    }

    public override ICollection<CnlPrototype> GetCnlPrototypes()
    {
        AcpConfigService service = new AcpConfigService(AppDirs, LineConfig.CommLineNum, DeviceNum);
        (IEnumerable<ReadItem> reads, IEnumerable<WriteItem> writes) = service.GetDeviceConfig();

        List < CnlPrototype > cnlPrototypes = new List<CnlPrototype>();

        // Read tag numbers count up from 1 in item order, and every read item advances the counter
        // even when it has a tag code, e.g. codes "", "A", "" give tag numbers 1, none, 3.
        int startNum = 1;

        // Read channels record enabled, status-change and command events, while write channels
        // below leave out status change.
        int readMask = new EventMask()
        {
            Enabled = true,
            StatusChange = true,
            Command = true,
        }.Value;
        int writeMask = new EventMask()
        {
            Enabled = true,
            Command = true,
        }.Value;

        // 遍历读取项
        foreach (var r in reads)
        {
            CnlPrototype readPrototype = new()
            {
                Active = r.Active,
                Name = r.DisplayName,
                CnlTypeID = CnlTypeID.InputOutput,
                TagNum = string.IsNullOrEmpty(r.TagCode) ? startNum : null,
                TagCode = r.TagCode,
                EventMask = readMask
            };
            // Every read channel is typed as double, whatever the source item holds.
            readPrototype.DataTypeID = DataTypeID.Double;
            cnlPrototypes.Add(readPrototype);
            startNum++;
        }

        // 遍历命令项
        foreach (var w in writes)
        {
            // Write items use CmdNum as the tag number only when no command code is set, and each
            // command channel is created active.
            CnlPrototype writePrototype = new()
            {
                Active = true,
                Name = w.DisplayName,
                CnlTypeID = CnlTypeID.Output,
                TagNum = string.IsNullOrEmpty(w.CmdCode) ? w.CmdNum : null,
                TagCode = w.CmdCode,
                EventMask = writeMask
            };
            cnlPrototypes.Add(writePrototype);
        }

        return cnlPrototypes;
    }
}
