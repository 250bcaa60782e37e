/*
 * Runs the host program end to end with plug-in 004: it writes a small settings file, captures the
 * console, and checks the exit code and output for a listed and an unlisted source.
 */
extern alias P004;

using System;
using System.IO;
using Obtanix.SettingsConversionHost;
using Xunit;

namespace Obtanix.PlugIn.Tests
{
    public class HostTests
    {
        /// <summary>
        /// Console.Out is restored in finally, where the temporary file is also deleted and the
        /// captured text assigned, so output is set even if Main throws.
        /// </summary>
        private static int RunHost(string source, out string output)
        {
            string settings = Path.GetTempFileName();
            // The spaces around the second '=' check that the host trims both names and values.
            File.WriteAllLines(settings, new[] { "_AnalogInputParams._Mode=2", "_Speed._Limit = 5400" });
            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                return Program.Main(new[] { typeof(P004::Obtanix.ConversionClassLibrary).Assembly.Location, source, settings });
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(settings);
                output = writer.ToString();
            }
        }

        [Fact]
        public void HostConvertsASettingsFileWithThePlugIn()
        {
            // Only the analog input marker is present, so the group is Customer DVP Settings; the
            // output's final newline leaves an empty last entry after the split.
            Assert.Equal(0, RunHost("ProTech TPS Version-179", out string output));
            Assert.Equal(new[]
            {
                "Specification: ProTechTPS 5418-3630B Version-180",
                "Message: Converting from ProTech TPS Version-179 to 5418-3630 B.sid, settings group: Customer DVP Settings",
                "_AnalogInputParams._Mode=2",
                "_Speed._Limit=5400",
                ""
            }, output.Split(Environment.NewLine));
        }

        [Fact]
        public void HostRefusesASourceThePlugInDoesNotList()
        {
            Assert.Equal(1, RunHost("ProTechTPS 5418-6348A Version-56", out string output));
            Assert.EndsWith("Cannot convert from: ProTechTPS 5418-6348A Version-56" + Environment.NewLine, output);
        }
    }
}
