// Example host doing the Communicator's part for the DrvAcp driver: loads the driver, creates one device of a line,
// starts the line, inits the tags, runs a session a second printing each tag, and sends commands typed as "code value".
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using Scada.Comm.Config;
using Scada.Comm.Devices;
using Scada.Comm.Drivers.DrvAcp.Logic;
using Scada.Data.Models;
using Scada.Log;
using Scada.Storages;

// Exits with code 1 unless there are at least three arguments and the second and third parse as
// integers; further arguments are ignored.
if (args.Length < 3 || !int.TryParse(args[1], out int lineNum) || !int.TryParse(args[2], out int deviceNum))
{
    Console.WriteLine("Usage: DrvAcpHost <config folder> <line number> <device number>");
    return 1;
}

ILog log = new ConsoleLog();
DrvAcpLogic driver = new(new CommContext(new FileStorage(args[0])));
DeviceLogic device = driver.CreateDevice(new LineContext(lineNum, log), new DeviceConfig { DeviceNum = deviceNum });
log.WriteLine("Driver {0}: line {1}, device {2}. Type a command as \"code value\", Ctrl+C to stop.", driver.Code, lineNum, deviceNum);
device.OnCommLineStart();
device.InitDeviceTags();

BlockingCollection<string> input = [];
// ReadLine blocks, so it runs on its own thread and sessions keep running; the thread stops at end
// of input, and as a background thread it does not keep the process alive.
new Thread(() =>
{
    while (Console.ReadLine() is string line)
        input.Add(line);
}) { IsBackground = true }.Start();

while (true)
{
    device.Session();
    foreach (DeviceTag tag in device.DeviceTags)
        log.WriteLine("  {0} ({1}) = {2}", tag.Code, tag.Name, device.DeviceData.Get(tag.Code) switch
        {
            null => "no value",
            string s => "\"" + s + "\"",
            object v => Convert.ToString(v, CultureInfo.InvariantCulture)
        });

    DateTime sessionEnd = DateTime.UtcNow.AddSeconds(1);
    // After each session, commands are taken for up to one second: TryTake waits only for the time
    // left, so a command typed after 0.4 s is sent at once and the wait goes on for 0.6 s more.
    // The first check keeps that time from going negative.
    while (sessionEnd > DateTime.UtcNow && input.TryTake(out string line, sessionEnd - DateTime.UtcNow))
    {
        // Splits at the first space only: "5 12.5 x" gives code "5" and value "12.5 x". A blank
        // line gives an empty code and is skipped.
        string[] parts = line.Trim().Split(' ', 2);
        if (parts[0] == "")
            continue;

        string valText = parts.Length > 1 ? parts[1] : "";
        if (!device.CanSendCommands)
        {
            log.WriteLine("The device does not accept commands");
            continue;
        }

        device.SendCommand(new TeleCommand
        {
            CmdCode = parts[0],
            CmdVal = double.TryParse(valText, NumberStyles.Float, CultureInfo.InvariantCulture, out double val) ? val : double.NaN,
            CmdData = Encoding.UTF8.GetBytes(valText)
        });
    }
}

/// <summary>
/// Hands the driver only the storage over the config folder given on the command line.
/// </summary>
class CommContext(IStorage storage) : ICommContext
{
    public IStorage Storage => storage;
}

class LineContext(int commLineNum, ILog log) : ILineContext
{
    public int CommLineNum => commLineNum;
    public ILog Log => log;
}
