/*
 * Loads key=value settings files into one shared map and pushes the values onto the properties of
 * Settings through reflection. Each parse merges a file's entries into _map, then reapplies every
 * matched property, so later files override earlier ones for the same key and keys never leave the
 * map. Paths that parsed are remembered so ReRead can replay them in the same order. Language
 * string files take a separate route, filling Settings.LanguageStrings keyed by string key, then
 * language code.
 */
namespace TelviTia.Shepherd.Config
{
    using TelviTia.Shepherd.Logging;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    public abstract class SettingsManager
    {
        /// <summary>
        /// Lowercased keys to trimmed raw values from all loaded files; every parse writes here and
        /// InitSettings reads it.
        /// </summary>
        public static Dictionary<string, string> _map = new Dictionary<string, string>();
        /// <summary>
        /// Only paths that existed when added are kept, in load order, for ReRead.
        /// </summary>
        private static List<string> files = new List<string>();

        public static bool AddSettingsFile(string path)
        {
            bool result = ParseTxt(path);
            if (result == true)
            {
                files.Add(path);
            }
            return result;
        }

        /// <summary>
        /// Lines hold a two-letter language code, one separator character, then the key, e.g.
        /// "en_title=Hello" stores "Hello" under key "title" and language "en"; the part before '='
        /// needs at least three characters, and a later line for the same key and language replaces
        /// the earlier value.
        /// </summary>
        public static bool AddLangstrFile(string path)
        {
            if (!File.Exists(path))
            {
                Log.Error("langstr file " + path + " not found!");
                return false;
            }

            using (StreamReader reader = File.OpenText(path))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (!line.StartsWith("#"))
                    {
                        string[] split = line.Split('=');
                        // Blank lines split into a single part and are skipped here; the first
                        // value part is kept untrimmed while any rejoined parts are trimmed.
                        if (split.Length >= 2)
                        {
                            string val = split[1];
                            if (split.Length > 2)
                            {
                                Log.Info("caution: line with more than one delimiter: " + line);
                                for (int i = 2; i < split.Length; i++)
                                {
                                    val += "=" + split[i].Trim();
                                }
                                Log.Info("using contatenated value: " + val);
                            }

                            string lang = split[0].Trim().Substring(0, 2);
                            string skey = split[0].Trim().Substring(3);
                            if (Settings.LanguageStrings.ContainsKey(skey))
                            {
                                Settings.LanguageStrings[skey][lang] = val;
                            }
                            else
                            {

                                Dictionary<string, string> dict = new Dictionary<string, string>();
                                dict.Add(lang, val);
                                Settings.LanguageStrings.Add(skey, dict);
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Re-parses in the original order, so later files win again; entries deleted from a file
        /// stay in _map with their old value.
        /// </summary>
        public static void ReRead()
        {
            foreach (string path in files)
            {
                ParseTxt(path);
            }
        }

        private static bool ParseTxt(string path)
        {
            if (!File.Exists(path))
            {
                Log.Error("settings file " + path + " not found!");
                return false;
            }
            Dictionary<string, string> newVals = new Dictionary<string, string>();

            using (StreamReader reader = File.OpenText(path))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (!string.IsNullOrWhiteSpace(line) && !line.StartsWith("#"))
                    {
                        string[] split = line.Split('=');
                        if (split.Length < 2)
                        {
                            Log.Warning("Settings: a non-comment line in settings.txt does not contain separator, skipping this: " + line);
                            continue;
                        }
                        string key = split[0].Trim();
                        string value = split[1].Trim();
                        // Extra '=' signs are rejoined into the value: "url=a=b" gives key "url"
                        // and value "a=b".
                        if (split.Length > 2)
                        {
                            Log.Info("caution: line with more than one delimiter: " + line);
                            for (int i = 2; i < split.Length; i++)
                            {
                                value += "=" + split[i].Trim();
                            }
                            Log.Info("using contatenated value: " + value);
                        }

                        if (key.Length == 0)
                        {
                            Log.Warning("Settings: empty key found, skipping this: " + line);
                            continue;
                        }
                        // Keys match case-insensitively; a key repeated within one file keeps its
                        // last value.
                        key = key.ToLower();
                        newVals[key] = value;
                    }
                }
            }

            // The merge only adds or overwrites, never removes, so keys from earlier files
            // survive.
            foreach (string key in newVals.Keys)
            {
                if (_map.ContainsKey(key))
                {
                    if (_map[key] != newVals[key])
                    {
                        _map[key] = (newVals[key]);
                    }
                }
                else
                {
                    _map[key] = (newVals[key]);
                }
            }
            // Every successful parse reapplies all properties from the whole merged map, not just
            // this file's keys.
            InitSettings();
            return true;
        }

        private static void InitSettings()
        {
            // Copy of all keys; each key a property claims is removed, leaving the unused ones to
            // be reported at the end.
            Dictionary<string, string> notFound = new Dictionary<string, string>(_map);

            PropertyInfo[] props = typeof(Settings).GetProperties();
            foreach (PropertyInfo prop in props)
            {
                string name = prop.Name;
                string lower = name.ToLower();
                // Inserts an underscore before each capital after the first character: "FontSize"
                // is tried as "fontsize" then "font_size", and "UIScale" becomes "u_i_scale".
                string snake = string.Concat(name.Select((x, i) => i > 0 && char.IsUpper(x) ? "_" + x.ToString() : x.ToString())).ToLower();
                string found = null;
                if (_map.ContainsKey(lower))
                {
                    found = lower;
                }
                else if (_map.ContainsKey(snake))
                {
                    found = snake;
                }

                if (found == null)
                {
                    Log.Warning("Settings: Could not find property in settings.txt: " + name + ", looked for: \"" + lower + "\" and \"" + snake + "\", is this intended?");
                    continue;
                }
                try
                {
                    // Removed before conversion, so a key whose value fails to convert is not also
                    // reported as unused.
                    notFound.Remove(found);
                    var key = _map[found];
                    // Builds SettingsConverter<PropertyType> around the raw string; the dynamic
                    // call picks the Convert overload at runtime. A property type with no overload
                    // throws here and is only logged, leaving the property unchanged, while errors
                    // caught inside Convert still set that overload's fallback.
                    var sc = Activator.CreateInstance(typeof(SettingsConverter<>).MakeGenericType(new Type[] { prop.PropertyType }), new object[] { key });
                    dynamic converter = sc;
                    SettingsConverterExtensions.Convert(converter);
                    // A null target means the properties are set as static members.
                    prop.SetValue(null, converter.output);
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                }
            }
            foreach (var kvp in notFound)
            {
                Log.Warning("Settings: setting ignored: found a parameter in settings.txt without Settings Property: \"" + kvp.Key + "=" + kvp.Value + "\", is this intended?");
            }

        }
    }
}
