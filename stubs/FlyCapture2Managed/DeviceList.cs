// Stand-in for the camera vendor's managed SDK (FlyCapture2Managed), which cannot be had here.
// The bus and its cameras are the lines of the devices file named by CAMERA_DEVICES, read afresh
// at each query:
// interface | serial | model | colour | firmware version | firmware build time | MAC address | reachable
using System;
using System.Collections.Generic;
using System.IO;

namespace FlyCapture2Managed
{
    internal class Device
    {
        public InterfaceType Interface;
        public CameraInfo Info;
        public bool Reachable;
    }

    internal static class DeviceList
    {
        private static List<uint> s_forcedSerials = new List<uint>();

        // Every camera of the devices file that is not on CameraLink, in the file's order. Its
        // position in this list is its node number.
        public static List<Device> ReadBus()
        {
            List<Device> bus = new List<Device>();
            string path = Environment.GetEnvironmentVariable("CAMERA_DEVICES");
            if (String.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return bus;
            }

            foreach (string line in File.ReadAllLines(path))
            {
                string[] fields = line.Split('|');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#") || fields.Length < 8)
                {
                    continue;
                }

                for (int i = 0; i < fields.Length; i++)
                {
                    fields[i] = fields[i].Trim();
                }

                Device device = new Device();
                switch (fields[0])
                {
                    case "USB2": device.Interface = InterfaceType.Usb2; break;
                    case "USB3": device.Interface = InterfaceType.Usb3; break;
                    case "1394": device.Interface = InterfaceType.Ieee1394; break;
                    case "GigE": device.Interface = InterfaceType.GigE; break;
                    default: continue;
                }

                device.Info = new CameraInfo();
                device.Info.nodeNumber = (uint)bus.Count;
                device.Info.serialNumber = UInt32.Parse(fields[1]);
                device.Info.modelName = fields[2];
                device.Info.isColorCamera = fields[3] == "Color";
                device.Info.firmwareVersion = fields[4];
                device.Info.firmwareBuildTime = fields[5];
                device.Info.macAddress = fields[6];
                lock (s_forcedSerials)
                {
                    device.Reachable = device.Interface != InterfaceType.GigE || fields[7] == "yes" ||
                        s_forcedSerials.Contains(device.Info.serialNumber);
                }
                bus.Add(device);
            }
            return bus;
        }

        public static List<Device> ReadReachable()
        {
            return ReadBus().FindAll(delegate(Device device) { return device.Reachable; });
        }

        public static void Force(uint serialNumber)
        {
            lock (s_forcedSerials)
            {
                s_forcedSerials.Add(serialNumber);
            }
        }
    }
}
