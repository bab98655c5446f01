/*
 * Declares the GenericDevice library calls as int-returning methods. List and Open take no handle,
 * while every other call takes an int hdl together with byte buffers, strings or numeric settings.
 */
using System.Collections.Generic;

namespace Thorlabs.WPF.SharedLibrary.DataServices
{
    /// <summary>
    /// GenericDevice library API
    /// </summary>
    public interface IGenericDeviceCommandProvider
    {
        int List(byte[] b, int var);
        int Open(string serialNo, int nBaud, int timeout);
        int Close(int hdl);
        int Read(int hdl, byte[] b, int limit);
        int Write(int hdl, byte[] b, int size);
        int Set(int hdl, string b, int var);
        int Get(int hdl, string str, byte[] b);
        int Timeout(int hdl, int time);
        int Purge(int hdl, int flag);
    }
}
