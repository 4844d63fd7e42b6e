/*
 * Sends usage statistics to the monitoring service as JSON messages with the action stats. The
 * public methods differ only in the type code and in how the value is turned into text. send
 * checks the name, adds the time and passes the message to ShepherdLib.SendToShepherdClient, which
 * drops it when communication is off.
 */
using TelviTia.Shepherd.Logging;
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;


namespace TelviTia.Shepherd.Stats
{
    public abstract class Stats
    {
        // Struct that defines an outgoing message.
        // The properties need to be public fields!
        private struct JsonStats
        {
            public string action;
            public Dictionary<string, object> data;
        }

        private enum Type
        {
            Event = 1,
            Float = 2,
            Int = 3,
            Option = 10
        }

        public static void Event(string name)
        {
            Stats.send(name, "", Stats.Type.Event);
        }

        public static void Value(string name, float value)
        {
            // The value is formatted with four decimals in the current culture, so 3.14159 becomes
            // 3.1416, or 3,1416 where a comma is the decimal separator.
            Stats.send(name, value.ToString("0.0000"), Stats.Type.Float);
        }

        public static void Value(string name, int value)
        {
            Stats.send(name, value.ToString(), Stats.Type.Int);
        }

        public static void Option(string name, string optionValue)
        {
            Stats.send(name, optionValue, Stats.Type.Option);
        }

        private static void send(string _name, string _value, Type _type)
        {
            try
            {
                // The uptime check ignores case, so UpTime_total is rejected too. Rejected names
                // are logged as warnings and not sent.
                if (_name.ToLower().StartsWith("uptime") || _name.Contains(","))
                {
                    Log.Warning("Shepherd-Api: Statistic names are not allowed to contain a ',' or start with 'uptime'.");
                }
                else
                {
                    // time
                    DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    TimeSpan diff = DateTime.UtcNow - origin;
                    // Whole seconds since the Unix epoch, unlike the millisecond timestamps used
                    // by Log and Shutdown.
                    int timestamp = (int)diff.TotalSeconds;

                    JsonStats structStats = new JsonStats
                    {
                        action = "stats",
                        data = new Dictionary<string, object>()
                        {
                            { "type", (int) _type },
                            { "timestamp", timestamp },
                            { "name", _name },
                            { "value", _value }
                        }
                    };

                    // Serialize
                    JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                    string jsonStats = jsSerializer.Serialize(structStats);

                    // send
                    ShepherdLib.SendToShepherdClient(jsonStats);
                }
            }
            catch(Exception e)
            {
                // Failures, including a null name, are logged here instead of reaching the caller.
                Log.Exception(e);
            }
        }
    }
}
