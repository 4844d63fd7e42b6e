/*
 * Keeps a single client websocket connection to a server and exchanges JSON envelopes with action,
 * data and custom fields. ConnectToSocket opens the socket, optionally sends a login message, and
 * runs the receive loop until the socket leaves the Open state. It then tears everything down and,
 * unless reconnect is negative, waits and connects again. The socket, ping timer, partial-message
 * buffer and locks are static, so every instance shares one connection and its state, while the
 * event and settings belong to each instance. Sends from any thread are serialized by sendLock,
 * and a timer sends a ping after a quiet interval.
 */
using TelviTia.min.Data;
using TelviTia.Shepherd.Logging;
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace TelviTia.Web
{
    /// <summary>
    /// Envelope for every message: action names it, data carries its payload and custom an extra
    /// value; the two narrower classes below fix custom, and then data as well, to object.
    /// </summary>
    public class WebSocketMessage<T, U> : IWebSocketMessage<T, U>
    {
        public string action { get; set; }
        public T data { get; set; }
        public U custom { get; set; }
    }
    public class WebSocketMessage<T> : WebSocketMessage<T, object>, IWebSocketMessage<T> { }
    public class WebSocketMessage : WebSocketMessage<object>, IWebSocketMessage { }

    public class AsyncWebSocketReceivedEventArgs : EventArgs
    {
        public string RawResponse { get; set; }
        public WebSocketMessage Response { get; set; }
        /// <summary>
        /// Response holds data and custom only as object; use Deserialize to get them as concrete
        /// types.
        /// </summary>
        public string Action => Response.action;

        /// <summary>
        /// Parses RawResponse again with the requested types instead of converting Response, so
        /// each call does a fresh JSON parse.
        /// </summary>
        public IWebSocketMessage<T, U> Deserialize<T, U>()
        {
            return Json.deserialize<WebSocketMessage<T, U>>(RawResponse);
        }

        public IWebSocketMessage<T> Deserialize<T>()
        {
            return Json.deserialize<WebSocketMessage<T>>(RawResponse);
        }
    }

    /// <summary>
    /// Class provides simple client interface to work with websockets.
    /// </summary>
    public class AsyncWebSocketClient
    {
        public delegate void WebSocketReceivedEventHandler(ClientWebSocket sender, AsyncWebSocketReceivedEventArgs e);
        public event WebSocketReceivedEventHandler SocketMessageReceived;
        /// <summary>
        /// Static, so there is one connection at a time across all instances, and every Send
        /// overload writes to whichever socket the latest ConnectToSocket opened.
        /// </summary>
        private static ClientWebSocket webSocketClient = null;
        private static object socketLock = new object();
        private static Timer pingTimer = null;
        /// <summary>
        /// Holds the text of a message whose frames have not all arrived yet; cleared when the
        /// message completes or a receive fails.
        /// </summary>
        private static string recBuffer = "";
        /// <summary>
        /// Count of one, so at most one SendAsync is in flight at a time.
        /// </summary>
        private static SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

        #region PROPERTIES
        public bool LogMessages { get; set; } = true;
        public Encoding MessageEncoding { get; set; } = Encoding.UTF8;
        public TimeSpan RefreshDelay { get; set; } = TimeSpan.FromSeconds(30);
        public int BufferSize { get; set; } = 1024;
        #endregion

        public AsyncWebSocketClient()
        {

        }

        /// <summary>
        /// Send("ping") resolves to the action overload, so the server gets a JSON envelope with
        /// action ping, not the raw text; the call goes through the dispatcher of
        /// System.Windows.Application.Current and relies on that object existing.
        /// </summary>
        private void PingTimerElapsedAsync(object source, ElapsedEventArgs e)
        {
            //ping thru dispatcher
            System.Windows.Application.Current.Dispatcher.Invoke(async () =>
            {
                await Send("ping");
            });
        }

        /// <summary>
        /// Method tries to connect to central socket server.
        /// </summary>
        /// <param name="uri">Websocket path that should be given to a client.</param>
        /// <param name="reconnect">Negative if we do not want to reconnect, otherwise delay before reconnecting in ms.</param>
        /// <param name="autoLogin">Should after the connection be automatically sent login message with the given username.</param>
        public async Task ConnectToSocket(string uri, string username = "user", bool autoLogin = true, int reconnect = 1000, int ping = 10000)
        {
            // The loop ends only when reconnect is negative; otherwise the task never completes
            // and connection attempts repeat reconnect milliseconds after each failure or close.
            while (true)
            {
                try
                {
                    string message = "";
                    if (autoLogin)
                    {
                        message = Json.serialize(new WebSocketMessage
                        {
                            action = "login",
                            data = new
                            {
                                username = username,
                                type = "client"
                            }
                        });
                    }

                    // Intervals of 100 ms or less turn pinging off; the timer is made before
                    // connecting and disposed in the finally, so each connection attempt gets its
                    // own.
                    if(ping > 100)
                    {
                        //create ping timer so we can ensure client stays connected
                        pingTimer = new Timer(ping);
                        pingTimer.AutoReset = true;
                        pingTimer.Enabled = true;
                        pingTimer.Elapsed += PingTimerElapsedAsync;
                    }


                    webSocketClient = new ClientWebSocket();
                    await webSocketClient.ConnectAsync(new Uri(uri), CancellationToken.None);

                    // Receive runs until the socket is no longer Open; the event delegate and
                    // settings are passed as values, so handlers added or properties changed after
                    // this point reach the receive loop only on the next reconnect.
                    await Task.WhenAll(Receive(webSocketClient, SocketMessageReceived, MessageEncoding, BufferSize, LogMessages), autoLogin ? Send(webSocketClient, message, MessageEncoding, RefreshDelay, LogMessages) : Task.CompletedTask);
                }
                catch (Exception e)
                {
                    Log.Error("Socket error");
                    Log.Exception(e);
                }
                finally
                {
                    // Clearing the static socket makes every Send return silently until the next
                    // connection is open.
                    if(webSocketClient != null)
                    {
                        webSocketClient.Dispose();
                        webSocketClient = null;
                    }

                    lock (socketLock)
                    {
                        Log.Warning("Socket closed");
                    }

                    if(pingTimer != null)
                    {
                        pingTimer.Elapsed -= PingTimerElapsedAsync;
                        pingTimer.Dispose();
                        pingTimer = null;
                    }
                }

                // Example: reconnect 1000 retries one second after a drop; -1 makes one attempt
                // and returns.
                if (reconnect < 0)
                    break;

                await Task.Delay(reconnect);
            }
        }

        /// <summary>
        /// Method sends message to the socket server.
        /// </summary>
        public async Task SendRaw(string rawMessage)
        {
            // Sends the string as it is, without the JSON envelope; like every send, it is dropped
            // silently when no connection is open.
            await Send(webSocketClient, rawMessage, MessageEncoding, RefreshDelay, LogMessages);
        }

        public async Task Send(string action, bool omitNullValues = false)
        {
            await Send(new WebSocketMessage
            {
                action = action
            }, omitNullValues);
        }

        public async Task Send<T>(string action, T data, bool omitNullValues = false)
        {
            await Send(new WebSocketMessage<T>
            {
                action = action,
                data = data
            }, omitNullValues);
        }

        public async Task Send<T, U>(string action, T data, U custom, bool omitNullValues = false)
        {
            await Send(new WebSocketMessage<T, U>
            {
                action = action,
                data = data,
                custom = custom
            }, omitNullValues);
        }

        public async Task Send<T, U>(IWebSocketMessage<T, U> message, bool omitNullValues = false)
        {
            // Serialization happens before the connection check, so a message that cannot be
            // serialized throws to the caller, while send errors are only logged.
            string msg = Json.serialize(message, omitNullValues);
            await Send(webSocketClient, msg, MessageEncoding, RefreshDelay, LogMessages);
        }

        public async Task Send(object message, bool omitNullValues = false)
        {
            string msg = Json.serialize(message, omitNullValues);
            await Send(webSocketClient, msg, MessageEncoding, RefreshDelay, LogMessages);
        }

        private static async Task Send(ClientWebSocket webSocket, string message, Encoding encoding, TimeSpan refreshDelay, bool logMessages)
        {
            // Messages sent while disconnected are dropped, not queued.
            if (webSocketClient == null || webSocketClient.State != WebSocketState.Open)
                return;
            try
            {
                // Encoded before the lock is taken, so the lock covers only the socket write.
                byte[] payload = encoding.GetBytes(message);
                // The socket takes one send at a time, so the ping and other threads' sends wait here.
                await sendLock.WaitAsync();
                try
                {
                    await webSocket.SendAsync(new ArraySegment<byte>(payload), WebSocketMessageType.Text, true, CancellationToken.None);
                }
                finally
                {
                    sendLock.Release();
                }

                // socketLock also guards receive handling, so this log line waits while a received
                // message's handlers run.
                lock (socketLock)
                {
                    if (logMessages)
                    {
                        Log.Info("Websocket sent: " + message);
                    }
                }
            }
            catch(InvalidOperationException ioe)
            {
                Log.Error("websocket send failed:");
                Log.Exception(ioe);
            }
            catch(Exception e)
            {
                Log.Exception(e);
            }
        }

        private static async Task Receive(ClientWebSocket webSocket, WebSocketReceivedEventHandler responseHandler, Encoding encoding, int bufferSize, bool logMessages)
        {
            // Each ReceiveAsync fills at most bufferSize bytes, so a longer message arrives as
            // several chunks that are decoded and joined in recBuffer.
            byte[] buffer = new byte[bufferSize];
            // One decoder for the connection keeps a character that is split between chunks whole.
            Decoder decoder = encoding.GetDecoder();
            // Sized for the most characters one full buffer can decode to.
            char[] chars = new char[encoding.GetMaxCharCount(bufferSize)];

            while (webSocket.State == WebSocketState.Open)
            {
                try
                {
                    WebSocketReceiveResult received = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    // A close frame is answered with a normal closure, after which State is no
                    // longer Open and the loop ends.
                    if (received.MessageType == WebSocketMessageType.Close)
                    {
                        await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                    }
                    else
                    {
                        lock (socketLock)
                        {
                            // Example: with a 1024-byte buffer a 3000-byte message arrives as
                            // 1024, 1024 and 952 bytes, and only the last has EndOfMessage set;
                            // any text after the first null character in a chunk is dropped.
                            string tmpstr = new string(chars, 0, decoder.GetChars(buffer, 0, received.Count, chars, 0));
                            if (tmpstr.IndexOf('\0') != -1)
                                tmpstr = tmpstr.Substring(0, tmpstr.IndexOf('\0'));

                            recBuffer += tmpstr;

                            if (received.EndOfMessage)
                            {
                                // Handlers run inside socketLock on the receive loop, so a slow
                                // handler delays further receives and the logging of every send.
                                responseHandler?.Invoke(webSocket, new AsyncWebSocketReceivedEventArgs
                                {
                                    RawResponse = recBuffer,
                                    Response = Json.deserialize<WebSocketMessage>(recBuffer)
                                });

                                if (logMessages)
                                {
                                    Log.Info("Websocket recv: " + recBuffer);
                                }

                                recBuffer = "";
                            }
                        }

                        // Any data frame, complete or not, counts as activity, so with ping 10000
                        // a message at 3 s moves the next ping to 13 s.
                        if (pingTimer != null)
                        {
                            //restart timer since we got some message from the backend => connection is alive so we can ensure client it will still be there...
                            pingTimer.Stop();
                            pingTimer.Start();
                        }
                    }
                }
                catch (Exception e)
                {
                    // A parse or handler failure discards the message received so far, and the
                    // loop goes on with the next receive while the socket stays open.
                    Log.Exception(e);
                    recBuffer = "";
                }
            }
        }
    }
}
