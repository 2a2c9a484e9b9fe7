using System.IO;
using System.Reflection;

namespace SelroTor
{
    public partial class App
    {
        /// <summary>
        /// Finds an assembly that the runtime could not resolve among the DLLs under the program's
        /// folder, such as the extensions in its subfolders.
        /// </summary>
        private static Assembly? CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string fileName = new AssemblyName(args.Name).Name + ".dll";
            string path = Directory.EnumerateFiles(AppContext.BaseDirectory, fileName, SearchOption.AllDirectories)
                .FirstOrDefault();
            return path == null ? null : Assembly.LoadFrom(path);
        }
    }
}
