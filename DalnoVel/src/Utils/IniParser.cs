using System;
using System.Collections.Generic;
using System.IO;

namespace DalnoVel.Utils
{
    /// <summary>
    /// Reads and writes "key=value" entries under "[section]" headers of an ini file.
    /// </summary>
    public static class IniParser
    {
        /// <summary>
        /// The value, or null when the file, the section or the key is missing.
        /// </summary>
        public static string Load(string file, string section, string key)
        {
            if (!File.Exists(file))
                return null;
            var lines = File.ReadAllLines(file);
            int index = Find(lines, section, key, out _);
            return index < 0 ? null : lines[index].Substring(lines[index].IndexOf('=') + 1);
        }

        /// <summary>
        /// Writes the entry, replacing the key's value or adding the key, and the section if it is new.
        /// </summary>
        public static void Save(string file, string section, string key, string value)
        {
            var lines = new List<string>(File.Exists(file) ? File.ReadAllLines(file) : new string[0]);
            int index = Find(lines, section, key, out int sectionEnd);
            if (index >= 0)
                lines[index] = key + "=" + value;
            else if (sectionEnd >= 0)
                lines.Insert(sectionEnd, key + "=" + value);
            else
                lines.AddRange(new[] { "[" + section + "]", key + "=" + value });
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllLines(file, lines);
        }

        /// <summary>
        /// The key's line, or -1; sectionEnd is where the section's lines end, or -1 when there is none.
        /// </summary>
        private static int Find(IList<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i].Trim();
                if (line.StartsWith("["))
                {
                    if (inSection)
                        return -1;
                    inSection = line == "[" + section + "]";
                    if (inSection)
                        sectionEnd = i + 1;
                }
                else if (inSection)
                {
                    if (line.Length > 0)
                        sectionEnd = i + 1;
                    if (line.StartsWith(key + "=", StringComparison.Ordinal))
                        return i;
                }
            }
            return -1;
        }
    }
}
