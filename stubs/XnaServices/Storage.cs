// Stand-in for XNA's Storage (storage devices and containers), an Xbox device that MonoGame
// doesn't have. The one device is always connected; its containers are folders under the user's
// local application data folder, and the title location is the program's own folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected
        {
            get { return true; }
        }

        public StorageContainer OpenContainer(string sTitleName)
        {
            string sPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), sTitleName);
            Directory.CreateDirectory(sPath);
            return new StorageContainer(sPath);
        }
    }

    public class StorageContainer : IDisposable
    {
        private string m_sPath;

        public StorageContainer(string sPath)
        {
            m_sPath = sPath;
        }

        public string Path
        {
            get { return m_sPath; }
        }

        public static string TitleLocation
        {
            get { return AppContext.BaseDirectory; }
        }

        public void Dispose()
        {
        }
    }
}
