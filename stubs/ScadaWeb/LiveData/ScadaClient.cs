// Stand-in for the Server's client (host code, not rebuilt): current channel data read from a plain file on each request.
using System.Collections.Concurrent;
using System.Globalization;
using Scada.Client;
using Scada.Data.Models;

namespace Scada.Web.Services
{
    public interface IClientAccessor
    {
        ScadaClient ScadaClient { get; }
    }

    public class ClientAccessor : IClientAccessor
    {
        public ClientAccessor(ScadaClient scadaClient)
        {
            ScadaClient = scadaClient;
        }

        public ScadaClient ScadaClient { get; }
    }
}

namespace Scada.Client
{
    /// <summary>
    /// The stand-in Server's current data come from a text file, one channel a line:
    /// "number value status", a value that is no number being a text. Channels missing from it have status 0.
    /// </summary>
    public class ScadaClient
    {
        private readonly string dataFile;
        private readonly ConcurrentDictionary<long, int[]> cnlLists = new();
        private long lastListID;

        public ScadaClient(string dataFile)
        {
            this.dataFile = dataFile;
        }

        /// <summary>Gets the current data of the channels, and if useCache, remembers them as a list whose ID it returns.</summary>
        public CnlData[] GetCurrentData(int[] cnlNums, bool useCache, out long cnlListID)
        {
            cnlListID = 0;
            if (useCache)
            {
                cnlListID = Interlocked.Increment(ref lastListID);
                cnlLists[cnlListID] = cnlNums;
            }

            return ReadData(cnlNums);
        }

        /// <summary>Gets the current data of a remembered list; an unknown list gives no data and sets the ID to 0.</summary>
        public CnlData[] GetCurrentData(ref long cnlListID)
        {
            if (cnlLists.TryGetValue(cnlListID, out var cnlNums))
                return ReadData(cnlNums);

            cnlListID = 0;
            return [];
        }

        private CnlData[] ReadData(int[] cnlNums)
        {
            var data = new Dictionary<int, CnlData>();
            foreach (var line in File.ReadAllLines(dataFile))
            {
                var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 3 && int.TryParse(parts[0], out var num) && int.TryParse(parts[2], out var stat))
                {
                    data[num] = double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var val)
                        ? new CnlData(val, stat)
                        : new CnlData(0, stat, parts[1]);
                }
            }

            return cnlNums.Select(n => data.GetValueOrDefault(n)).ToArray();
        }
    }
}
