// STAND-IN: not the OpenNETCF.Desktop.Communication library. It carries only the members the tray
// calls, and it stands for a Windows Mobile device reached over ActiveSync by a folder on this
// machine: the folder named by the environment variable RAPI_DEVICE_ROOT. The device is present
// while that folder exists, and a device path such as \My Documents\x.sdf is a file under it.
using System;
using System.IO;
using System.Threading;

namespace OpenNETCF.Desktop.Communication
{
    public delegate void ActiveHandler();
    public delegate void DisconnectHandler();

    public enum SystemFolders
    {
        Personal
    }

    public class RAPIException : Exception
    {
        public RAPIException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Polls the device folder once a second and raises Active when it appears and Disconnect when
    /// it goes.
    /// </summary>
    public class ActiveSync
    {
        public event ActiveHandler Active;
        public event DisconnectHandler Disconnect;

        private readonly RAPI m_rapi;
        private readonly Timer m_timer;
        private bool m_wasPresent;

        internal ActiveSync(RAPI rapi)
        {
            m_rapi = rapi;
            m_wasPresent = rapi.DevicePresent;
            m_timer = new Timer(Poll, null, 1000, 1000);
        }

        private void Poll(object state)
        {
            bool present = m_rapi.DevicePresent;
            if (present == m_wasPresent)
            {
                return;
            }

            m_wasPresent = present;
            if (present)
            {
                Active?.Invoke();
            }
            else
            {
                Disconnect?.Invoke();
            }
        }
    }

    public class RAPI
    {
        private bool m_connected;

        public RAPI()
        {
            ActiveSync = new ActiveSync(this);
        }

        public ActiveSync ActiveSync { get; private set; }

        private static string DeviceRoot
        {
            get { return Environment.GetEnvironmentVariable("RAPI_DEVICE_ROOT"); }
        }

        public bool DevicePresent
        {
            get { return !string.IsNullOrEmpty(DeviceRoot) && Directory.Exists(DeviceRoot); }
        }

        public void Connect()
        {
            if (!DevicePresent)
            {
                throw new RAPIException("No device is connected.");
            }

            m_connected = true;
        }

        public void Disconnect()
        {
            m_connected = false;
        }

        public string GetDeviceSystemFolderPath(SystemFolders folder)
        {
            CheckConnection();
            return "\\My Documents";
        }

        public bool DeviceFileExists(string remoteFile)
        {
            string path = HostPath(remoteFile);
            return File.Exists(path) || Directory.Exists(path);
        }

        public void CreateDeviceDirectory(string remoteDirectory)
        {
            Directory.CreateDirectory(HostPath(remoteDirectory));
        }

        public void CopyFileFromDevice(string localFile, string remoteFile, bool overwrite)
        {
            File.Copy(HostPath(remoteFile), localFile, overwrite);
        }

        public void CopyFileToDevice(string localFile, string remoteFile, bool overwrite)
        {
            File.Copy(localFile, HostPath(remoteFile), overwrite);
        }

        private void CheckConnection()
        {
            if (!m_connected || !DevicePresent)
            {
                throw new RAPIException("Not connected to a device.");
            }
        }

        /// <summary>
        /// Maps a device path onto the device folder, for example \My Documents\a.sdf to
        /// RAPI_DEVICE_ROOT/My Documents/a.sdf.
        /// </summary>
        private string HostPath(string remotePath)
        {
            CheckConnection();
            string relative = remotePath.Replace('\\', '/').TrimStart('/');
            return Path.Combine(DeviceRoot, relative);
        }
    }
}
