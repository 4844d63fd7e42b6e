/*
 * Writes each message to up to four places in a fixed order: a daily log file, the console, the
 * monitoring service and LogMessage subscribers. All public level methods lead into log, which
 * builds one text line and one UTC millisecond timestamp; the service message and the event share
 * that timestamp. ShepherdLib.Init sets the static switches, and until then they keep their
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Web.Script.Serialization;


namespace TelviTia.Shepherd.Logging
{
    /// <summary>
    /// Payload of LogMessage. Timestamp is milliseconds since the Unix epoch in UTC, the same value
    /// sent to the service.
    /// </summary>
    public class LogEventArgs : EventArgs
    {
        public LogLevel Type { get; set; }
        public string Message { get; set; }
        public long Timestamp { get; set; }
    }

    public abstract class Log
    {        
        // Struct that defines an outgoing message.
        // The properties need to be public fields!
        private struct JsonLog
        {       
            public string action;
            public Dictionary<string, object> data;
        }

        public static bool LogToConsole { get; set; } = true;
        public static bool LogToFile { get; set; } = false;
        public static string LogFilePath { get; set; } = "log";

        public static event LogEventHandler LogMessage;
        private static object logLock = new Object();

        public static void Emergency(string message)
        {
            Log.log(message, LogLevel.Emergency);
        }

        public static void Alert(string message)
        {
            Log.log(message, LogLevel.Alert);
        }

        public static void Critical(string message)
        {
            Log.log(message, LogLevel.Critical);
        }

        public static void Error(string message)
        {
            Log.log(message, LogLevel.Error);
        }

        public static void Warning(string message)
        {
            Log.log(message, LogLevel.Warning);
        }

        public static void Notice(string message)
        {
            Log.log(message, LogLevel.Notice);
        }

        public static void Info(string message)
        {
            Log.log(message, LogLevel.Info);
        }

        public static void Debug(string message)
        {
        }

        public static void Exception(Exception exception)
        {
            // Logged at Error level with the full exception text, including the stack trace and
            // any inner exceptions.
            Log.Error("Exception: " + exception.ToString());
        }

        private static void log(string message, LogLevel level)
        {
            // time
            string time = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");

            // Log-Level
            string levelString = Enum.GetName(typeof(LogLevel), level);
            // The text line carries local time while timestamp is in UTC, so the two differ by the
            // machine's offset from UTC. The file and the console get the formatted line, but the
            // service and the event get only the raw message.
            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            long timestamp = (long)(DateTime.UtcNow - origin).TotalMilliseconds;

            // Gesamter Linetext
            string line = "[" + levelString + "] " + time + ": " + message;

            // Log to Logfile
            if (Log.LogToFile)
            {
                // The lock stops concurrent callers from opening the file at the same time. The
                // file name is LogFilePath followed by the year, month and day without leading
                // zeros and .txt, so each local day gets its own file, which is appended to.
                lock(logLock)
                {
                    StreamWriter writer = null;
                    try
                    {
                        writer = new StreamWriter(LogFilePath + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + ".txt", true);
                        writer.WriteLine(line);
                    }
                    catch (Exception ex)
                    {
                        // A failed file write is reported only on the console and does not reach
                        // the caller.
                        Console.WriteLine("Exception while trying to save log to the logfile. " + ex.ToString());
                    }
                    finally
                    {
                        if (writer != null)
                            writer.Close();
                    }
                }
            }

            // Write to Console
            if (Log.LogToConsole)
            {
                // Color
                if (level < LogLevel.Warning)
                {
                    // Levels whose enum value is below Warning print in red, Warning prints in
                    // yellow, and the rest use the default color.
                    Console.ForegroundColor = ConsoleColor.Red;
                }

                if (level == LogLevel.Warning)
                {
                    Console.ForegroundColor = ConsoleColor.Yellow;
                }

                Console.WriteLine(line);
                // Resetting after every line keeps the color from carrying over into other console
                // output.
                Console.ResetColor();
            }

            // Log to Shepherd
            if (ShepherdLib.IsCommunicatingWithShepherd())
            {
                // Structure
                JsonLog structLog = new JsonLog
                {
                    action = "log",
                    data = new Dictionary<string, object>()
                    {
                        { "timestamp", timestamp },
                        { "logline", message },
                        { "type", (int) level }
                    }
                };

                // Serialize
                JavaScriptSerializer js = new JavaScriptSerializer();
                string jsonLog = js.Serialize(structLog);

                // send
                ShepherdLib.SendToShepherdClient(jsonLog);
            }

            // Fire Log Event
            LogEventHandler handler = Log.LogMessage;
            // The handler is copied to a local first, so a subscriber removed on another thread
            // between the check and the call cannot cause a null call. The sender is always null.
            if (handler != null)
            {
                handler(null, new LogEventArgs() { Message = message, Type = level, Timestamp = timestamp });
            }
        }
    }
}
