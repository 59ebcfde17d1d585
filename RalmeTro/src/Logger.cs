/*
 * Configures log4net from an XML file on the first call only, then makes sure the folder of the
 * configured log path exists on every call.
 */
using System.IO;


using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Config;
using log4net.Core;
using log4net.Filter;
using CommonClasses;

namespace RalmeTro
{
    public class Logger
    {
        static bool initialized = false;
	    public static void configLogger()
	    {
            if (!initialized)
            {
                initialized = true;
                CommonFunctions.XmlConfigureLogger("RalmeTro.log4net.xml");
            }
            // Check if the log4net log folder exists, if it does not create it
            int pos1 = CommonFunctions.LoggerPath.LastIndexOf("\\");
            string path = CommonFunctions.LoggerPath.Substring(0, pos1);
            if (!Directory.Exists(path)) { Directory.CreateDirectory(path); }
	    }
    }    
}
