/*
 * Checks the rules under the ACP driver's jobs: device and line config files keep or fall back on
 * their values, and controller texts convert to numbers by PLC type. Commands turn values into
 * variable types, and bad values, unknown types and unknown command codes are refused. As in the
 * job tests, every case gets its own AcpTestHost folder and simulated controller file. Failures
 * are checked through the host's collected log messages.
 */
using Xunit;
using Scada.Comm.Drivers.DrvAcp.Common;
using Scada.Comm.Lang;
using Scada.Data.Models;
using static SelroTor.Tests.DrvAcp.AcpTestHost;

namespace SelroTor.Tests.DrvAcp
{
    /// <summary>The rules the driver's jobs rest on: config files, type conversions and refusals.</summary>
    [Collection("AcpSim")]
    public class DrvAcpRuleTests
    {
        [Fact]
        public void DeviceConfig_RoundTripKeepsEveryAttribute()
        {
            using AcpTestHost host = new();
            // IsArray is set on both entries so that the round trip also covers the attributes
            // that are not at their default.
            ReadConfig read = new() { Active = true, DisplayName = "Speed", TagCode = "T1", VarName = "Main.Speed", DataType = "REAL", IsArray = true };
            WriteConfig write = new() { DisplayName = "Set", CmdNum = 4, CmdCode = "C1", VarName = "Main.Run", DataType = "BOOL", IsArray = true };
            host.SaveDevice(3, [read], write);

            AcpDeviceConfig config = new();
            Assert.True(config.Load(host.Storage, AcpDeviceConfig.GetFileName(3), out _));

            // The strict comparison also fails if the loaded entry has members that the saved one
            // lacks.
            Assert.Equivalent(read, Assert.Single(config.ReadConfigs), true);
            Assert.Equivalent(write, Assert.Single(config.WriteConfigs), true);
        }

        /// <summary>
        /// The first case has no sections. The second has an unknown root, a repeated tagCode that
        /// still gives two reads, and a cmdNum "x" that falls back to 0.
        /// </summary>
        [Theory]
        [InlineData("<AcpDeviceConfig/>", 0, 0)]
        [InlineData("<X><Reads><Read tagCode='A'/><Read tagCode='A'/></Reads><Writes><Write cmdNum='x'/></Writes></X>", 2, 1)]
        public void DeviceConfig_MissingSectionsAndAttributesFallBack(string xml, int reads, int writes)
        {
            using AcpTestHost host = new();
            File.WriteAllText(Path.Combine(host.Dir, "DrvAcp_001.xml"), xml);

            AcpDeviceConfig config = new();
            Assert.True(config.Load(host.Storage, "DrvAcp_001.xml", out _));

            Assert.Equal(reads, config.ReadConfigs.Count);
            Assert.Equal(writes, config.WriteConfigs.Count);
            // Attributes that are missing give false or an empty string; only tagCode was given.
            Assert.All(config.ReadConfigs, r => Assert.Equal((false, "", "A", ""), (r.Active, r.DisplayName, r.TagCode, r.DataType)));
            Assert.All(config.WriteConfigs, w => Assert.Equal((0, ""), (w.CmdNum, w.CmdCode)));
        }

        /// <summary>
        /// The root element's name is not checked. An empty ConnectionOptions gives an empty
        /// address, and a missing one keeps null.
        /// </summary>
        [Theory]
        [InlineData("<OpcLineConfig><ConnectionOptions><IP>127.0.0.1</IP></ConnectionOptions></OpcLineConfig>", "127.0.0.1")]
        [InlineData("<AnyRoot><ConnectionOptions/></AnyRoot>", "")]
        [InlineData("<OpcLineConfig/>", null)]
        public void LineConfig_LoadsTheAddressOrKeepsTheDefault(string xml, string? address)
        {
            using AcpTestHost host = new();
            File.WriteAllText(Path.Combine(host.Dir, "line.xml"), xml);

            AcpLineConfig config = new();
            Assert.True(config.Load(host.Storage, "line.xml", out _));

            Assert.Equal(address, config.ConnectionOptions.DeviceId);
            // No case sets a timeout, so the default of 1000 ms must survive each load.
            Assert.Equal(1000, config.ConnectionOptions.SendTimeoutMS);
        }

        /// <summary>
        /// Each value lands in DeviceData as a double, including unsigned values past the int
        /// range, such as 4000000000 for UDINT; BOOL FALSE becomes 0.0.
        /// </summary>
        [Theory]
        [InlineData("USINT", "200", 200.0)]
        [InlineData("UINT", "60000", 60000.0)]
        [InlineData("UDINT", "4000000000", 4000000000.0)]
        [InlineData("ULINT", "9000000000", 9000000000.0)]
        [InlineData("SINT", "-100", -100.0)]
        [InlineData("INT", "-30000", -30000.0)]
        [InlineData("LINT", "-9000000000", -9000000000.0)]
        [InlineData("WORD", "65535", 65535.0)]
        [InlineData("DWORD", "70000", 70000.0)]
        [InlineData("LWORD", "80000", 80000.0)]
        [InlineData("LREAL", "0.1", 0.1)]
        [InlineData("BOOL", "FALSE", 0.0)]
        public void Session_ConvertsEachTypeToANumber(string type, string text, double expected)
        {
            using AcpTestHost host = new($"V {type} {text}");
            host.SaveDevice(1, [Read("V", type)]);
            var device = host.Start();

            device.Session();

            Assert.Equal(expected, device.DeviceData.Get("V"));
        }

        /// <summary>
        /// In none of these cases may a value be set. Only the failed DINT read, the text "x", must
        /// log "Value of V is not a DINT".
        /// </summary>
        [Theory]
        [InlineData("BYTE")]    // a plcopen type with no numeric conversion
        [InlineData("FOO")]     // no such type
        [InlineData("")]
        [InlineData("DINT", "x")]   // the read fails: logged, and no value is set
        public void Session_LeavesTagsOfUnsupportedTypesAndFailedReadsWithoutValue(string type, string text = "5")
        {
            using AcpTestHost host = new($"V {type} {text}");
            host.SaveDevice(1, [Read("V", type)]);
            var device = host.Start();

            device.Session();

            Assert.Null(device.DeviceData.Get("V"));
            Assert.Equal(text == "x", host.Messages.Any(m => m.StartsWith("Value of V is not a DINT")));
        }

        /// <summary>
        /// The fraction is dropped for DINT (3.7 is stored as "3"), 1e12 is written as plain
        /// digits, and BOOL 0 is written as "FALSE".
        /// </summary>
        [Theory]
        [InlineData("DINT", 3.7, "3")]
        [InlineData("ULINT", 1e12, "1000000000000")]
        [InlineData("BOOL", 0, "FALSE")]
        public void Command_ConvertsTheValueToTheVariableType(string type, double val, string stored)
        {
            using AcpTestHost host = new($"V {type} 1");
            host.SaveDevice(1, [], Write("C", "V", type));
            var device = host.Start();

            device.SendCommand(new TeleCommand { CmdCode = "C", CmdVal = val });

            // Trim removes any trailing line break, so only the single variable line is compared.
            Assert.Equal($"V {type} {stored}", File.ReadAllText(host.ControllerFile).Trim());
        }

        /// <summary>
        /// Each case must leave the file at its first value of 1 and log "Acp WriteVar Error V:".
        /// </summary>
        [Theory]
        [InlineData("BOOL", 0.5)]       // BOOL takes exactly 0 or 1
        [InlineData("USINT", 256)]      // past the type's width
        [InlineData("DINT", double.NaN)]
        [InlineData("BYTE", 1)]         // not among the known types
        public void Command_RefusesABadValueAndLogsIt(string type, double val)
        {
            using AcpTestHost host = new($"V {type} 1");
            host.SaveDevice(1, [], Write("C", "V", type));
            var device = host.Start();

            device.SendCommand(new TeleCommand { CmdCode = "C", CmdVal = val });

            Assert.Equal($"V {type} 1", File.ReadAllText(host.ControllerFile).Trim());
            Assert.Contains(host.Messages, m => m.StartsWith("Acp WriteVar Error V:"));
        }

        /// <summary>
        /// Each case must leave the file unchanged and log CommPhrases.InvalidCommand.
        /// </summary>
        [Theory]
        [InlineData("c", true)]     // codes are case-sensitive
        [InlineData("", true)]
        [InlineData("C", false)]    // no device file, so no command is known
        public void Command_UnknownCodeIsInvalid(string code, bool withDeviceFile)
        {
            using AcpTestHost host = new("V DINT 1");
            // Without a device file the device knows no command at all, so even "C" is invalid.
            if (withDeviceFile)
                host.SaveDevice(1, [], Write("C", "V", "DINT"));
            var device = host.Start();

            device.SendCommand(new TeleCommand { CmdCode = code, CmdVal = 2 });

            Assert.Equal("V DINT 1", File.ReadAllText(host.ControllerFile).Trim());
            Assert.Contains(CommPhrases.InvalidCommand, host.Messages);
        }
    }
}
