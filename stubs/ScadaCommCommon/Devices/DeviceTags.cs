// Stand-in for the Communicator's device tags and data (host code, not rebuilt): the tags of a device and their current values.
using System.Collections;

namespace Scada.Comm.Devices
{
    public class DeviceTag
    {
        public string Code { get; init; }
        public string Name { get; init; }
    }

    public class TagGroup(string name = "")
    {
        public string Name { get; } = name;
        public List<DeviceTag> DeviceTags { get; } = [];

        public DeviceTag AddTag(string code, string name)
        {
            DeviceTag tag = new() { Code = code, Name = name };
            DeviceTags.Add(tag);
            return tag;
        }
    }

    public class DeviceTags : IEnumerable<DeviceTag>
    {
        public List<TagGroup> TagGroups { get; } = [];

        public void AddGroup(TagGroup tagGroup) => TagGroups.Add(tagGroup);

        public IEnumerator<DeviceTag> GetEnumerator() => TagGroups.SelectMany(g => g.DeviceTags).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Current values of a device's tags by tag code: a number, or text for an ASCII tag.</summary>
    public class DeviceData(DeviceTags deviceTags)
    {
        private readonly Dictionary<string, object> values = [];

        public void Set(string tagCode, double val) => SetValue(tagCode, val);

        public void SetAscii(string tagCode, string val) => SetValue(tagCode, val);

        /// <summary>The value of the tag, or null when it has none yet.</summary>
        public object Get(string tagCode) => values.GetValueOrDefault(tagCode);

        private void SetValue(string tagCode, object val)
        {
            // a value of a code that no tag has goes nowhere
            if (deviceTags.Any(t => t.Code == tagCode))
                values[tagCode] = val;
        }
    }
}
