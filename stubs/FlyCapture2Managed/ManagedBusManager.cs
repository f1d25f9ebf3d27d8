// Stand-in for the camera vendor's managed SDK (FlyCapture2Managed), which cannot be had here.
// The bus manager enumerates the devices file (see DeviceList.cs) and calls its bus-reset
// callbacks on a rescan, from a thread of its own as a bus does.
using System;
using System.Collections.Generic;
using System.Threading;

namespace FlyCapture2Managed
{
    public enum InterfaceType { Ieee1394, Usb2, Usb3, GigE, CameraLink }

    public enum ManagedCallbackType { BusReset }

    public delegate void EnumCallback(IntPtr data, uint serialNumber);

    public class ManagedPGRGuid
    {
        internal uint m_node;
    }

    public class FC2Exception : Exception
    {
        public FC2Exception(string message) : base(message)
        {
        }
    }

    public class ManagedBusManager
    {
        private Dictionary<IntPtr, KeyValuePair<EnumCallback, IntPtr>> m_callbacks =
            new Dictionary<IntPtr, KeyValuePair<EnumCallback, IntPtr>>();
        private int m_lastHandle = 0;

        public IntPtr RegisterCallback(EnumCallback callback, ManagedCallbackType type, IntPtr data)
        {
            lock (m_callbacks)
            {
                IntPtr handle = new IntPtr(++m_lastHandle);
                m_callbacks[handle] = new KeyValuePair<EnumCallback, IntPtr>(callback, data);
                return handle;
            }
        }

        public void UnregisterCallback(IntPtr handle)
        {
            lock (m_callbacks)
            {
                m_callbacks.Remove(handle);
            }
        }

        public void RescanBus()
        {
            List<KeyValuePair<EnumCallback, IntPtr>> callbacks;
            lock (m_callbacks)
            {
                callbacks = new List<KeyValuePair<EnumCallback, IntPtr>>(m_callbacks.Values);
            }

            Thread resetThread = new Thread(delegate()
            {
                foreach (KeyValuePair<EnumCallback, IntPtr> callback in callbacks)
                {
                    callback.Key(callback.Value, 0);
                }
            });
            resetThread.IsBackground = true;
            resetThread.Start();
        }

        public uint GetNumOfCameras()
        {
            return (uint)DeviceList.ReadReachable().Count;
        }

        public ManagedPGRGuid GetCameraFromIndex(uint index)
        {
            List<Device> reachable = DeviceList.ReadReachable();
            if (index >= reachable.Count)
            {
                throw new FC2Exception(String.Format("No camera at index {0}.", index));
            }
            ManagedPGRGuid guid = new ManagedPGRGuid();
            guid.m_node = reachable[(int)index].Info.nodeNumber;
            return guid;
        }

        public InterfaceType GetInterfaceTypeFromGuid(ManagedPGRGuid guid)
        {
            return ManagedCamera.Find(guid).Interface;
        }

        public static CameraInfo[] DiscoverGigECameras()
        {
            List<CameraInfo> gigeCameras = new List<CameraInfo>();
            foreach (Device device in DeviceList.ReadBus())
            {
                if (device.Interface == InterfaceType.GigE)
                {
                    gigeCameras.Add(device.Info);
                }
            }
            return gigeCameras.ToArray();
        }

        public static void ForceAllIPAddressesAutomatically(uint serialNumber)
        {
            foreach (CameraInfo info in DiscoverGigECameras())
            {
                if (info.serialNumber == serialNumber)
                {
                    DeviceList.Force(serialNumber);
                    return;
                }
            }
            throw new FC2Exception(String.Format("No GigE camera with serial number {0}.", serialNumber));
        }
    }
}
