/*
 * Holds all four plug-in libraries to the same expectations: which sources each lists, that
 * conversion reaches the engine with the right SID file and settings group, that a reused library
 * follows each call's own source and settings, and how the engine file is resolved. The test class
 * implements both host interfaces itself, so a test passes this as settings access and message
 * sink and then inspects its own dictionaries and message list.
 */
extern alias P002;
extern alias P003;
extern alias P004;
extern alias P005;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Obtanix.SettingsConversion;
using Xunit;

namespace Obtanix.PlugIn.Tests
{
    public class PlugInTests : ISettingsAccess2, IUserMessages
    {
        // Every source that any plug-in lists, oldest last; each plug-in takes a tail of this list.
        private static readonly string[] Sources =
        {
            "ProTechTPS 5418-6348A Version-56",
            "ProTechTPS Dev for Voted Inputs version Version-55",
            "ProTechTPS 5418-6348NEW Version-55",
            "ProTechTPS Dev for Voted Inputs version Version-54",
            "ProTechTPS 5418-6273A Version-185",
            "ProTechTPS 5418-6273NEW Version-184",
            "ProTech TPS Version-183",
            "ProTechTPS 5418-3630C Version-182",
            "ProTech TPS Version-181",
            "ProTechTPS 5418-3630B Version-180",
            "ProTech TPS Version-179",
            "ProTechTPS 5418-3630A Version-178",
            "ProTechTPS Version-177",
            "ProTechTPS Version-175"
        };

        /// <summary>
        /// Each row gives a plug-in, its target, the SID file its converter passes on, and how many
        /// entries at the end of Sources it lists; for 004 that is the last four, Version-179 down
        /// to Version-175.
        /// </summary>
        public static TheoryData<string, string, string, int> PlugIns = new TheoryData<string, string, string, int>
        {
            { "002", "ProTechTPS 5418-6348B Version-57", "5418-6348 rev B.sid", 14 },
            { "003", "ProTechTPS 5418-6273NEW Version-184", "5418-6273 NEW.sid", 8 },
            { "004", "ProTechTPS 5418-3630B Version-180", "5418-3630 B.sid", 4 },
            { "005", "ProTechTPS 5418-6348NEW Version-55", "5418-6348 rev NEW.sid", 11 }
        };

        /// <summary>
        /// Returns a fresh library on every call, so a test that needs one instance across calls
        /// keeps the returned object.
        /// </summary>
        private static ISettingsConversionLibrary2 Library(string plugIn)
        {
            switch (plugIn)
            {
                case "002": return new P002::Obtanix.ConversionClassLibrary();
                case "003": return new P003::Obtanix.ConversionClassLibrary();
                case "004": return new P004::Obtanix.ConversionClassLibrary();
                default: return new P005::Obtanix.ConversionClassLibrary();
            }
        }

        /// <summary>
        /// Not readonly, because a test replaces the whole dictionary before converting.
        /// </summary>
        private Dictionary<string, string> _sourceSettings = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _targetSettings = new Dictionary<string, string>();
        private readonly List<string> _messages = new List<string>();

        ICollection<string> ISettingsAccess2.SourceSettingNames => _sourceSettings.Keys;
        string ISettingsAccess2.GetSourceValue(string name) => _sourceSettings[name];
        void ISettingsAccess2.SetTargetValue(string name, string value) => _targetSettings[name] = value;
        void IUserMessages.Add(string message) => _messages.Add(message);

        [Theory]
        [MemberData(nameof(PlugIns))]
        public void AnswersItsTargetAndListedSources(string plugIn, string target, string sidFile, int sourceCount)
        {
            ISettingsConversionLibrary2 library = Library(plugIn);

            Assert.Equal(target, library.Specification);
            for (int index = 0; index < Sources.Length; index++)
            {
                // Only indexes from Sources.Length - sourceCount on are listed: for 004, 14 - 4 =
                // 10, so entries 10 through 13 answer true and all earlier ones false.
                Assert.Equal(index >= Sources.Length - sourceCount, library.CanConvertFrom(Sources[index]));
            }
            // The lookup is case-sensitive, so a lowercase 'version' spelling of a listed source
            // is refused.
            Assert.False(library.CanConvertFrom("ProTech TPS version-179"));
            // A library does not list its own target as a source.
            Assert.False(library.CanConvertFrom(target));
        }

        [Theory]
        [MemberData(nameof(PlugIns))]
        public void ConvertsEachListedSourceAgainstItsTargetSidFile(string plugIn, string target, string sidFile, int sourceCount)
        {
            // Only the valve marker is present, so every conversion should report the DVP Valve
            // Settings group.
            _sourceSettings = new Dictionary<string, string> { { "_ValveTypeId._IdModuleVersion", "7" }, { "_Speed._Limit", "5400" } };

            foreach (string source in Sources.Skip(Sources.Length - sourceCount))
            {
                Library(plugIn).Convert(source, this, this);
                Assert.Equal($"Converting from {source} to {sidFile}, settings group: DVP Valve Settings", _messages.Last());
            }
            Assert.Equal(sourceCount, _messages.Count);
            // The engine copies each source value unchanged, so the target settings end up equal
            // to the source.
            Assert.Equal(_sourceSettings, _targetSettings);
            // Converting from the target throws because it is not listed, and the unchanged
            // message count shows it failed before reaching the engine.
            Assert.ThrowsAny<Exception>(() => Library(plugIn).Convert(target, this, this));
            Assert.Equal(sourceCount, _messages.Count);
        }

        [Theory]
        [InlineData("002", "5418-6348 rev B.sid")]
        [InlineData("003", "5418-6273 NEW.sid")]
        [InlineData("004", "5418-3630 B.sid")]
        [InlineData("005", "5418-6348 rev NEW.sid")]
        public void ALibraryConvertsEachCallsOwnSourceAndSettings(string plugIn, string sidFile)
        {
            ISettingsConversionLibrary2 library = Library(plugIn);
            // A second test object serves as a separate settings access, so the second call
            // differs in both source specification and settings.
            var second = new PlugInTests();
            _sourceSettings["_ValveTypeId._IdModuleVersion"] = "7";
            second._sourceSettings["_AnalogInputParams._Mode"] = "2";

            library.Convert("ProTechTPS Version-175", this, this);
            library.Convert("ProTechTPS Version-177", second, this);

            // The message names the second call's source and the group from second's marker, so
            // the library built a new converter instead of reusing the first one.
            Assert.Equal($"Converting from ProTechTPS Version-177 to {sidFile}, settings group: Customer DVP Settings", _messages.Last());
            Assert.Equal(second._sourceSettings, second._targetSettings);
        }

        [Theory]
        [InlineData("_LATControlParms._Par1DivLXTFast_Q23 _AnalogInputParams._Mode _ValveTypeId._IdModuleVersion", "Software update settings")]
        [InlineData("_ValveTypeId._IdModuleVersion _AnalogInputParams._Mode", "Customer DVP Settings")]
        [InlineData("_ValveTypeId._IdModuleVersion", "DVP Valve Settings")]
        [InlineData("_Speed._Limit", "No Groups")]
        public void TheFirstMarkerSettingPresentPicksTheGroup(string settings, string group)
        {
            foreach (string name in settings.Split(' '))
            {
                _sourceSettings[name] = "1";
            }

            // Version-175 is the last entry of Sources, so every plug-in lists it and the same
            // group rule is checked for all four.
            foreach (string plugIn in new[] { "002", "003", "004", "005" })
            {
                Library(plugIn).Convert("ProTechTPS Version-175", this, this);
                Assert.EndsWith("settings group: " + group, _messages.Last());
            }
        }

        [Fact]
        public void FindAssemblyAnswersTheEngineFileFromTheCommonApplicationDataFolder()
        {
            // The same path each FindAssembly builds; the first assertion below needs no file
            // there when the test starts.
            string enginePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Obtanix\\ToolKit\\SettingsConversion\\9927-1684G.dll";
            var findAssembly = new Func<object, ResolveEventArgs, Assembly>[]
            {
                P002::Obtanix.ProTechTPS54186348BVersion57Converter.FindAssembly,
                P003::Obtanix.ProTechTPS54186273NEWVersion184Converter.FindAssembly,
                P004::Obtanix.ProTechTPS54183630BVersion180Converter.FindAssembly,
                P005::Obtanix.ProTechTPS54186348NEWVersion55Converter.FindAssembly
            };
            // A full display name; FindAssembly compares only the simple name, so the version and
            // key parts do not matter.
            var engine = new ResolveEventArgs("9927-1684G, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");

            Assert.All(findAssembly, find => Assert.Null(find(null, engine)));
            // A copy from the test output folder lets each resolver load and return it.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "9927-1684G.dll"), enginePath);
            try
            {
                Assert.All(findAssembly, find => Assert.Equal("9927-1684G", find(null, engine).GetName().Name));
                // Any other simple name is declined with null.
                Assert.All(findAssembly, find => Assert.Null(find(null, new ResolveEventArgs("Other"))));
            }
            finally
            {
                File.Delete(enginePath);
            }
        }
    }
}
