/*
 * General helpers used across the app: timestamps, shell commands, translation lookup, pack URIs,
 * e-mail checks, MD5 hashing, process killing, random strings, window z-order and path math. The
 * methods are independent static calls. Only tr depends on shared state, reading Settings.Language
 * and Settings.LanguageStrings each time, and several of the methods log through Log.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

using TelviTia.Shepherd.Logging;
using TelviTia.Shepherd.Config;


namespace TelviTia.Common.Utilities
{
    public abstract class Utils
    {
        public static int getUnixTimestamp()
        {
            // The epoch has an unspecified Kind, but subtraction ignores Kind, so the result is
            // seconds since the UTC epoch; the int cast drops the fraction.
            return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        public static long getUnixTimestampMs()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        public static void callCmd(string cmd, bool waitForFinish = false, int waitTimeoutMs = int.MaxValue, bool hideCmdWindow = true)
        {
            if (hideCmdWindow)
            {
                System.Diagnostics.Process command = new System.Diagnostics.Process();
                ProcessStartInfo process = new ProcessStartInfo();

                process.WindowStyle = ProcessWindowStyle.Hidden;
                process.FileName = "cmd.exe";
                // cmd /C runs the command line and then closes the shell, so WaitForExit returns
                // when the command itself ends.
                process.Arguments = "/C " + cmd;

                command.StartInfo = process;
                command.Start();

                if (waitForFinish)
                {
                    // Waits at most waitTimeoutMs and leaves the process running if that time runs
                    // out; the visible-window branch never waits.
                    command.WaitForExit(waitTimeoutMs);
                }
                command.Dispose();
            }
            else
            {
                System.Diagnostics.Process.Start("CMD.exe", "/C " + cmd)?.Dispose();
            }
            Log.Info("called system command: " + cmd);
        }

        public static string tr(string str)
        {
            // The first three characters are dropped as a prefix, so abcWelcome looks up the key
            // Welcome. A missing key or language throws KeyNotFoundException, and input shorter
            // than three characters throws as well.
            var key = str.Substring(3);
            return Settings.LanguageStrings[key][Settings.Language].Replace("\\n", Environment.NewLine);
        }

        public static string getAbsolutePathFromRelative(string relativePath)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath);
        }

        public static Uri getAbsoluteResourceUri(string relativePath, bool limitToAssembly = false, AssemblyName asmName = null)
        {
            if(limitToAssembly)
            {
                // GetExecutingAssembly returns this library's assembly, not the caller's. The
                // name;vVersion;component form ties the resource to that exact assembly version.
                var assemblyVersion = asmName != null ? asmName : Assembly.GetExecutingAssembly().GetName();
                return new Uri("pack://application:,,,/" + assemblyVersion.Name + ";v" + assemblyVersion.Version.ToString() + ";component/" + relativePath, UriKind.Absolute); 
            }

            return new Uri("pack://application:,,,/;;component/" + relativePath, UriKind.Absolute);

        }

        public static double getDistance2d(double x1, double y1, double x2, double y2)
        {
            var xAbs = Math.Abs(x1 - x2);
            var yAbs = Math.Abs(y1 - y2);

            return Math.Sqrt((xAbs * xAbs) + (yAbs * yAbs));
        }

        public static bool isValidEmail(string strIn)
        {
            bool invalid = false;
            if (String.IsNullOrEmpty(strIn))
            {
                return false;
            }

            // Use IdnMapping class to convert Unicode domain names.
            try
            {
                // The domain after the first @ is converted with IdnMapping, so a Unicode domain
                // is checked in its ASCII (punycode) form; if the conversion fails, the address is
                // marked invalid.
                strIn = Regex.Replace(strIn, @"(@)(.+)$", delegate (Match match)
                {
                    var idn = new IdnMapping();

                    string domainName = match.Groups[2].Value;

                    try
                    {
                        domainName = idn.GetAscii(domainName);
                    }
                    catch (ArgumentException)
                    {
                        invalid = true;
                    }
                    return match.Groups[1].Value + domainName;
                }, RegexOptions.None, TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }

            if (invalid)
            {
                return false;
            }

            // Return true if strIn is in valid e-mail format.
            try
            {
                // The local part must be a quoted string or characters without consecutive dots
                // that start and end alphanumeric. The domain must be a bracketed IPv4 address or
                // dotted labels ending in a top-level part of 2 to 24 characters. Both regex steps
                // return false on timeout.
                return Regex.IsMatch(strIn,
                        @"^(?(" + "\")(\".+?(?<!\\\\)\"@)|" +
                        @"(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                        @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                        RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        public static double getWindowWidth()
        {
            var app = Application.Current;
            return app.MainWindow.ActualWidth;
        }

        public static double getWindowHeight()
        {
            var app = Application.Current;
            return app.MainWindow.ActualHeight;
        }

        public static string md5(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            // Output is 32 uppercase hex characters; any input character outside ASCII is hashed
            // as '?'.
            byte[] hash = md5.ComputeHash(inputBytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        public static string md5(FileInfo file)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(file.FullName))
                {
                    // Returns the 16 raw hash bytes decoded as text in the system's default code
                    // page, not the hex form that md5(string) returns.
                    return Encoding.Default.GetString(md5.ComputeHash(stream));
                }
            }
        }

        public static string msToStr(double ms)
        {
            TimeSpan t = TimeSpan.FromMilliseconds(ms);
            // Only minutes, seconds and hundredths are shown: 83456 ms gives 01:23,45, and whole
            // hours are dropped, so 3723000 ms gives 02:03,00.
            return string.Format("{0:00}:{1:00},{2:00}", t.Minutes, t.Seconds, t.Milliseconds / 10);
        }

        public static void killProcess(string name, int offsetMs = 0, bool join = false)
        {
            var threadKill = new System.Threading.Thread(() =>
            {
                // The process list is taken before the delay, so processes started during offsetMs
                // are not killed. The name is given without the .exe extension.
                var active = Process.GetProcessesByName(name);
                if (active.Length > 0)
                {
                    if (offsetMs > 0)
                        System.Threading.Thread.Sleep(offsetMs);

                    foreach (var proc in active)
                    {
                        try
                        {
                            // Each kill is tried on its own, so one failure, such as a process
                            // that has already exited, does not stop the others.
                            proc.Kill();
                        }
                        catch (Exception e)
                        {
                            Log.Exception(e);
                        }
                    }
                }
            });
            threadKill.Start();
            if (join == true)
            {
                threadKill.Join();
            }
        }

        public static string getInsecureRandomString(int length, Random random = null, string usedChars = "abcdefghijklmnopqrstuvwxyz0123456789")
        {
            if(random == null)
            {
                // A new Random is seeded from the clock, so calls made in quick succession can
                // return the same string; passing one shared instance avoids that.
                random = new Random();
            }

            return new string(Enumerable.Repeat(usedChars, length)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        public static void forceTopmost(Window window)
        {
            window.Topmost = true;
            // Turning Topmost off and on again makes WPF apply it even when it was already true,
            // which brings the window back above others after Activate.
            window.Topmost = false;
            window.Activate();
            window.Topmost = true;
        }

        public static bool isSubDirectoryOf(string candidate, string other)
        {
            var isChild = false;
            try
            {
                var candidateInfo = new DirectoryInfo(candidate);
                var otherInfo = new DirectoryInfo(other);

                // Each ancestor's FullName is compared as an exact string. So C:\a\b\c is inside
                // C:\a, but a directory is not inside itself, and a difference in case or a
                // trailing separator makes the check fail.
                while (candidateInfo.Parent != null)
                {
                    if (candidateInfo.Parent.FullName == otherInfo.FullName)
                    {
                        isChild = true;
                        break;
                    }
                    else candidateInfo = candidateInfo.Parent;
                }
            }
            catch (Exception error)
            {
                Log.Error(string.Format("Unable to check directories {0} and {1}", candidate, other));
                Log.Exception(error);
            }

            return isChild;
        }

        public static string getRelativePathToAnother(string fromPath, string toPath)
        {
            if (string.IsNullOrEmpty(fromPath))
            {
                throw new ArgumentNullException("fromPath");
            }

            if (string.IsNullOrEmpty(toPath))
            {
                throw new ArgumentNullException("toPath");
            }

            Uri fromUri = new Uri(fromPath);
            Uri toUri = new Uri(toPath);

            if (fromUri.Scheme != toUri.Scheme)
            {
                return toPath;
            } // path can't be made relative.

            // The result is relative to the folder containing fromPath unless fromPath ends with a
            // separator: from C:\a\b to C:\a\c\d.txt gives c\d.txt, and from C:\a\b\ it gives
            // ..\c\d.txt. Both paths must be absolute, or the Uri constructor throws.
            Uri relativeUri = fromUri.MakeRelativeUri(toUri);
            string relativePath = Uri.UnescapeDataString(relativeUri.ToString());

            if (toUri.Scheme.Equals("file", StringComparison.InvariantCultureIgnoreCase))
            {
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }

            return relativePath;
        }

        public static double mapValueRange(double value, double oldMin, double oldMax, double newMin, double newMax)
        {
            // Linear and unclamped: 5 mapped from 0..10 to 100..200 gives 150, and 15 gives 250;
            // equal oldMin and oldMax divide by zero.
            return (((value - oldMin) * (newMax - newMin)) / (oldMax - oldMin)) + newMin;
        }
    }
}
