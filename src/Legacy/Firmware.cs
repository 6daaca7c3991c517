using System;
using System.Text.RegularExpressions;

namespace Client.Legacy
{
	/// <summary>
	/// Extends the default UpdateInfo.Firmware Class
	/// </summary>
	public class Firmware : BRADEDEX.UpdateInfo.Firmware
	{
		public bool FactoryReset { get; set; }
		public double FactoryResetMinimumVersion { get; set; }
		public double FactoryResetMaximumVersion { get; set; }

        /// <summary>
        /// Returns 0 for null, empty or unmatched input. The pattern is not anchored, so the first
        /// number pair found anywhere counts. Examples: "1.1B" gives 1.01, "2.5" gives 2.05, "1.10"
        /// gives 1.1.
        /// </summary>
        public static double String2Double(string Version)
		{
			if(string.IsNullOrEmpty(Version))
				return 0;

			try
			{
				int minor = 0;
				Match matchFirmwareVersion = new Regex(@"(\d{1,2})\.(\d{1,2})(.?)").Match(Version); //Was changed to match D19's "1.1B" as well.

				if (matchFirmwareVersion.Success)
				{
					int major = int.Parse(matchFirmwareVersion.Groups[1].Value);
					minor = int.Parse(matchFirmwareVersion.Groups[2].Value);

					// The minor counts in hundredths, so 1.10 lies above 1.9.
					return major + (minor / 100.0);
				}
				else
					throw new ArgumentException("Argument is not in the right format.", "version");
			}
			catch
			{
				return 0;
			}
        }
	}
}
