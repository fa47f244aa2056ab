// Stand-in for WMI (System.Management), whose Mono build throws NotImplementedException: only what
// PrerequisitesCheck calls. A query gives one object of the class named after "from", carrying the
// properties that PrerequisitesCheck reads, each read from this Linux machine where it shows it
// (/proc/cpuinfo, /sys/class/dmi/id, /sys/block) and null where it doesn't.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; set; }
    }

    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string queryString)
        {
            Query = new ObjectQuery(queryString);
        }

        public ObjectQuery Query { get; set; }

        public ManagementObject[] Get()
        {
            string query = Query.QueryString;
            // Only the class name after "from" is used; the selected properties and any where
            // clause are ignored, unlike WMI, which applies them.
            string className = query.Substring(query.IndexOf(" from ", StringComparison.OrdinalIgnoreCase) + 6).Trim();
            ManagementObject result = new ManagementObject();
            string disk = Directory.GetDirectories("/sys/block").OrderBy(d => d).FirstOrDefault(d => File.Exists(d + "/device/model"));
            switch (className.ToLowerInvariant())
            {
                case "win32_processor":
                    result.Add("UniqueID", null);
                    result.Add("ProcessorID", null);
                    result.Add("Name", CpuInfo("model name"));
                    result.Add("Manufacturer", CpuInfo("vendor_id"));
                    break;
                case "win32_baseboard":
                    result.Add("Model", null);
                    result.Add("Manufacturer", Read("/sys/class/dmi/id/board_vendor"));
                    result.Add("Name", Read("/sys/class/dmi/id/board_name"));
                    result.Add("SerialNumber", Read("/sys/class/dmi/id/board_serial"));
                    break;
                case "win32_diskdrive":
                    result.Add("Model", Read(disk + "/device/model"));
                    result.Add("Manufacturer", null);
                    result.Add("Signature", null);
                    break;
                case "win32_physicalmedia":
                    result.Add("SerialNumber", Read(disk + "/device/serial"));
                    break;
                case "win32_bios":
                    result.Add("SMBIOSBIOSVersion", Read("/sys/class/dmi/id/bios_version"));
                    result.Add("SerialNumber", Read("/sys/class/dmi/id/product_serial"));
                    result.Add("IdentificationCode", null);
                    break;
            }
            // This always gives exactly one object, even for a class with several instances, such
            // as two disks, or an unknown class. WMI gives one object per instance.
            return new ManagementObject[] { result };
        }

        private static string CpuInfo(string field)
        {
            return File.ReadLines("/proc/cpuinfo")
                .Where(line => line.Split(':')[0].Trim() == field)
                .Select(line => line.Substring(line.IndexOf(':') + 1).Trim())
                .FirstOrDefault();
        }

        /// <summary>
        /// A file that is missing or that only root may read gives null.
        /// </summary>
        private static string Read(string path)
        {
            try
            {
                return File.ReadAllText(path).Trim();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public ICollection<string> Properties
        {
            get { return values.Keys; }
        }

        public object this[string propertyName]
        {
            // An unknown property name throws KeyNotFoundException here, while WMI throws
            // ManagementException.
            get { return values[propertyName]; }
        }

        internal void Add(string propertyName, object value)
        {
            values.Add(propertyName, value);
        }
    }
}
