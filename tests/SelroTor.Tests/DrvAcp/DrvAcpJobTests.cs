/*
 * Runs the ACP driver through its six jobs in the way the Communicator uses it. Each test uses an
 * AcpTestHost, whose folder holds the line and device files and the simulated controller's text
 * file. Tests build a device with Start, then poll it with Session or send it commands. The
 * results are read from DeviceData, or from the controller file that the commands rewrite. The
 * AcpSim collection keeps these tests from running in parallel.
 */
using Xunit;
using System.Text;
using Scada.Comm.Config;
using Scada.Comm.Drivers.DrvAcp.Common;
using Scada.Comm.Drivers.DrvAcp.Logic;
using Scada.Comm.Lang;
using Scada.Data.Models;
using static SelroTor.Tests.DrvAcp.AcpTestHost;

namespace SelroTor.Tests.DrvAcp
{
    /// <summary>Jobs 1-6: the driver as the Communicator joins it, against a simulated controller.</summary>
    [Collection("AcpSim")]
    public class DrvAcpJobTests
    {
        [Fact]
        public void Job1_LineOptions_SavedAddressIsTheControllerThatIsPolled()
        {
            using AcpTestHost host = new("Main.Count DINT 7");
            host.SaveLine(7, "127.0.0.1");
            host.SaveDevice(1, [Read("Main.Count", "DINT")]);
            host.CommLineNum = 7;

            var device = host.Start();
            device.Session();

            Assert.True(File.Exists(Path.Combine(host.Dir, "DrvAcp_line007.xml")));
            // "Main.Count DINT 7" in the controller file comes back as the double 7.0.
            Assert.Equal(7.0, device.DeviceData.Get("Main.Count"));
        }

        [Fact]
        public void Job2_DeviceConfig_SavedReadsAndWritesAreLoadedByTheDevice()
        {
            using AcpTestHost host = new("Main.Count DINT 7");
            host.SaveDevice(2, [Read("Main.Count", "DINT")], Write("SetCount", "Main.Count", "DINT"));

            var device = host.Start(2);
            // The command is sent before Session, so the 9 read back shows that the write reached
            // the controller file.
            device.SendCommand(new TeleCommand { CmdCode = "SetCount", CmdVal = 9 });
            device.Session();

            // The device file is named by device number, padded to three digits.
            Assert.True(File.Exists(Path.Combine(host.Dir, "DrvAcp_002.xml")));
            Assert.Equal(9.0, device.DeviceData.Get("Main.Count"));
        }

        [Fact]
        public void Job3_Driver_CodeAndOneDeviceLogicPerDevice()
        {
            using AcpTestHost host = new();
            host.SaveDevice(1, [Read("A", "DINT")]);
            host.SaveDevice(2, [Read("B", "DINT"), Read("C", "DINT")]);
            DrvAcpLogic driver = new(host);

            var dev1 = driver.CreateDevice(host, new DeviceConfig { DeviceNum = 1 });
            var dev2 = driver.CreateDevice(host, new DeviceConfig { DeviceNum = 2 });
            // Each device is started and its tags are set up on its own, just as Start does for a
            // single device.
            dev1.OnCommLineStart(); dev1.InitDeviceTags();
            dev2.OnCommLineStart(); dev2.InitDeviceTags();

            Assert.Equal("DrvAcp", driver.Code);
            Assert.IsType<DevAcpLogic>(dev1);
            Assert.NotSame(dev1, dev2);
            // Each device gets only the tags from its own device file.
            Assert.Equal(["A"], dev1.DeviceTags.Select(t => t.Code));
            Assert.Equal(["B", "C"], dev2.DeviceTags.Select(t => t.Code));
        }

        [Fact]
        public void Job4_DeviceTags_OneTagPerReadItem()
        {
            using AcpTestHost host = new();
            host.SaveDevice(1, [Read("Main.Speed", "REAL"), Read("Main.Name", "STRING")]);

            var device = host.Start();

            // A tag's Code comes from TagCode and its Name from DisplayName, which the Read helper
            // sets to the variable name plus " name".
            Assert.Equal([("Main.Speed", "Main.Speed name"), ("Main.Name", "Main.Name name")],
                device.DeviceTags.Select(t => (t.Code, t.Name)));
        }

        [Fact]
        public void Job5_Session_SetsEachTagFromTheController()
        {
            using AcpTestHost host = new("# comment", "Main.Speed REAL 12.5", "Main.Count DINT -42",
                "Main.Run BOOL TRUE", "Main.Name STRING Recipe A");
            // The controller file opens with a "# comment" line, which must not upset the reads.
            host.SaveDevice(1, [Read("Main.Speed", "REAL"), Read("Main.Count", "DINT"),
                Read("Main.Run", "BOOL"), Read("Main.Name", "STRING")]);
            var device = host.Start();

            device.Session();
            // The values are taken before the file is edited, in the order of the tags.
            object[] first = [.. device.DeviceTags.Select(t => device.DeviceData.Get(t.Code))];
            // The file is changed between the two sessions, so the second session must read the
            // controller again and not reuse the first values.
            File.WriteAllText(host.ControllerFile, File.ReadAllText(host.ControllerFile).Replace("-42", "43"));
            device.Session();

            // BOOL TRUE becomes 1.0, DINT -42 becomes -42.0, and a STRING stays text.
            Assert.Equal([12.5, -42.0, 1.0, "Recipe A"], first);
            Assert.Equal(43.0, device.DeviceData.Get("Main.Count"));
        }

        [Fact]
        public void Job6_Commands_WriteByCodeAndLogUnknownCodes()
        {
            using AcpTestHost host = new("Main.Speed REAL 1", "Main.Run BOOL FALSE", "Main.Name STRING a");
            host.SaveDevice(1, [], Write("SetSpeed", "Main.Speed", "REAL"), Write("Run", "Main.Run", "BOOL"),
                Write("SetName", "Main.Name", "STRING"));
            var device = host.Start();

            device.SendCommand(new TeleCommand { CmdCode = "SetSpeed", CmdVal = 3.25 });
            device.SendCommand(new TeleCommand { CmdCode = "Run", CmdVal = 1 });
            // A STRING command carries its text as UTF-8 bytes in CmdData and not in CmdVal.
            device.SendCommand(new TeleCommand { CmdCode = "SetName", CmdData = Encoding.UTF8.GetBytes("Recipe B") });
            // "Stop" has no write entry, so it must be refused and logged.
            device.SendCommand(new TeleCommand { CmdCode = "Stop", CmdVal = 1 });

            Assert.True(device.CanSendCommands);
            // The controller file is rewritten in its old line order, each line holding its new
            // value.
            Assert.Equal(["Main.Speed REAL 3.25", "Main.Run BOOL TRUE", "Main.Name STRING Recipe B"],
                File.ReadAllLines(host.ControllerFile));
            Assert.Contains(CommPhrases.InvalidCommand, host.Messages);
        }
    }
}
