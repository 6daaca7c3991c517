// Stand-in for Windows' WMI (System.Management), built only where WMI is missing: the search lists
// the attached StandInClocks as serial ports, with their DeviceID ("COM" and the port) and
// PNPDeviceID.
using System.Collections.Generic;
using System.Linq;
using BRADEDEX.Communication;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string query)
        {
        }

        public IEnumerable<ManagementObject> Get()
        {
            return StandInClock.Attached.Select(clock => new ManagementObject(new Dictionary<string, object>
            {
                { "DeviceID", "COM" + clock.Port },
                { "PNPDeviceID", clock.PnpDeviceId }
            })).ToList();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> _properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            _properties = properties;
        }

        public object GetPropertyValue(string propertyName)
        {
            return _properties[propertyName];
        }
    }
}
