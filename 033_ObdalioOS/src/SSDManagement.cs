using System.Collections.Generic;

namespace Obdalio.OS
{
    public static class SSDManagement
    {
        /// <summary>
        /// (serial number, model) of each fixed disk; false when none is found or WMI is not available.
        /// </summary>
        public static bool GetSSDModelName(out List<(string serial, string model)> results)
        {
            results = new List<(string serial, string model)>();
            foreach (var disk in SystemManagement.Query("SELECT SerialNumber, Model FROM Win32_DiskDrive WHERE MediaType = 'Fixed hard disk media'"))
                results.Add((disk["SerialNumber"]?.ToString()?.Trim() ?? string.Empty, disk["Model"]?.ToString()?.Trim() ?? string.Empty));
            return results.Count > 0;
        }
    }
}
