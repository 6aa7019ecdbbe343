// Stand-in for XNA Game Studio (Microsoft.Xna.Framework.Storage): storage containers are folders on disk.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        /// <summary>Test hook: folder holding the containers.</summary>
        public static string StorageRoot = System.IO.Path.Combine(StorageContainer.TitleLocation, "storage");

        internal StorageDevice() { }
        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            string path = System.IO.Path.Combine(StorageRoot, titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public class StorageContainer : IDisposable
    {
        /// <summary>The folder of the executable.</summary>
        public static string TitleLocation { get { return AppContext.BaseDirectory; } }

        public string Path { get; private set; }
        internal StorageContainer(string path) { Path = path; }
        public void Dispose() { }
    }
}
