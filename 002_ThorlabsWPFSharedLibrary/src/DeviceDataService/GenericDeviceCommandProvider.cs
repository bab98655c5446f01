using System.Runtime.InteropServices;

namespace Thorlabs.WPF.SharedLibrary.DeviceDataService
{
    public class GenericDeviceCommandProvider
    {
        #region Import Methods
        private const string uartLibrary = "uart_library_LCTF.dll";
        [DllImport(uartLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fnUART_LIBRARY_open(string serialNo, int nBaud, int timeout);

        [DllImport(uartLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fnUART_LIBRARY_close(int hdl);

        [DllImport(uartLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fnUART_LIBRARY_write(int hdl, byte[] b, int size);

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
    }
}
