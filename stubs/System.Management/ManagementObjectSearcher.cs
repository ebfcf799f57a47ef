// Stand-in for Windows Management Instrumentation (System.Management). Mono's own assembly throws
// NotImplementedException, so this one answers "SELECT ... FROM Class [WHERE Prop = value]" from a
// text file per class: Class.txt holds one "Prop=value" a line, instances parted by a blank line.
// The folder is named by the WMI_DATA environment variable, by default the wmi folder beside the
// program (a copy of stubs/wmi). Only the members that InstallerHelper calls are here.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex Wql = new Regex(@"^\s*SELECT\s+.+?\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*(.+?))?\s*$", RegexOptions.IgnoreCase);

        private readonly string queryString;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            // The namespace (root\cimv2, root\WMI, ...) is not needed: class names do not repeat.
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match m = Wql.Match(queryString);
            if (!m.Success)
            {
                throw new ArgumentException("Invalid query: " + queryString);
            }
            string file = Path.Combine(Environment.GetEnvironmentVariable("WMI_DATA") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi"), m.Groups[1].Value + ".txt");
            if (!File.Exists(file))
            {
                throw new ArgumentException("Invalid class: " + m.Groups[1].Value);
            }
            string value = m.Groups[3].Value.Trim('\'', '"').Replace(@"\\", @"\");

            List<ManagementObject> found = new List<ManagementObject>();
            foreach (ManagementObject mo in ManagementObject.ReadAll(file))
            {
                if (!m.Groups[2].Success || string.Equals(mo.Text(m.Groups[2].Value), value, StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(mo);
                }
            }
            return new ManagementObjectCollection(found);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementBaseObject
    {
        internal readonly Dictionary<string, string> Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get
            {
                if (!Properties.ContainsKey(propertyName))
                {
                    throw new ArgumentException("Not found: " + propertyName);
                }
                return Properties[propertyName];
            }
        }

        internal string Text(string propertyName)
        {
            string value;
            return Properties.TryGetValue(propertyName, out value) ? value : null;
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        private string file;
        private string block;

        /// <summary>
        /// Removes this instance from its class file, as WMI deletes the object it stands for.
        /// </summary>
        public void Delete()
        {
            List<string> blocks = Blocks(file);
            if (!blocks.Remove(block))
            {
                throw new InvalidOperationException("Not found: the instance was deleted already");
            }
            File.WriteAllText(file, string.Join("\n\n", blocks.ToArray()) + "\n");
        }

        internal static IEnumerable<ManagementObject> ReadAll(string file)
        {
            foreach (string block in Blocks(file))
            {
                ManagementObject mo = new ManagementObject { file = file, block = block };
                foreach (string line in block.Split('\n'))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                    {
                        mo.Properties[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    }
                }
                yield return mo;
            }
        }

        private static List<string> Blocks(string file)
        {
            List<string> blocks = new List<string>();
            foreach (string block in Regex.Split(File.ReadAllText(file).Replace("\r", ""), @"\n\s*\n"))
            {
                if (block.Trim().Length > 0)
                {
                    blocks.Add(block.Trim());
                }
            }
            return blocks;
        }
    }
}
