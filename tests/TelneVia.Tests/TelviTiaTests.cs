/*
 * Tests the TelviTia support libraries against local loopback peers. It covers the settings and
 * language-string readers, logging and statistics sent over UDP, data protection round trips, the
 * asynchronous emailer, the HTTP request and listener pair, and the websocket client. Each network
 * test runs its own minimal peer, on a background task or a fixed port. It waits on a
 * TaskCompletionSource or a socket timeout, so a silent peer fails the test instead of hanging it.
 * FreePort finds an unused port by binding to port 0.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TelviTia.Security;
using TelviTia.Shepherd;
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;
using TelviTia.Shepherd.Stats;
using TelviTia.Web;
using Xunit;

namespace TelneVia.Tests
{
    public class TelviTiaTests
    {
        /// <summary>
        /// Binding to port 0 lets the OS choose a free port; the listener is stopped again and only
        /// the number is returned.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void SettingsFileIsReadIntoTheMap()
        {
            string file = Path.Combine(TelviTiaMinTests.TempFolder(), "settings.txt");
            // The file mixes a comment, a blank line, a value holding the delimiter, a line with
            // no delimiter, and the same key written in two cases.
            File.WriteAllText(file, "# comment\nScreen_App_Width = 1280.5\n\ndefault_store_data_folder = a=b\nno delimiter\nSmtp_Host = first\nSMTP_HOST = last\n");
            Assert.True(SettingsManager.AddSettingsFile(file));
            // Keys are stored in lower case with whitespace trimmed, a line splits at its first =
            // only so a=b stays whole, comment lines add no key, and the later of two keys
            // differing only in case wins.
            Assert.Equal("1280.5", SettingsManager._map["screen_app_width"]);
            Assert.Equal("a=b", SettingsManager._map["default_store_data_folder"]);
            Assert.False(SettingsManager._map.ContainsKey("# comment"));
            Assert.Equal("last", SettingsManager._map["smtp_host"]);
            // A missing file returns false.
            Assert.False(SettingsManager.AddSettingsFile(file + ".missing"));

            string lang = Path.Combine(Path.GetDirectoryName(file), "lang.txt");
            // Language lines are language_key=text; the map is indexed by key, then by language,
            // and a repeated entry replaces the earlier one.
            File.WriteAllText(lang, "en_hello=Hello\nen_hello=Hi\n");
            Assert.True(SettingsManager.AddLangstrFile(lang));
            Assert.Equal("Hi", Settings.LanguageStrings["hello"]["en"]);
        }

        [Fact]
        public void ShepherdLibLogsToFileAndSendsLogsAndStats()
        {
            string logPath = Path.Combine(TelviTiaMinTests.TempFolder(), "log");
            // Bound to the port the library sends log lines and stats to; the socket timeout turns
            // a missing datagram into a failed test.
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 43475)))
            {
                listener.Client.ReceiveTimeout = 5000;
                ShepherdLib.Init(true, false, true, logPath);
                try
                {
                    Log.Info("hello");
                    Stats.Event("started");
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    // Log lines arrive as JSON with the text under logline, and the stats event
                    // follows as the next datagram.
                    Assert.Contains("\"logline\":\"hello\"", Encoding.ASCII.GetString(listener.Receive(ref remote)));
                    Assert.Contains("started", Encoding.ASCII.GetString(listener.Receive(ref remote)));
                    using (var sender = new UdpClient())
                        sender.Send(new byte[] { (byte)'x' }, 1, "127.0.0.1", 43476);
                    Assert.Contains("Exception", Encoding.ASCII.GetString(listener.Receive(ref remote)));
                }
                finally
                {
                    // Runs even when an assertion fails, re-initializing the library with other
                    // flags before the listener is closed.
                    ShepherdLib.Init(false, true, false, "log");
                }
            }
            // The log file lands in the folder of logPath and holds both the level tag and the
            // message.
            string file = Directory.GetFiles(Path.GetDirectoryName(logPath))[0];
            Assert.Contains("[Info]", File.ReadAllText(file));
            Assert.Contains("hello", File.ReadAllText(file));
        }

        [Fact]
        public void DataProtectionRoundTrips()
        {
            string cipher = DataProtection.encryptString("secret", "salt");
            Assert.NotEqual("secret", cipher);
            Assert.Equal("secret", DataProtection.decryptString(cipher, "salt"));
            // LocalMachine scope must round-trip whether the Unicode encoding is given when
            // encrypting, when decrypting, or both.
            string machine = DataProtection.encryptString("secret", "salt", DataProtectionScope.LocalMachine);
            Assert.Equal("secret", DataProtection.decryptString(machine, "salt", Encoding.Unicode, DataProtectionScope.LocalMachine));
            machine = DataProtection.encryptString("secret", "salt", Encoding.Unicode, DataProtectionScope.LocalMachine);
            Assert.Equal("secret", DataProtection.decryptString(machine, "salt", DataProtectionScope.LocalMachine));
        }

        [Fact]
        public void EmailerTellsTheSuccessOfASend()
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            Task.Run(() =>
            {
                // A minimal SMTP peer: every command is accepted, the message ends at a lone dot.
                using (var client = server.AcceptTcpClient())
                {
                    var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                    var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                    // Replies follow the client's order: 220 first, 354 after DATA, 250 once the
                    // body ends, and 221 after QUIT.
                    writer.WriteLine("220 ready");
                    string line;
                    while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
                    {
                        if (line.StartsWith("DATA"))
                        {
                            writer.WriteLine("354 go on");
                            while (reader.ReadLine() != ".") { }
                        }
                        writer.WriteLine("250 ok");
                    }
                    writer.WriteLine("221 bye");
                }
            });
            var sent = new TaskCompletionSource<object>();
            // CustomData comes back as e.UserState on success; SendFailed completes with null, so
            // a failure still ends the wait but fails the equality check.
            var emailer = new AsyncEmailerInlineAttachment { CustomData = "mine" };
            emailer.EmailSent = (s, e) => sent.TrySetResult(e.UserState);
            emailer.SendFailed = (s, e) => sent.TrySetResult(null);
            emailer.sendEmail("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, "user", "pass", false, "a@example.com", "A", "b@example.com", "subject", "<p>text</p>");
            Assert.True(sent.Task.Wait(10000));
            Assert.Equal("mine", sent.Task.Result);
            server.Stop();
        }

        [Fact]
        public void AsyncWebRequestReachesAsyncHttpListener()
        {
            string prefix = $"http://127.0.0.1:{FreePort()}/";
            // The handler echoes the method and body, so a POST of payload must answer POST
            // payload with status 200.
            var listener = new AsyncHttpListener(r => r.HttpMethod + " " + new StreamReader(r.InputStream).ReadToEnd(), prefix);
            listener.Run();
            try
            {
                var done = new TaskCompletionSource<AsyncWebRequestEventArgs>();
                // The callback receives plain EventArgs, which is cast to read the response code
                // and body.
                new AsyncWebRequest().requestWithData(new Uri(prefix + "x"), (s, e) => done.TrySetResult((AsyncWebRequestEventArgs)e), "POST", "payload", "text/plain");
                Assert.True(done.Task.Wait(10000));
                Assert.Equal(HttpStatusCode.OK, done.Task.Result.responseCode);
                Assert.Equal("POST payload", done.Task.Result.responseString);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void AsyncWebSocketClientLogsInAndReceives()
        {
            string prefix = $"http://127.0.0.1:{FreePort()}/";
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            string uri = $"ws://127.0.0.1:{((IPEndPoint)server.LocalEndpoint).Port}/";
            Task.Run(() =>
            {
                // A minimal websocket peer: the RFC 6455 handshake, one masked frame in, one frame out.
                var stream = server.AcceptTcpClient().GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                string line, key = null;
                while ((line = reader.ReadLine()) != "")
                    if (line.StartsWith("Sec-WebSocket-Key:")) key = line.Substring(18).Trim();
                // Sec-WebSocket-Accept is the base64 SHA-1 of the client key joined with the
                // protocol's fixed GUID.
                string accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                stream.Write(head, 0, head.Length);
                var frame = new byte[2];
                stream.Read(frame, 0, 2);
                var mask = new byte[4];
                // Only the 7-bit length is read, so the client's message must be under 126 bytes;
                // the four mask bytes are then XORed over the payload in turn.
                var payload = new byte[frame[1] & 0x7f];
                stream.Read(mask, 0, 4);
                // Read may return fewer bytes than asked, so it loops until the payload is
                // complete.
                for (int n = 0; n < payload.Length;) n += stream.Read(payload, n, payload.Length - n);
                for (int i = 0; i < payload.Length; i++) payload[i] ^= mask[i % 4];
                // The client's first message is wrapped as data of a welcome action, which lets
                // the test see what the client sent on login.
                byte[] answer = Encoding.UTF8.GetBytes("{\"action\":\"welcome\",\"data\":" + Encoding.UTF8.GetString(payload) + "}");
                // 0x81 marks a final, unmasked text frame, and its one-byte length likewise keeps
                // the answer under 126 bytes.
                stream.Write(new byte[] { 0x81, (byte)answer.Length }, 0, 2);
                stream.Write(answer, 0, answer.Length);
            });
            var received = new TaskCompletionSource<AsyncWebSocketReceivedEventArgs>();
            var client = new AsyncWebSocketClient();
            client.SocketMessageReceived += (s, e) => received.TrySetResult(e);
            client.ConnectToSocket(uri, "tester", true, -1, 0);
            try
            {
                Assert.True(received.Task.Wait(10000));
                Assert.Equal("welcome", received.Task.Result.Action);
                // The login message the client sent first carried the username, as the echoed data
                // shows.
                Assert.Contains("\"username\":\"tester\"", received.Task.Result.RawResponse);
                // After login, SendRaw must complete within five seconds.
                Assert.True(client.SendRaw("after").Wait(5000));
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
