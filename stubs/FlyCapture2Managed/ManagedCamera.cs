// Stand-in for the camera vendor's managed SDK (FlyCapture2Managed), which cannot be had here.
// A camera connects to a reachable device of the devices file (see DeviceList.cs) and reports
// the device's line as its info; the browser helper prints the address, as there is no browser.
using System;

namespace FlyCapture2Managed
{
    public class CameraInfo
    {
        public uint nodeNumber;
        public string modelName;
        public bool isColorCamera;
        public uint serialNumber;
        public string firmwareVersion;
        public string firmwareBuildTime;
        public string macAddress;
    }

    public class ManagedCamera : IDisposable
    {
        private Device m_device;

        internal static Device Find(ManagedPGRGuid guid)
        {
            foreach (Device device in DeviceList.ReadReachable())
            {
                if (device.Info.nodeNumber == guid.m_node)
                {
                    return device;
                }
            }
            throw new FC2Exception(String.Format("No reachable camera at node {0}.", guid.m_node));
        }

        public void Connect(ManagedPGRGuid guid)
        {
            m_device = Find(guid);
        }

        public CameraInfo GetCameraInfo()
        {
            if (m_device == null)
            {
                throw new FC2Exception("Camera is not connected.");
            }
            return m_device.Info;
        }

        public bool IsConnected()
        {
            return m_device != null;
        }

        public void Disconnect()
        {
            m_device = null;
        }

        public void Dispose()
        {
            Disconnect();
        }
    }

    public static class ManagedUtilities
    {
        public static void LaunchBrowser(string address)
        {
            Console.WriteLine(address);
        }
    }
}
