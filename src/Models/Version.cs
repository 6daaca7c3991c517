/*
 * Parses version text into integer major and minor parts plus a combined RealVersion equal to
 * major plus minor divided by 100, so "2.15" gives 2.15 and "2.5" gives 2.05.
 */
using System;

namespace Client.Models
{
    public class Version
    {
        private int _major;

        public int Major
        {
            get
            {
                return _major;
            }
        }

        private int _minor;

        public int Minor
        {
            get
            {
                return _minor;
            }
        }

        private double _realVersion;

        public double RealVersion
        {
            get
            {
                return _realVersion;
            }
        }

        public Version(string versionString)
        {
            // Parts after the second are ignored, and "3" on its own means minor 0.
            var versionItems = versionString.Split('.');
            if (versionItems.Length == 1)
            {
                // Convert.ToInt16 throws on non-numeric text, including an empty part, and on
                // values above 32767.
                _major = Convert.ToInt16(versionItems[0]);
                _minor = 0;
            }
            else
            {
                _major = Convert.ToInt16(versionItems[0]);
                _minor = Convert.ToInt16(versionItems[1]);
            }

            generateRealVersion();
        }

        public Version(int major, int minor)
        {
            _major = major;
            _minor = minor;
            generateRealVersion();
        }

        public Version(string major, string minor)
        {
            _major = Convert.ToInt16(major);
            _minor = Convert.ToInt16(minor);
            generateRealVersion();
        }

        private void generateRealVersion()
        {
            // A minor of 100 or more spills into the major part: "1.100" gives 2.0, the same as
            // "2.0".
            _realVersion = Convert.ToDouble(_major) + Convert.ToDouble(_minor) / 100;
        }
    }
}
