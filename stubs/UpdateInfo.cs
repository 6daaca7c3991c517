// Replacement for BRADEDEX.UpdateInfo, a library of the clock's maker that no registry serves:
// the index.xml of a firmware package as XmlSerializer reads it, with only the members the Client
// uses; lists are repeated elements.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BRADEDEX.UpdateInfo
{
    public class UpdateInfo
    {
        public string Fileversion { get; set; }
        public string Releasedate { get; set; }
        [XmlElement("Country")]
        public List<Country> Country { get; set; } = new List<Country>();

        public static UpdateInfo DeSerialize(string path)
        {
            using (StreamReader reader = new StreamReader(path))
            {
                return (UpdateInfo)new XmlSerializer(typeof(UpdateInfo)).Deserialize(reader);
            }
        }
    }

    public class Country
    {
        public string Name { get; set; }
        [XmlElement("SpecificSerials")]
        public List<string> SpecificSerials { get; set; } = new List<string>();
        [XmlElement("Software")]
        public List<Software> Software { get; set; } = new List<Software>();
        public bool DowngradeAllowed { get; set; }
    }

    public class Software
    {
        public string Version { get; set; }
        public string Configuration { get; set; }
        public string Hardwareversion { get; set; }
        public string Testversion { get; set; }
        [XmlElement("Firmware")]
        public List<Firmware> Firmware { get; set; } = new List<Firmware>();
        public FactoryReset FactoryReset { get; set; }
    }

    public class FactoryReset
    {
        public bool DoReset { get; set; }
        public string MinimumRequiredVersion { get; set; }
        public string MaximumRequiredVersion { get; set; }
    }

    public class Firmware
    {
        public string Name { get; set; }
        public string Language { get; set; }
        public string MD5 { get; set; }
        public string Comment { get; set; }
        public string MinimumRequiredVersion { get; set; }
        public bool WithCost { get; set; }
    }
}
