using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Thorlabs.WPF.LCTF.DataServices
{
    public class CommandProvider
    {
        #region Constants

        private const string LibraryPath = "KURIOS_COMMAND_LIB_win32.dll";

        #endregion
        #region List/Open/Close Commands
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int common_List(byte[] b, int size);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int common_Open(string b, int nBaud, int timeout);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int common_IsOpen(string serialNo);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int common_Close(int hdl);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int common_Read(int hdl, byte[] b, int limit);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int common_Write(int hdl, byte[] b, int size);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int common_Set(int hdl, string b, int var);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int common_Get(int hdl, string str, byte[] b);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int common_SetTimeout(int hdl, int time);

        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int common_Purge(int hdl, int flag);

        #endregion
        #region Set Commands
        // /***************************************************
        // Set the working mode of the device
        // input: int 
        // 1=Switch; 2=Tunable; 3=Sequence; 4=Fast switch
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Set_OutputMode(int hdl, int value);

        // /***************************************************
        // Set the Bandwidth mode the device
        // input: int 
        // 1=Normal; 2=Wide
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Set_BandwidthMode(int hdl, int value);

        // /***************************************************
        // Set the wavelength in steady mode
        // value in (nm)
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Set_Wavelength(int hdl, int value);

        // /***************************************************
        // Set the parameter of one step in sequence
        // index: which step, range 0-79
        // wavelength: unit(nm)
        // interval: unit(ms)
        // bandwidthmode: 0=Narrow, 1=Wide
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Set_SequenceStepData(int hdl, int index, int wavelength, int interval, int bandwidthMode);

        // /***************************************************
        // Insert one step in sequence
        // index range: 1-79
        // (index 0 is invalid, single wavelength output mode)
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Set_InsertSequenceStep(int hdl, int index, int wavelength, int interval, int bandwidthMode);


        // /***************************************************
        // Delete one step in sequence
        // index range: 1-79
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Set_DeleteSequenceStep(int hdl, int value);

        // /***************************************************
        // Set the default wavelength in sequence output mode
        // input is wavelength(unit nm)
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Set_DefaultWavelengthForSequence(int hdl, int value);

        // /***************************************************
        // Set the default bandwidth mode in sequence output mod
        // input value:
        // 0=Normal, 1=Wide
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Set_DefaultBandwidthForSequence(int hdl, int value);


        // /***************************************************
        // Set the default time interval in sequence output mode
        // input is time(unit ms)
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Set_DefaultTimeIntervalForSequence(int hdl, int value);


        // /***************************************************
        // Set the trigger out signal status
        // input value
        // 1=Trigger start; 2=Trigger during; 3=Trigger ready
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Set_TriggerOutSignalMode(int hdl, int value);

        // /***************************************************
        // Enable one trigger signal
        // call this function and send a valid trigger input immediately
        // Send out the trigger output signal
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Set_ForceTrigger(int hdl);

        // /***************************************************
        // Set the trigger out time mode
        // 1=No trigger, 2=keep trigger
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Set_TriggerOutTimeMode(int hdl, int value);

        // /***************************************************
        // Force to close the dark mode
        //        input = 0
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Set_DarkMode(int hdl, int value);

        #endregion

        #region Get Commands
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_ID(int hdl, System.Text.StringBuilder value);

        // /***************************************************
        // get the set tunable wavelength range
        // input: int hdl = the pointer for the device
        //          int * max = max(nm)
        //          int * min = min(nm)
        // output: int flag
        //          1 = Function runs successfully. config-file exists.
        //          -1 = fail - result is false.
        //          -2 = Parameter error.
        //   -2001 = Config file doesn't exist
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_Specification(int hdl, ref int max, ref int min);

        // /***************************************************
        // Get the optical head type
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_OpticalHeadType(int hdl, ref byte filtertype, ref byte availableBandwidthMode);


        // /***************************************************
        // Get the current working mode of the device
        // output: int * succeed flag
        // 1=Switch; 2=Tunable; 3=Sequence; 4=Fast switch
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_OutputMode(int hdl, ref int value);


        // /***************************************************
        // Get the current bandwidth mode
        // output:
        // 1=Normal bandwidth mode, 2=Wide bandwidth mode, 3=Zero order output. 
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_BandwidthMode(int hdl, ref int value);


        // /***************************************************
        // Get the current steady output wavelength
        // output: value(unit nm)
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_Wavelength(int hdl, ref int value);


        // /***************************************************
        // Get the parameter of one step in sequence
        // index: which step, range 0-79
        // output: wavelength, unit(nm)
        // output: interval, unit(ms)
        // output: bandwidthmode, 0=Narrow, 1=Wide
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_SequenceStepData(int hdl, int index, ref int wavelength, ref int interval, ref int bandwidthMode);


        // /***************************************************
        // Get all the sequence data
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_AllSequenceData(int hdl, System.Text.StringBuilder value);


        // /***************************************************
        // Get the default wavelength in sequence output mode
        // output: value(unit nm)
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_DefaultWavelengthForSequence(int hdl, ref int value);


        // /***************************************************
        // Get the default bandwidth mode in sequence output mode
        // output:
        // 0=Normal, 1=Wide
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_DefaultBandwidthForSequence(int hdl, ref int value);

        // /***************************************************
        // Get the default time interval in sequence output mode
        // output: value(unit ms)
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_DefaultTimeIntervalForSequence(int hdl, ref int value);


        // /***************************************************
        // Get the current sequence length
        // output: value(unit number)
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_SequenceLength(int hdl, ref int value);

        // /***************************************************
        // Get working status
        // output int *value, 0=steady, 1=busy
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_Status(int hdl, ref int value);

        // /***************************************************
        // Get current temperature
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_Temperature(int hdl, ref double value);



        // /***************************************************
        // Get the trigger out signal status
        // output int *value
        // 1 = Trigger start; 2 = Trigger during
        // 3 = Trigger ready (during function generator) 
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_TriggerOutSignalMode(int hdl, ref int value);

        // /***************************************************
        // Get all the fast switching data
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_FastSwitchingData(int hdl, System.Text.StringBuilder value);

        // /***************************************************
        // Get the trigger out time mode
        // output int *value
        // 1 = No trigger; 2 = keep trigger
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_TriggerOutTimeMode(int hdl, ref int value);

        // /***************************************************
        // get if in dark mode
        // *value: 1= in dark mode, 2=out of dark mode
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_DarkMode(int hdl, ref int value);

        // /***************************************************
        // get the parameters of the trigger out signal
        // *****index = 0
        //out order=0, mode=1 , start width (microsecond)
        // *****index = 1
        //out order=1, mode=2, from					(number)
        //out order=2, mode=2, to					(number)
        //out order=3, mode=2, total					(number)
        //out order=4, mode=2, step					(number)
        //out order=5, mode=2, time interval of every number    (microsecond)
        // *****index = 2
        // out order= 6, mode=3, number of level change	(number)
        // then\n n cout according to number above
        //out order=7, mode=3, value of every level	(microsecond)
        // *****index = 3
        // out order= 8, mode=4, number of signal		(number)
        // then\n n cout according to number above
        //out order=9, mode=4, relative time 1		(microsecond)
        //out order=10, mode=4, relative time 2		(microsecond)
        // *****index = 4
        // out order= 11,mode=5, number of level change	(number)
        // then\n n cout according to number above
        //out order=12, mode=5, value of every level	(microsecond)
        // ***************************************************/
        [DllImport(LibraryPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int kurios_Get_FastTriggerData(int hdl, System.Text.StringBuilder value);
        #endregion
    }

    public static class KURIOSCommandProvider
    {

        #region Set
        public static int Set_Wavelength(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, int value)
        {
            return CommandProvider.kurios_Set_Wavelength(hdl, value);
        }


        public static int Set_BandwidthMode(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, int value)
        {
            return CommandProvider.kurios_Set_BandwidthMode(hdl, value);
        }

        public static int Set_OutputMode(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, int value)
        {
            return CommandProvider.kurios_Set_OutputMode(hdl, value);
        }

        public static int Set_SetSequence(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, int index, int wavelength, int interval, int bandwidthMode)
        {
            return CommandProvider.kurios_Set_SequenceStepData(hdl, index, wavelength, interval, bandwidthMode);
        }

        public static int Set_InsertSequence(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, int index, int wavelength, int interval, int bandwidthMode)
        {
            return CommandProvider.kurios_Set_InsertSequenceStep(hdl, index, wavelength, interval, bandwidthMode);
        }

        public static int Set_DeleteSequence(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, int value)
        {
            return CommandProvider.kurios_Set_DeleteSequenceStep(hdl, value);
        }

        public static int Set_TriggerOutSignalMode(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, int value)
        {
            return CommandProvider.kurios_Set_TriggerOutSignalMode(hdl, value);
        }

        public static int Set_ForceTrigger(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl)
        {
            return CommandProvider.kurios_Set_ForceTrigger(hdl);
        }

        public static int Set_TriggerOutTimeMode(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, int value)
        {
            return CommandProvider.kurios_Set_TriggerOutTimeMode(hdl, value);
        }

        public static int Set_DarkMode(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, int value)
        {
            return CommandProvider.kurios_Set_DarkMode(hdl, value);
        }

        #endregion

        #region Default

        public static int Set_DefaultIntervalTime(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, int value)
        {
            return CommandProvider.kurios_Set_DefaultTimeIntervalForSequence(hdl, value);
        }

        public static int Set_DefaultWavelength(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, int value)
        {
            return CommandProvider.kurios_Set_DefaultWavelengthForSequence(hdl, value);
        }

        public static int Set_DefaultBandwidth(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, int value)
        {
            return CommandProvider.kurios_Set_DefaultBandwidthForSequence(hdl, value);
        }

        #endregion

        #region Get

        public static int Get_Id(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, System.Text.StringBuilder value)
        {
            return CommandProvider.kurios_Get_ID(hdl, value);
        }


        public static int Get_Wavelength(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, ref int value)
        {
            return CommandProvider.kurios_Get_Wavelength(hdl, ref value);
        }


        public static int Get_Status(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, ref int value)
        {
            return CommandProvider.kurios_Get_Status(hdl, ref value);
        }


        public static int Get_Temperature(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, ref double value)
        {
            return CommandProvider.kurios_Get_Temperature(hdl, ref value);
        }


        public static int Get_BandwidthMode(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, ref int value)
        {
            return CommandProvider.kurios_Get_BandwidthMode(hdl, ref value);
        }

        public static int Get_OutputMode(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, ref int value)
        {
            return CommandProvider.kurios_Get_OutputMode(hdl, ref value);
        }

        public static int Get_AllSequences(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, System.Text.StringBuilder value)
        {
            return CommandProvider.kurios_Get_AllSequenceData(hdl, value);
        }

        public static int Get_FastSwitchingData(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, System.Text.StringBuilder value)
        {
            return CommandProvider.kurios_Get_FastSwitchingData(hdl, value);
        }

        public static int Get_TriggerOutSignalMode(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, ref int value)
        {
            return CommandProvider.kurios_Get_TriggerOutSignalMode(hdl, ref value);
        }

        public static int Get_TriggerOutTimeMode(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, ref int value)
        {
            return CommandProvider.kurios_Get_TriggerOutTimeMode(hdl, ref value);
        }

        public static int Get_Specification(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, ref int max, ref int min)
        {
            return CommandProvider.kurios_Get_Specification(hdl, ref max, ref min);
        }

        public static int Get_OpticalHeadType(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, ref byte filtertype, ref byte availableBandwidthMode)
        {
            return CommandProvider.kurios_Get_OpticalHeadType(hdl, ref filtertype, ref availableBandwidthMode);
        }

        public static int Get_DefaultIntervalTime(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, ref int value)
        {
            return CommandProvider.kurios_Get_DefaultTimeIntervalForSequence(hdl, ref value);
        }

        public static int Get_DefaultWavelength(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, ref int value)
        {
            return CommandProvider.kurios_Get_DefaultWavelengthForSequence(hdl, ref value);
        }

        public static int Get_DefaultBandwidth(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, ref int value)
        {
            return CommandProvider.kurios_Get_DefaultBandwidthForSequence(hdl, ref value);
        }


        public static int Get_FastTriggerData(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, System.Text.StringBuilder value)
        {
            return CommandProvider.kurios_Get_FastTriggerData(hdl, value);
        }

        public static int Get_DarkMode(this Thorlabs.WPF.SharedLibrary.DataServices.IGenericDeviceCommandProvider provider, int hdl, ref int value)
        {
            return CommandProvider.kurios_Get_DarkMode(hdl, ref value);
        }
        #endregion

    }
}
