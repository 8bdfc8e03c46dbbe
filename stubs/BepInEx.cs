// Stand-in for BepInEx, the plug-in loader: the plugin attributes, BaseUnityPlugin with its Logger
// and Config, and a config file kept as `key = value` lines under `[section]` headers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Version is dropped in this stub, unlike BepInEx, which keeps it on the attribute as a
        /// Version property.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }

        public string GUID { get; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        /// <summary>
        /// The process name is ignored in this stub, whereas BepInEx loads the plugin only in a
        /// process whose name matches.
        /// </summary>
        public BepInProcess(string ProcessName)
        {
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string m_sourceName;

        public ManualLogSource(string sourceName)
        {
            m_sourceName = sourceName;
        }

        public void LogInfo(object data) => System.Console.WriteLine($"[Info   :{m_sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        internal ConfigEntry(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Value is read-only in this stub, whereas in BepInEx it can be set, and by default
        /// setting it saves the config file.
        /// </summary>
        public T Value { get; }
    }

    public struct KeyboardShortcut
    {
        public KeyboardShortcut(KeyCode mainKey)
        {
            MainKey = mainKey;
        }

        public KeyCode MainKey { get; }

        /// <summary>True in the frame that its key went down.</summary>
        public bool IsDown() => Input.GetKeyDown(MainKey);

        /// <summary>The key's name, as the config file holds it.</summary>
        public override string ToString() => MainKey.ToString();
    }

    public class ConfigFile
    {
        private readonly string m_path;
        private readonly List<string> m_lines;

        public ConfigFile(string path)
        {
            m_path = path;
            m_lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
        }

        /// <summary>
        /// The value saved under [section] as `key = value`, else the default; a missing key is
        /// written to the file with its description and default, for the user to find and edit.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            int end = -1;
            bool inSection = false;
            for (int i = 0; i < m_lines.Count; i++)
            {
                string line = m_lines[i].Trim();
                if (line.StartsWith("["))
                    inSection = line == "[" + section + "]";
                else if (!inSection || line.Length == 0)
                    continue;
                else if (!line.StartsWith("#") && line.Split('=')[0].Trim() == key)
                    return new ConfigEntry<T>(Parse<T>(line.Substring(line.IndexOf('=') + 1).Trim()));
                if (inSection)
                    end = i + 1;
            }

            var lines = description.Split('\n').Select(text => "## " + text).ToList();
            lines.Insert(0, "");
            lines.Add("# Default value: " + defaultValue);
            lines.Add(key + " = " + defaultValue);
            if (end < 0)
            {
                lines.Insert(0, "[" + section + "]");
                lines.Insert(0, "");
                end = m_lines.Count;
            }
            m_lines.InsertRange(end, lines);
            Directory.CreateDirectory(Path.GetDirectoryName(m_path));
            File.WriteAllLines(m_path, m_lines);
            return new ConfigEntry<T>(defaultValue);
        }

        private static T Parse<T>(string text) => typeof(T) == typeof(KeyboardShortcut)
            ? (T)(object)new KeyboardShortcut((KeyCode)Enum.Parse(typeof(KeyCode), text, true))
            : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
    }
}
