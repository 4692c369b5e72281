/*
 * Appends one line per call to a daily log file, with Error, Debug and Info as thin wrappers over
 * writeLog. Each call reads ClientData.Instance, so logging follows PRINT_LOG and LOG_PATH and may
 * itself trigger loading the config. Any failure while writing goes to the console and is never
 * thrown.
 */
using System;
using System.IO;
using com.sprite.fenrelio.data;

namespace com.sprite.fenrelio.helper
{
    public class LogHelper
    {

        public static void Error(Type t,Exception ex)
        {
            // Only the exception message is written, not its type or stack trace.
            writeLog("ERROR",t, ex.Message);
        }

        public static void Debug(Type t, String msg)
        {
            writeLog("DEBUG", t, msg);
        }

        public static void Info(Type t, String msg)
        {
            // The trailing space pads INFO to the five characters of ERROR and DEBUG, so the log
            // columns line up.
            writeLog("INFO ", t, msg);
        }

        public static void writeLog(String level, Type t, String msg)
        {
            try
            {
                if (ClientData.Instance.PRINT_LOG == false)
                    return;
                String path = "";
                if (StringUtils.isBlank(ClientData.Instance.LOG_PATH))
                {
                    // With no LOG_PATH, logs go to a ystlogs folder beside the DLL. A configured
                    // path gets a separator appended if it lacks one.
                    path = StringUtils.getDllPath() + @"/ystlogs/";
                }
                else
                {
                    path = ClientData.Instance.LOG_PATH;
                    if (!path.EndsWith("/") && ! path.EndsWith("\\"))
                    {
                        path += "/";
                    }
                }
                
                String logFile = path + DataHelper.getCurrentDate("{0:yyyy-MM-dd}") + ".log";

                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                if (!File.Exists(logFile))
                {
                    FileStream fs = new FileStream(logFile, FileMode.Create);
                    StreamWriter writer = new StreamWriter(fs);
                    writer.Close();
                    fs.Close();
                }

                StreamWriter w = File.AppendText(logFile);
                String line = "[" + level + "]" + DataHelper.getCurrentDate("{0:yyyy-MM-dd HH:mm:ss,fff}") + " " +  t.FullName  + " - " +  msg;
                w.WriteLine(line);
                w.Close();
                w.Dispose();


            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }



    }
}
