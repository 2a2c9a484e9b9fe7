/*
 * These tests drive the ACP driver's Administrator-side code without its WPF window. Each test
 * starts an AcpTestHost over a simulated controller holding the Controller variables. It saves
 * device or line files into host.Dir, then builds either DrvAcpView with a device view or a
 * DevConfigViewModel over that folder. Channel prototypes, loaded properties, the query tree,
 * adding variables, saving and cancelling are checked against the view models and against the
 * files read back from disk. The "AcpSim" collection keeps these tests from running in parallel
 * with others in that collection.
 */
using Xunit;
using Scada.Comm;
using Scada.Comm.Config;
using Scada.Comm.Drivers.DrvAcp.Common;
using Scada.Comm.Drivers.DrvAcp.View;
using Scada.Data.Const;
using Scada.Data.Entities;
using SelroTor.Tests.DrvAcp;
using static SelroTor.Tests.DrvAcp.AcpTestHost;

namespace SelroTor.Tests.AcpView
{
    /// <summary>Jobs 7-9: the driver view as the Administrator joins it, without its WPF window.</summary>
    [Collection("AcpSim")]
    public class DrvAcpViewTests
    {
        /// <summary>
        /// The variables the simulated controller offers; after a query they appear as a Main node
        /// holding Main.Speed and Main.On, followed by Count.
        /// </summary>
        private static readonly string[] Controller = ["Main.Speed REAL 1.5", "Main.On BOOL 1", "Count DINT 3"];

        private static DevConfigViewModel OpenProperties(AcpTestHost host, int deviceNum = 1) =>
            new(new AppDirs { ConfigDir = host.Dir }, 1, deviceNum);

        [Fact]
        public void Job7_8_DriverView_ChannelPrototypesFromTheSavedDeviceConfig()
        {
            using AcpTestHost host = new(Controller);
            // A read whose tag code is blanked, so its channel has to be numbered instead of
            // coded.
            ReadConfig noCode = Read("Count", "DINT");
            noCode.TagCode = "";
            // A write with no command code, identified only by the command number set below.
            WriteConfig byNum = Write("", "Main.On", "BOOL");
            byNum.CmdNum = 7;
            // noCode is saved twice, so the device has three reads and two writes; the duplicate
            // is not merged and gives two channels.
            host.SaveDevice(1, [Read("Main.Speed", "REAL"), noCode, noCode], Write("SetOn", "Main.On", "BOOL"), byNum);
            DrvAcpView driverView = new() { AppDirs = new AppDirs { ConfigDir = host.Dir } };

            var deviceView = driverView.CreateDeviceView(new LineConfig { CommLineNum = 1 }, new DeviceConfig { DeviceNum = 1 });
            var cnls = deviceView.GetCnlPrototypes().ToList();

            Assert.Equal("DrvAcp", driverView.Name);
            Assert.True(driverView.CanCreateDevice && deviceView.CanShowProperties);
            // A write channel is named by its command code, so the write with no code gets an
            // empty name.
            Assert.Equal(["Main.Speed name", "Count name", "Count name", "SetOn", ""], cnls.Select(c => c.Name));
            // Reads become input-output channels and writes become output channels.
            Assert.Equal([CnlTypeID.InputOutput, CnlTypeID.InputOutput, CnlTypeID.InputOutput, CnlTypeID.Output, CnlTypeID.Output],
                cnls.Select(c => c.CnlTypeID));
            // a code wins over a number; reads are numbered 1, 2, 3 in order, writes by CmdNum
            Assert.Equal([null, 2, 3, null, 7], cnls.Select(c => c.TagNum));
            // Only the first read and the coded write keep a tag code; the others carry the
            // numbers checked above.
            Assert.Equal(["Main.Speed", "", "", "SetOn", ""], cnls.Select(c => c.TagCode));
            // All three reads get Double, whatever their controller type (REAL or DINT).
            Assert.All(cnls.Take(3), c => Assert.Equal(DataTypeID.Double, c.DataTypeID));
            // A read channel and a write channel get different event masks.
            Assert.NotEqual(cnls[0].EventMask, cnls[3].EventMask);
        }

        [Fact]
        public void ChannelPrototypes_MissingDeviceFile_GivesNone()
        {
            using AcpTestHost host = new();
            // No device file is saved in this test.
            DrvAcpView driverView = new() { AppDirs = new AppDirs { ConfigDir = host.Dir } };

            // Device 4 has no file, and the view returns no prototypes instead of failing.
            var deviceView = driverView.CreateDeviceView(new LineConfig { CommLineNum = 1 }, new DeviceConfig { DeviceNum = 4 });

            Assert.Empty(deviceView.GetCnlPrototypes());
        }

        [Fact]
        public void Job9_Properties_LoadsTheDeviceConfigAndLineAddress()
        {
            using AcpTestHost host = new(Controller);
            // Saves one read and one write for device 1.
            host.SaveDevice(1, [Read("Main.Speed", "REAL")], Write("SetOn", "Main.On", "BOOL"));

            var vm = OpenProperties(host);

            // Rows come from the saved device file, one row per config.
            Assert.Equal("Main.Speed", Assert.Single(vm.Reads).VarName);
            Assert.Equal("REAL", vm.Reads[0].DataType);
            Assert.Equal("SetOn", Assert.Single(vm.Writes).CmdCode);
            // The address is loaded with the rest, although this test saves no line file of its
            // own.
            Assert.Equal("127.0.0.1", vm.ConnectionOptions.DeviceId);
            // The list of types offered for the type column includes REAL.
            Assert.Contains("REAL", vm.DataTypes.Values);
        }

        [Fact]
        public async Task Job9_Query_BuildsTheTreeAndStoresTheAddress()
        {
            using AcpTestHost host = new(Controller);
            // The stale address lets the check below show that the query overwrote the line file.
            host.SaveLine(1, "old-address");
            var vm = OpenProperties(host);
            // The query connects using the address in ConnectionOptions.
            vm.ConnectionOptions.DeviceId = "127.0.0.1";

            await vm.QueryCommand.ExecuteAsync(null);

            // The tree has a single root above the controller's top-level names.
            AcpNode root = Assert.Single(vm.TreeSource);
            // Top-level nodes follow the controller's order, and the dotted names are grouped
            // under Main.
            Assert.Equal(["Main", "Count"], root.Children.Select(n => n.Content.NodeName));
            // Members keep their full dotted names, not just the part after the dot.
            Assert.Equal(["Main.Speed", "Main.On"], root.Children[0].Children.Select(n => n.Content.NodeName));
            // A child's Parent points back to its containing node.
            Assert.Same(root, root.Children[0].Parent);
            // Reading the line file fresh proves that the query stored the address there.
            AcpLineConfig line = new();
            Assert.True(line.Load(Path.Combine(host.Dir, AcpLineConfig.GetFileName(1)), out _));
            Assert.Equal("127.0.0.1", line.ConnectionOptions.DeviceId);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task Job9_AddVariable_AddsOnceThenSelectsTheRow(bool toWrite)
        {
            using AcpTestHost host = new(Controller);
            var vm = OpenProperties(host);
            // The other tab is selected first, so the check on TabIndex below shows that adding
            // switches to the matching tab: 1 for writes, 0 for reads.
            vm.TabIndex = toWrite ? 0 : 1;
            List<string> focus = [];
            // Collects each focus request so the count of requests can be checked.
            vm.FocusRequestEvent += (_, e) => focus.Add(e.Target);
            await vm.QueryCommand.ExecuteAsync(null);
            // The Main group and its first member, Main.Speed.
            AcpNode group = vm.TreeSource[0].Children[0];
            AcpNode speed = group.Children[0];
            var command = toWrite ? vm.AddToWriteCommand : vm.AddToReadCommand;

            vm.SelectedNode = group;
            // A group node cannot be added; only a variable can.
            Assert.False(command.CanExecute(group));
            vm.SelectedNode = speed;
            Assert.True(command.CanExecute(speed));
            await command.ExecuteAsync(speed);
            // A second add of the same variable leaves a single row but requests focus again.
            await command.ExecuteAsync(speed);

            Assert.Equal(toWrite ? 1 : 0, vm.TabIndex);
            Assert.Equal([toWrite ? "WriteDataGrid" : "ReadDataGrid", toWrite ? "WriteDataGrid" : "ReadDataGrid"], focus);
            if (toWrite)
            {
                Assert.Empty(vm.Reads);
                WriteItem item = Assert.Single(vm.Writes);
                Assert.Same(item, vm.SelectedWriteItem);
                // A new write takes the full variable name as its display name and command code,
                // with command number 0.
                Assert.Equal(("Main.Speed", "Main.Speed", "Main.Speed", 0), (item.DisplayName, item.CmdCode, item.VarName, item.CmdNum));
            }
            else
            {
                Assert.Empty(vm.Writes);
                ReadItem item = Assert.Single(vm.Reads);
                Assert.Same(item, vm.SelectedReadItem);
                // A new read takes the variable name as its tag code and starts active.
                Assert.Equal(("Main.Speed", "Main.Speed", "Main.Speed", true), (item.DisplayName, item.TagCode, item.VarName, item.Active));
            }
        }

        [Fact]
        public async Task Job9_Save_WritesTheDeviceFileAndCloses()
        {
            using AcpTestHost host = new(Controller);
            // One saved read, so Reads[0] below is Count.
            host.SaveDevice(1, [Read("Count", "DINT")]);
            var vm = OpenProperties(host);
            int closed = 0;
            vm.CloseEvent += (_, _) => closed++;
            await vm.QueryCommand.ExecuteAsync(null);
            // Main.On, the second member of the Main group.
            AcpNode on = vm.TreeSource[0].Children[0].Children[1];
            vm.SelectedNode = on;
            await vm.AddToWriteCommand.ExecuteAsync(on);
            // Edits the new write and the loaded read before saving, so the file shows that both
            // kinds of edit are written.
            vm.Writes[0].DataType = "BOOL";
            vm.Writes[0].CmdNum = 4;
            vm.Reads[0].Active = false;

            await vm.SaveCommand.ExecuteAsync(null);

            AcpDeviceConfig config = new();
            // The device file is read back from disk, not from the view model.
            Assert.True(config.Load(Path.Combine(host.Dir, AcpDeviceConfig.GetFileName(1)), out string errMsg), errMsg);
            ReadConfig read = Assert.Single(config.ReadConfigs);
            // The read stays, with its Active flag cleared.
            Assert.Equal(("Count", "DINT", false), (read.VarName, read.DataType, read.Active));
            WriteConfig write = Assert.Single(config.WriteConfigs);
            Assert.Equal(("Main.On", "Main.On", "BOOL", 4), (write.CmdCode, write.VarName, write.DataType, write.CmdNum));
            // Saving closes the window exactly once.
            Assert.Equal(1, closed);
        }

        [Fact]
        public async Task Job9_Cancel_ClosesWithoutWriting()
        {
            using AcpTestHost host = new(Controller);
            var vm = OpenProperties(host);
            int closed = 0;
            vm.CloseEvent += (_, _) => closed++;
            // A row is added but not saved.
            vm.Reads.Add(new ReadItem { VarName = "Count" });

            await vm.CancelCommand.ExecuteAsync(null);

            // Cancel writes no device file; none existed before.
            Assert.False(File.Exists(Path.Combine(host.Dir, AcpDeviceConfig.GetFileName(1))));
            // Cancel closes the window once.
            Assert.Equal(1, closed);
        }
    }
}
