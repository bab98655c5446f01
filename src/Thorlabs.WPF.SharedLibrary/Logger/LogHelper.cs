/*
 * Static front to log4net. The first log call configures a size-rolling file appender unless Init
 * ran earlier, and each call logs under the type of the method that called the LogHelper wrapper.
 * Init(true) takes the configuration from the application's XML config instead.
 */
using System;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Config;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace Thorlabs.WPF.SharedLibrary.Logger
{
    public class LogHelper
    {
        private static volatile bool _hasInit = false;
        private static readonly object _lock = new object();

        /// <summary>
        /// 包装日志组件，获得日志类型和当前日志调用者类型
        /// </summary>
        private static ILog GetLog()
        {
            // Double-checked with a volatile flag, so only one thread configures log4net and later
            // calls skip the lock.
            if (!_hasInit)
            {
                lock(_lock)
                {
                    if (!_hasInit)
                    {
                        // A failed Init is not tried again, so later calls log without an appender.
                        try
                        {
                            Init(false);
                        }
                        finally
                        {
                            _hasInit = true;
                        }
                    }
                }
            }
            StackTrace st = new StackTrace(false);
            // Frame 0 is GetLog, frame 1 is the public wrapper such as Warn, and frame 2 is its
            // caller. GetLog must therefore be called directly from those wrappers, or the logger
            // name shifts.
            MethodBase mb = st.GetFrame(2).GetMethod();
            return LogManager.GetLogger(mb.DeclaringType);
        }

        private static void LoadFileAppender()
        {
            string logPath = Path.Combine(ThorlabsProduct.GetLocalApplicationDataDir(), "log.txt");
            var fileAppender = new RollingFileAppender();
            fileAppender.File = logPath;
            fileAppender.AppendToFile = true;
            // Rolls at 100 KB and keeps two old files beside log.txt, so at most three files
            // exist.
            fileAppender.RollingStyle = RollingFileAppender.RollingMode.Size;
            fileAppender.MaximumFileSize = "100KB";
            fileAppender.MaxSizeRollBackups = 2;
            fileAppender.StaticLogFileName = true;
            fileAppender.ImmediateFlush = true;
            // MinimalLock opens the file only for each write, so other processes can open it in
            // between.
            fileAppender.LockingModel = new FileAppender.MinimalLock();

            var layout = new PatternLayout();
            // Hardware version, serial number and the Version app setting are fixed into the
            // pattern once, at setup. That setting must exist, or this line throws.
            layout.ConversionPattern = "%date{yyyy-MM-dd HH:mm:ss} : [%-5level] " + ThorlabsProduct.HardwareVersion + "(" + ThorlabsProduct.SerialNo + ") / " + ThorlabsProduct.AppConfig.AppSettings.Settings["Version"].Value + " %logger : %message%newline";
            layout.ActivateOptions();

            fileAppender.Layout = layout;
            fileAppender.ActivateOptions();
            BasicConfigurator.Configure(fileAppender);
        }

        /// <summary>
        /// 初始化log组件
        /// </summary>
        /// <param name="isConfigByXML">false-使用LogHelper加载file appender/无其他appender输出</param>
        public static void Init(bool isConfigByXML = false)
        {
            if (isConfigByXML)
            {
                XmlConfigurator.Configure();
            }
            else 
            {
                LoadFileAppender();
            }

            // Setting the flag here stops GetLog from adding the file appender after an explicit
            // Init call.
            _hasInit = true;
        }

        public static void Info(object message) 
        { 
            GetLog().Info(message); 
        }

        public static void Fatal(object message)
        {
            GetLog().Fatal(message);
        }

        public static void Debug(object message) 
        { 
            GetLog().Debug(message); 
        }
        public static void Warn(object message) 
        { 
            GetLog().Warn(message); 
        }
        public static void Error(object message) 
        { 
            GetLog().Error(message); 
        }
        public static void Error(object message, Exception e) 
        { 
            GetLog().Error(message, e); 
        }
    }
}
