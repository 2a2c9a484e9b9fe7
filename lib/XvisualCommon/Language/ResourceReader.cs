using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace XvisualCommon.Language
{
    public static class ResourceReader
    {
        /// <summary>
        /// Reads a JSON resource embedded in the calling assembly, found by its file name
        /// (the end of the resource name), e.g. "MenuConfig.json".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T ReadEmbeddedResourceAsJson<T>(string name)
        {
            var assembly = Assembly.GetCallingAssembly();
            string resource = assembly.GetManifestResourceNames()
                .FirstOrDefault(r => r == name || r.EndsWith("." + name, StringComparison.OrdinalIgnoreCase))
                ?? throw new FileNotFoundException($"Embedded resource {name} not found in {assembly.GetName().Name}.");
            using var stream = assembly.GetManifestResourceStream(resource);
            return JsonSerializer.Deserialize<T>(stream);
        }
    }
}
