using Obtanix.SettingsConversion;
using Obtanix.SidAnalyzer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Obtanix
{
    // Conversion library that manages conversion of settings from certain source specifications to the code target specification.
    // Specification property returns the target specification of the settings. 
    // CanConvertFrom method can be used to test if the source specification provided as an input can be converted from..
    // Convert method is the primary conversion method that makes use of settingsAccess provided as an input to return the converted settings
    public class ConversionClassLibrary : ISettingsConversionLibrary2
    {
        // target specification of the conversion library (specification to which the settings need to be converted)
        private const string TargetSpecification = "ProTechTPS 5418-3630B Version-180";

        // the settings converter, with the source specification and settings access it was built for
        private ProTechTPS54183630BVersion180Converter _ProTechTPS54183630BVersion180Converter;
        private string _sourceSidSpecification;
        private ISettingsAccess2 _settingsAccess;


        // delegates with source specification to certain converter method
        private Dictionary<string, System.Action<string, ISettingsAccess2, IUserMessages>> _conversionClasses =
            new Dictionary<string, System.Action<string, ISettingsAccess2, IUserMessages>>();

        // Constructor
        public ConversionClassLibrary()
        {
            // Add the conversion method that each source specification need to go through
            _conversionClasses.Add("ProTech TPS Version-179", ExecuteProTechTPS54183630BVersion180Converter);
            // Every source specification maps to the same converter method; keys must be unique,
            // since Dictionary.Add throws on a duplicate and would fail construction.
            _conversionClasses.Add("ProTechTPS 5418-3630A Version-178", ExecuteProTechTPS54183630BVersion180Converter);
            _conversionClasses.Add("ProTechTPS Version-177", ExecuteProTechTPS54183630BVersion180Converter);
            _conversionClasses.Add("ProTechTPS Version-175", ExecuteProTechTPS54183630BVersion180Converter);
        }

        #region ISettingsConversionLibrary Members

        /// <summary>
        /// Specification for which this conversion is capable of doing
        /// </summary>
        public string Specification
        {
            get
            {
                return TargetSpecification;
            }
        }

        /// <summary>
        /// Can this library convert from the requested specification to the current library's specification?
        /// </summary>
        /// <param name="sidSpecification">sidSpecification to ask about.</param>
        /// <returns>True, library can convert this specification, false otherwise.</returns>
        public bool CanConvertFrom(string sidSpecification)
        {
            // Lookup is an exact, case-sensitive match on the specification text.
            return this._conversionClasses.ContainsKey(sidSpecification);
        }

        /// <summary>
        /// Converts the settings from the given source specification to the target specification.
        /// </summary>
        /// <param name="sidSpecification">specification to convert from</param>
        /// <param name="settingsAccess">settingsAccess object to pull original data from and set new values to</param>
        /// <param name="userMessages">Used to display messages to users due to warnings or errors with the conversion</param>
        public void Convert(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            if (!this._conversionClasses.ContainsKey(sidSpecification))
            {
                // An unlisted source specification is rejected before any settings are touched;
                // CanConvertFrom can be called first to avoid this.
                throw new Exception();
            }

            // The source specification is passed through so the converter can pick the matching
            // conversion lines from the rules file.
            this._conversionClasses[sidSpecification].Invoke(sidSpecification, settingsAccess, userMessages);
        }
        #endregion

        // calls the converter method for ProTechTPS54183630BVersion180Converter
        private void ExecuteProTechTPS54183630BVersion180Converter(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            if (_ProTechTPS54183630BVersion180Converter == null || _sourceSidSpecification != sidSpecification || _settingsAccess != settingsAccess)
            {
                // The converter is built on the first call and again whenever the source
                // specification or settings access differs from the last one; a call with the same
                // ones reuses it.
                _ProTechTPS54183630BVersion180Converter = new ProTechTPS54183630BVersion180Converter(sidSpecification, settingsAccess);
                _sourceSidSpecification = sidSpecification;
                _settingsAccess = settingsAccess;
            }

            this._ProTechTPS54183630BVersion180Converter.Convert(userMessages);
        }
    }

    public class ProTechTPS54183630BVersion180Converter : ISettingsConverter
    {
        // variables to hold source specification, access provided by the conversion manager and user message logging
        private readonly string _sourceSidSpecification;
        private readonly ISettingsAccess2 _settingsAccess;
        private IUserMessages _userMessages;


        // variable to hold the group in the source specification that need to be converted
        private string _settingsGroup = "No Groups";

        // constructor
        public ProTechTPS54183630BVersion180Converter(string sourceSidSpecification, ISettingsAccess2 settingsAccess)
        {
            _sourceSidSpecification = sourceSidSpecification;
            _settingsAccess = settingsAccess;

            // The handler is removed before it is added, so the process-wide AssemblyResolve event
            // holds it once however many converters are built.
            AppDomain.CurrentDomain.AssemblyResolve -= FindAssembly;
            AppDomain.CurrentDomain.AssemblyResolve += FindAssembly; // needed to resolve 9927-1684G.DLL into the conversion DLL at runtime.
        }

        public static Assembly FindAssembly(object sender, ResolveEventArgs args)
        {
            var name = new AssemblyName(args.Name).Name;
            // Only this one library name is handled; returning null for any other name lets other
            // resolve handlers or the default probing try instead.
            if (!string.Equals(name, "9927-1684G", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            // The library is looked for under the machine-wide common application data folder, not
            // next to the conversion DLL, so it is found regardless of where the host loads from.
            var assemblyPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                + "\\Obtanix\\ToolKit\\SettingsConversion\\9927-1684G.dll";
            // A missing file yields null rather than an exception, so the runtime reports the
            // ordinary load failure for the requested assembly.
            if (!File.Exists(assemblyPath))
            {
                return null;
            }
            return Assembly.LoadFrom(assemblyPath);
        }

        /// <summary>
        /// Converts the source settings using the conversion lines of the matching settings group.
        /// </summary>
        /// <param name="userMessages">Used to display messages to users due to warnings or errors with the conversion</param>
        public void Convert(IUserMessages userMessages)
        {
            // Kept in a field so the conversion manager created below reports to the caller's
            // message sink.
            _userMessages = userMessages;

            // The group is chosen by the first marker setting found, in this order; if a source
            // holds several markers, the earlier check wins.
            if (_settingsAccess.SourceSettingNames.Contains("_LATControlParms._Par1DivLXTFast_Q23"))
            {
                // if this setting exists, set settings group to Software update
                _settingsGroup = "Software update settings";
            }
            else if (_settingsAccess.SourceSettingNames.Contains("_AnalogInputParams._Mode"))
            {
                // Checked only when the software update marker is absent.
                _settingsGroup = "Customer DVP Settings";
            }
            else if (_settingsAccess.SourceSettingNames.Contains("_ValveTypeId._IdModuleVersion"))
            {
                // If none of the three marker settings is present, the group stays "No Groups" as
                // set in the field initializer.
                _settingsGroup = "DVP Valve Settings";
            }

            // Create file-based Converter data, uses file and group name to get all of the Conversion Line data
            var fileBasedConverter = new ConverterData("5418-3630 B.sid", _sourceSidSpecification, _settingsGroup);
            // Pass all of the necessary pieces to the conversion manager
            var conversion = new ConversionManager(fileBasedConverter, _settingsAccess, _userMessages);
            // Set up the conversion manager to use evaluation lines to convert the parameters
            conversion.ConvertParameters();
        }
    }

    // defines the structure of all the settings converterrs. Currently this is used by just one.
    public interface ISettingsConverter 
    {
        void Convert(IUserMessages userMessages);
    }
}
