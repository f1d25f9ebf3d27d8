/*
 * Binds the native UpdatorLib through cdecl P/Invoke declarations and turns its two callbacks into
 * .NET events. InitialLibrary creates the message and progress delegates, stores them and
 * registers them with the library. Later calls from the library come back through OnLibraryMessage
 * and OnLibraryProgress, which raise ReceiveUpdatorMessage and ProgressChanged on whatever thread
 * the library calls from. The remaining public methods pass their arguments straight through. On
 * the way they turn a bool into 0 or 1, an int into CameraLinkModel and a filled StringBuilder
 * into a string.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace UpdatorGUI3
{
    public delegate void UpdatorMessageEventHandler(string message);
    public delegate void UpdatorProgressEventHandler(string action, int globalPercent, int currentPercent);

    // Reaches the native updator library, which writes the firmware and lists the CameraLink
    // cameras, and raises its messages and progress as events.
    public class UpdatorEventsManager
    {
        /// <summary>
        /// P/Invoke resolves this name through the platform's native library search at the first
        /// call, and throws DllNotFoundException then if the library cannot be found.
        /// </summary>
        private const string UpdatorLibrary = "UpdatorLib";
        /// <summary>
        /// Each string buffer's capacity; it is passed as bufferSize so the library knows how much
        /// room it may fill.
        /// </summary>
        private const int StringBufferSize = 256;

        /// <summary>
        /// Values are 0 and 1 by declaration order, and the library's int is cast straight onto
        /// them, so reordering these names changes which model a camera reports.
        /// </summary>
        public enum CameraLinkModel
        {
            GZL_CL_22C5,
            GZL_CL_41C6
        }

        public event UpdatorMessageEventHandler ReceiveUpdatorMessage;
        public event UpdatorProgressEventHandler ProgressChanged;

        // The library keeps these callbacks, so the fields keep the collector from freeing them.
        private LibraryMessageCallback m_messageCallback;
        private LibraryProgressCallback m_progressCallback;

        /// <summary>
        /// Strings in these callbacks are marshalled as ANSI, the default for delegate string
        /// parameters.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void LibraryMessageCallback(string message);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void LibraryProgressCallback(string action, int globalPercent, int currentPercent);

        [DllImport(UpdatorLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern int InitializeUpdatorLibrary(LibraryMessageCallback messageCallback, LibraryProgressCallback progressCallback);

        /// <summary>
        /// argv goes across as an array of ANSI char pointers, like a C main's argument list, and
        /// argc tells the library how many entries to read.
        /// </summary>
        [DllImport(UpdatorLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern int UpdateFirmware(int argc, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] argv, int isLadybug2Head);

        /// <summary>
        /// EntryPoint binds the native EncryptFile under another name, because a wrapper with the
        /// same name and parameters could not be declared beside it.
        /// </summary>
        [DllImport(UpdatorLibrary, CallingConvention = CallingConvention.Cdecl, EntryPoint = "EncryptFile")]
        private static extern int EncryptFirmwareFile(string path);

        /// <summary>
        /// The same renaming as above frees the public wrapper names for the GetCameraLink methods
        /// below.
        /// </summary>
        [DllImport(UpdatorLibrary, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetNumOfCameraLinkCameras")]
        private static extern int GetCameraLinkCount();

        [DllImport(UpdatorLibrary, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetCameraLinkCameraSerial")]
        private static extern uint GetCameraLinkSerial(uint index);

        [DllImport(UpdatorLibrary, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetCameraLinkFirmwareVersion")]
        private static extern void GetCameraLinkVersion(uint index, StringBuilder buffer, int bufferSize);

        [DllImport(UpdatorLibrary, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetCameraLinkFirmwareBuildTime")]
        private static extern void GetCameraLinkBuildTime(uint index, StringBuilder buffer, int bufferSize);

        [DllImport(UpdatorLibrary, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetCameraLinkCameraModel")]
        private static extern int GetCameraLinkModel(uint index);

        public void InitialLibrary()
        {
            m_messageCallback = new LibraryMessageCallback(OnLibraryMessage);
            m_progressCallback = new LibraryProgressCallback(OnLibraryProgress);

            InitializeUpdatorLibrary(m_messageCallback, m_progressCallback);
        }

        private void OnLibraryMessage(string message)
        {
            // With no handler attached, the library's message is dropped. Handlers run on the
            // library's calling thread, so UI handlers must marshal to the window thread
            // themselves.
            if (ReceiveUpdatorMessage != null)
            {
                ReceiveUpdatorMessage(message);
            }
        }

        private void OnLibraryProgress(string action, int globalPercent, int currentPercent)
        {
            // Progress gets the same treatment: dropped with no subscriber, otherwise delivered on
            // the library's thread with the overall and current percentages unchanged.
            if (ProgressChanged != null)
            {
                ProgressChanged(action, globalPercent, currentPercent);
            }
        }

        // Returns the library's result, 0 for success.
        public int StartUpdateFirmware(int argc, string[] argv, bool isLadybug2Head)
        {
            // The native parameter is an int flag, so true is sent as 1 and false as 0.
            return UpdateFirmware(argc, argv, isLadybug2Head ? 1 : 0);
        }

        public void EncryptFile(string path)
        {
            EncryptFirmwareFile(path);
        }

        public int GetNumOfCameraLinkCameras()
        {
            return GetCameraLinkCount();
        }

        public uint GetCameraLinkCameraSerial(uint index)
        {
            return GetCameraLinkSerial(index);
        }

        // Strings come back through the caller's buffer, so the marshaller frees nothing of the
        // library's.
        public string GetCameraLinkFirmwareVersion(uint index)
        {
            StringBuilder buffer = new StringBuilder(StringBufferSize);
            // The library is told the full capacity, 256, and ToString returns what it wrote up to
            // the terminating null.
            GetCameraLinkVersion(index, buffer, buffer.Capacity);
            return buffer.ToString();
        }

        public string GetCameraLinkFirmwareBuildTime(uint index)
        {
            StringBuilder buffer = new StringBuilder(StringBufferSize);
            GetCameraLinkBuildTime(index, buffer, buffer.Capacity);
            return buffer.ToString();
        }

        public CameraLinkModel GetCameraLinkCameraModel(uint index)
        {
            // No range check is made: a library result of 1 gives GZL_CL_41C6, while a result of 2
            // gives the unnamed value (CameraLinkModel)2 instead of an error.
            return (CameraLinkModel)GetCameraLinkModel(index);
        }
    }
}
