/*
 * Connects the library to a monitoring service on the local machine over UDP. Init sets the
 * communication flag and configures logging; when communication is on, it also listens on one port
 * for JSON commands. SendToShepherdClient sends JSON text to another local port and is the single
 * exit used by Log and Stats; it does nothing when the flag is off. Shutdown sends a final
 * log-action message, but only after Init has run.
 */
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Net;
using System.Net.Sockets;
using System.Web.Script.Serialization;


namespace TelviTia.Shepherd
{
    public class ShepherdLib
    {
        // Struct that defines an outgoing message.
        // The properties need to be public fields!
        private struct JsonShutdownMessage
        {
            public string action;
            public long timestamp;
            public Dictionary<string, object> data;
        }

        // Struct that defines an incoming message.
        // The properties need to be public fields!
        private struct JsonIncomingMessage
        {
            public string action;
            public Dictionary<string, object> data;
        }

        static private bool isLoaded = false;
        static bool communicateWithShepherd;
        static UdpClient udpReceiver;

        #region -- - MAIN FUNCTIONS-- - 
        /// <summary>
        /// initizilaizes the Library.
        /// </summary>
        public static void Init(bool communicateWithShepherd, bool logToConsole, bool logToFile, string logFilename)
        {
            ShepherdLib.communicateWithShepherd = communicateWithShepherd;

            // init Udp-Stuff for Incoming
            if (ShepherdLib.communicateWithShepherd)
            {
                // Binding throws a SocketException if the port is already taken. The receive loop
                // starts once here, and each callback starts the next receive.
                udpReceiver = new UdpClient(43476);
                udpReceiver.BeginReceive(new AsyncCallback(HandleIncomingMessage), udpReceiver);
            }

            // init Logging
            Log.LogToConsole = logToConsole;
            Log.LogToFile = logToFile;
            Log.LogFilePath = logFilename;
            // isLoaded gates Shutdown, so calling Shutdown before Init sends nothing.
            isLoaded = true;
        }

        /// <summary>
        /// Shutdown Library. Log a ShutdownMessage
        /// </summary>
        public static void Shutdown()
        {
            // Frees the command port for the next Init; the pending receive ends on its own.
            udpReceiver?.Close();
            if (isLoaded)
            {
                // time
                DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                TimeSpan diff = DateTime.UtcNow - origin;
                // Milliseconds since the Unix epoch in UTC, matching the timestamps Log sends.
                long timestamp = (long)diff.TotalMilliseconds;
                // Structure
                JsonShutdownMessage structShutdownMessage = new JsonShutdownMessage
                {
                    action = "log",
                    timestamp = timestamp,
                    data = new Dictionary<string, object>()
                };
                // Serialize
                JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                string jsonShutdownMessage = jsSerializer.Serialize(structShutdownMessage);
                // send
                ShepherdLib.SendToShepherdClient(jsonShutdownMessage);
            }
        }
        
        #endregion

        #region -- - INTERNAL FUNCTIONS-- -

        public static void SendToShepherdClient(string message)
        {
            if (communicateWithShepherd)
            {
                try
                {
                    using (var client = new UdpClient())
                    {
                        // The service receives ASCII bytes, so characters outside ASCII arrive as
                        // '?'.
                        byte[] sendbuf = Encoding.ASCII.GetBytes(message);
                        client.Send(sendbuf, sendbuf.Length, "127.0.0.1", 43475);
                    }
                }
                catch (Exception ex)
                {
                    // Errors go to the console rather than Log, because Log forwards each of its
                    // lines back through this method.
                    Console.WriteLine("SendToShepherdClient-Exception: " + ex.ToString());
                }
            }
        }

        public static bool IsCommunicatingWithShepherd()
        {
            return communicateWithShepherd;
        }

        private static void HandleIncomingMessage(IAsyncResult res)
        {
            IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Any, 8000);
            UdpClient receiver = (UdpClient)res.AsyncState;
            Byte[] receiveBytes;
            try
            {
                receiveBytes = receiver.EndReceive(res, ref remoteEndPoint);
            }
            catch (ObjectDisposedException)
            {
                return; // Shutdown closed this receiver
            }
            // The next receive starts before this message is parsed, so the listener keeps
            // accepting datagrams while this one is handled.
            receiver.BeginReceive(new AsyncCallback(HandleIncomingMessage), receiver);
            string messageString = System.Text.Encoding.UTF8.GetString(receiveBytes);
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

            // Decide what to do with the string; a datagram that is no such message is dropped.
            JsonIncomingMessage message;
            try
            {
                message = jsSerializer.Deserialize<JsonIncomingMessage>(messageString);
            }
            catch (Exception e)
            {
                Log.Exception(e);
                return;
            }

            // update_settings is the only action handled; every other action is ignored.
            if(message.action == "update_settings")
            {
                SettingsManager.ReRead();
            }
        }
        #endregion
    }
}
