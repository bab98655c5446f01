/*
 * Forwards each IGenericDeviceCommandProvider call unchanged to the matching cdecl export of
 * uart_library_LCTF.dll and returns its int as is. The class keeps no state: methods that take hdl
 * pass it straight through, so the handle bookkeeping and the meaning of return codes belong to
 * the native library and the callers.
 */
using System.Runtime.InteropServices;
using Thorlabs.WPF.SharedLibrary.DataServices;

namespace Thorlabs.WPF.SharedLibrary.DeviceDataService
{
    /// <summary>
    /// The uart library's API; Instance serves it to the data services as an IGenericDeviceCommandProvider.
    /// </summary>
    public class GenericDeviceCommandProvider : IGenericDeviceCommandProvider
    {
        /// <summary>
        /// Shared instance for the data services; the implicit public constructor still allows
        /// others, which behave the same because nothing is stored.
        /// </summary>
        public static readonly GenericDeviceCommandProvider Instance = new GenericDeviceCommandProvider();

        #region Import Methods
        /// <summary>
        /// The runtime looks up this DLL at the first call, so a missing file surfaces then as a
        /// DllNotFoundException.
        /// </summary>
        private const string uartLibrary = "uart_library_LCTF.dll";
        /// <summary>
        /// Cdecl has to match how the native exports are built, since under it the caller cleans up
        /// the stack.
        /// </summary>
        [DllImport(uartLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fnUART_LIBRARY_open(string serialNo, int nBaud, int timeout);

        [DllImport(uartLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fnUART_LIBRARY_close(int hdl);

        [DllImport(uartLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fnUART_LIBRARY_write(int hdl, byte[] b, int size);

        /// <summary>
        /// b is pinned and passed as a pointer, so the native side fills the caller's array
        /// directly; it must hold at least limit bytes.
        /// </summary>
        [DllImport(uartLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fnUART_LIBRARY_read(int hdl, byte[] b, int limit);

        [DllImport(uartLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fnUART_LIBRARY_list(byte[] b, int var);

        [DllImport(uartLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fnUART_LIBRARY_Set(int hdl, string b, int var);

        [DllImport(uartLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fnUART_LIBRARY_Get(int hdl, string str,byte[] b);

        [DllImport(uartLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fnUART_LIBRARY_timeout(int hdl, int time);

        [DllImport(uartLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fnUART_LIBRARY_Purge(int hdl, int flag);

        #endregion

        #region IGenericDeviceCommandProvider
        public int List(byte[] b, int var)
        {
            return fnUART_LIBRARY_list(b, var);
        }

        public int Open(string serialNo, int nBaud, int timeout)
        {
            return fnUART_LIBRARY_open(serialNo, nBaud, timeout);
        }

        public int Close(int hdl)
        {
            return fnUART_LIBRARY_close(hdl);
        }

        public int Read(int hdl, byte[] b, int limit)
        {
            return fnUART_LIBRARY_read(hdl, b, limit);
        }

        public int Write(int hdl, byte[] b, int size)
        {
            return fnUART_LIBRARY_write(hdl, b, size);
        }

        public int Set(int hdl, string b, int var)
        {
            return fnUART_LIBRARY_Set(hdl, b, var);
        }

        public int Get(int hdl, string str, byte[] b)
        {
            return fnUART_LIBRARY_Get(hdl, str, b);
        }

        public int Timeout(int hdl, int time)
        {
            return fnUART_LIBRARY_timeout(hdl, time);
        }

        public int Purge(int hdl, int flag)
        {
            return fnUART_LIBRARY_Purge(hdl, flag);
        }
        #endregion
    }
}
