/*
 * Locates the line and device configuration files for one communication line and device, and moves
 * their contents between disk and the editor. Device configs are mapped through AutoMapper to and
 * from ReadItem and WriteItem rows, while line options pass through unchanged. The two config
 * objects live as long as the service, so each load or set reuses and overwrites the same
 * instance.
 */
using AutoMapper;

using Scada.Comm.Drivers.DrvAcp.Common;
using Scada.Comm.Drivers.DrvAcp.View.Profiles;

using ScadaMapping;

namespace Scada.Comm.Drivers.DrvAcp.View.Services
{
    public class AcpConfigService
    {
        public string LineConfigFileName { get; }

        public string DeviceConfigFileName { get; }

        public AcpLineConfig LineConfig { get; } = new();

        public AcpDeviceConfig DeviceConfig { get; } = new();

        /// <summary>
        /// File names are built from the line and device numbers joined to the config directory;
        /// nothing is read until a getter runs.
        /// </summary>
        public AcpConfigService(AppDirs appDirs, int commLineNum, int deviceNum)
        {
            LineConfigFileName = Path.Combine(appDirs.ConfigDir, AcpLineConfig.GetFileName(commLineNum));
            DeviceConfigFileName = Path.Combine(appDirs.ConfigDir, AcpDeviceConfig.GetFileName(deviceNum));
        }


        public (IEnumerable<ReadItem> reads, IEnumerable<WriteItem> writes) GetDeviceConfig()
        {
            // A failed load yields two empty sequences, and the error message is not passed on.
            if (!DeviceConfig.Load(DeviceConfigFileName, out var errMsg))
            {
                return ([], []);
            }

            var mapper = AutoMapperService.GetMapper();
            List<ReadItem> reads = mapper.Map<List<ReadItem>>(DeviceConfig.ReadConfigs);
            List<WriteItem> writes = mapper.Map<List<WriteItem>>(DeviceConfig.WriteConfigs);

            return (reads, writes);
        }

        public void SetDeviceConfig(IEnumerable<ReadItem> reads, IEnumerable<WriteItem> writes)
        {
            var mapper = AutoMapperService.GetMapper();
            // Both lists are replaced before saving, so if the save fails the in-memory config
            // still holds the new rows.
            DeviceConfig.ReadConfigs = mapper.Map<List<ReadConfig>>(reads);
            DeviceConfig.WriteConfigs = mapper.Map<List<WriteConfig>>(writes);
            if (!DeviceConfig.Save(DeviceConfigFileName, out var errMsg))
            {
                throw new InvalidOperationException($"Failed to save device configuration. Error: {errMsg}");
            }
        }

        public ACPConnectionOptions GetLineOptions()
        {
            if (!LineConfig.Load(LineConfigFileName, out var errMsg))
            {
                // Null signals a failed load here, unlike the device getter, which returns empty
                // sequences.
                return null;
            }

            return LineConfig.ConnectionOptions;
        }

        public void SetLineOptions(ACPConnectionOptions opt)
        {
            LineConfig.ConnectionOptions = opt;
            if (!LineConfig.Save(LineConfigFileName, out var errMsg))
            {
                throw new InvalidOperationException($"Failed to save line options. Error: {errMsg}");
            }
        }
    }
}
