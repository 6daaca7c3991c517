using Client.Business;
using Client.Properties;
using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void InformationAppendsItsLineToTodaysLogFile()
        {
            // The GUID makes the line unique, since the day's file is shared by every run.
            string text = "test " + Guid.NewGuid();

            Logger.Information(text);

            string file = Path.Combine(Helper.GetLogDir(), DateTime.Now.ToString("yyyy-MM-dd") + Settings.Default.LogFileExtension);
            string line = File.ReadAllLines(file).Last();
            Assert.EndsWith(" | Inforamtion | " + text, line);
            // Each line begins with a parseable timestamp before the first " | ".
            Assert.True(DateTime.TryParse(line.Substring(0, line.IndexOf(" | ")), out _));
        }
    }
}
