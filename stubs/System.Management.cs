// Stand-in for WMI, the Windows service behind System.Management, which only Windows gives; it
// lets CheckUsbConnect run in the tests on other machines. It answers "SELECT * FROM <class>"
// with the objects that the JSON file wmi.json in the working directory lists under that class
// name, e.g. { "Win32_PNPEntity": [ { "Status": "OK", "HardwareID": [ "USB\\ROOT_HUB30" ] } ] }.
// A property is a string or an array of strings; a property not listed is null; no file: no
// objects.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        const string WMI_FILE = "wmi.json";

        private readonly string className;

        public ManagementObjectSearcher(string queryString)
        {
            // The class is the word after FROM.
            var words = queryString.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            className = words[Array.FindIndex(words, word => word.Equals("FROM", StringComparison.OrdinalIgnoreCase)) + 1];
        }

        public ManagementObjectCollection Get()
        {
            var objects = new List<ManagementObject>();
            if (File.Exists(WMI_FILE))
            {
                using (var document = JsonDocument.Parse(File.ReadAllText(WMI_FILE)))
                {
                    if (document.RootElement.TryGetProperty(className, out var list))
                    {
                        foreach (var item in list.EnumerateArray())
                        {
                            objects.Add(new ManagementObject(item.EnumerateObject().ToDictionary(
                                property => property.Name, property => ToValue(property.Value), StringComparer.OrdinalIgnoreCase)));
                        }
                    }
                }
            }
            return new ManagementObjectCollection(objects);
        }

        private static object ToValue(JsonElement value)
        {
            if (value.ValueKind == JsonValueKind.Array)
            {
                return value.EnumerateArray().Select(element => element.GetString()).ToArray();
            }
            return value.GetString();
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                return properties.TryGetValue(propertyName, out value) ? value : null;
            }
        }
    }
}
