/*
 * Turns the SDK's interface type into the label shown for a camera's connection; any value without
 * a case here gives "Unknown".
 */
using FlyCapture2Managed;

namespace UpdatorGUI3
{
    // Gives the readable name of the interface a camera is connected through.
    static class InterfaceTranslator
    {
        public static string GetInterfaceString(InterfaceType interfaceType)
        {
            switch (interfaceType)
            {
                case InterfaceType.GigE:
                    return "GigE";
                case InterfaceType.Usb2:
                    return "USB 2.0";
                case InterfaceType.Usb3:
                    return "USB 3.0";
                case InterfaceType.Ieee1394:
                    return "IEEE-1394";
                // Values with no case above end here rather than throwing, so the caller always
                // gets a printable label.
                default:
                    return "Unknown";
            }
        }
    }
}
