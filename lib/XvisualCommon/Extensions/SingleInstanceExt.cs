using System.Security.Cryptography;
using System.Text;

namespace XvisualCommon.Extensions
{
    /// <summary>
    /// Lets one process at a time hold a project: a named mutex per project file.
    /// </summary>
    public static class SingleInstanceExt
    {
        private static Mutex _projectMutex;

        /// <summary>
        /// Takes the project for this process, releasing the one held before; false when another
        /// process holds it.
        /// </summary>
        public static bool TryOpenProject(string projectFile)
        {
            Release();
            string path = Path.GetFullPath(projectFile).ToUpperInvariant();
            string name = "Xvisual_" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(path)));
            var mutex = new Mutex(true, name, out bool createdNew);
            if (!createdNew)
            {
                mutex.Dispose();
                return false;
            }
            _projectMutex = mutex;
            return true;
        }

        /// <summary>Lets other processes open the project held by this one.</summary>
        public static void Release()
        {
            if (_projectMutex == null)
                return;
            _projectMutex.ReleaseMutex();
            _projectMutex.Dispose();
            _projectMutex = null;
        }
    }
}
