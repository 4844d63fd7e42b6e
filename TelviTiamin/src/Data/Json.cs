/*
 * Wraps one shared static JavaScriptSerializer for converting objects to and from JSON. The
 * serialize overloads can leave out null-valued properties: setupConverters registers a
 * reflection-based converter for that and drops it again by replacing the serializer. Each call's
 * flag therefore sets the mode for that call and for later ones.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;

namespace TelviTia.min.Data
{
    public abstract class Json
    {
        public static JavaScriptSerializer Serializer { get; private set; } = new JavaScriptSerializer();

        public static T deserialize<T>(string jsonString)
        {
            return Serializer.Deserialize<T>(jsonString);
        }

        public object deserializeObject(string jsonString)
        {
            return Serializer.DeserializeObject(jsonString);
        }

        public static string serialize(object obj, bool omitNullValues = false)
        {
            setupConverters(omitNullValues);
            return Serializer.Serialize(obj);
        }

        public static void serialize(object obj, StringBuilder output, bool omitNullValues = false)
        {
            setupConverters(omitNullValues);
            Serializer.Serialize(obj, output);
        }

        static List<JavaScriptConverter> converters = new List<JavaScriptConverter>();
        private static void setupConverters(bool omitNullValues)
        {
            // The list doubles as the mode flag. Once the converter is registered, repeated omit
            // calls add nothing. A plain call after an omit call builds a fresh serializer,
            // because an existing one cannot unregister converters.
            if (omitNullValues && converters.Count == 0)
            {
                converters.Add(new NullPropertiesConverter());
                Serializer.RegisterConverters(converters);
            }
            else if (!omitNullValues && converters.Count > 0)
            {
                converters.Clear();
                Serializer = new JavaScriptSerializer();
            }
        }


        private class NullPropertiesConverter : JavaScriptConverter
        {
            public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
            {
                throw new NotImplementedException();
            }

            public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
            {
                var nonNullProperties = new Dictionary<string, object>();

                // Reads public properties through reflection and skips those marked ScriptIgnore
                // and those whose value is null; the serializer then serializes the dictionary's
                // values further.
                var properties = obj.GetType().GetProperties();
                foreach (var property in properties)
                {
                    var ignore = property.IsDefined(typeof(ScriptIgnoreAttribute), true);
                    var value = property.GetValue(obj, BindingFlags.Public, null, null, null);

                    if (value != null && !ignore)
                    {
                        nonNullProperties.Add(property.Name, value);
                    }
                }

                return nonNullProperties;
            }

            public override IEnumerable<Type> SupportedTypes
            {
                // Every type in this library's assembly is claimed, so only objects of those types
                // pass through this converter.
                get { return GetType().Assembly.GetTypes(); }
            }
        }
    }
}
