using System;
using System.IO;
using System.Reflection;
using Obtanix.SettingsConversion;
using Obtanix.SidAnalyzer;

namespace Obtanix
{
    /// <summary>
    /// Converter class for ProTechTPS, version 5418-6348, revision B, version 57.
    /// This class is the converter for conversion to ProTech.
    /// It is based on the 5418-6348 rev B.sid file.
    /// </summary>
    public class ProTechTPS54186348BVersion57Converter : ISettingsConverter
    {
        private readonly string _sourceSidSpecification;
        private readonly ISettingsAccess2 _settingsAccess;
        private IUserMessages _userMessages;
        /// <summary>
        /// This stays the group name used when none of the marker settings below are present in the
        /// source.
        /// </summary>
        private string _settingsGroup = "No Groups";

        /// <summary>
        /// Constructor for the ProTechTPS 5418-6348B Version 57 Converter
        /// </summary>
        public ProTechTPS54186348BVersion57Converter(string sourceSidSpecification, ISettingsAccess2 settingsAccess)
        {
            _sourceSidSpecification = sourceSidSpecification;
            _settingsAccess = settingsAccess;
            // The handler is removed before it is added, so the process-wide resolve event holds
            // it once however many converters are built.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(FindAssembly);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(FindAssembly);
        }


        public static Assembly FindAssembly(object sender, ResolveEventArgs args)
        {
            var assemblyName = new AssemblyName(args.Name).Name;
            // Only the engine's name is answered, with this one file under the common application
            // data folder; any other name gets null.
            if (!string.Equals(assemblyName, "9927-1684G", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            var assemblyPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                               "\\Obtanix\\ToolKit\\SettingsConversion\\9927-1684G.dll";
            // Returning null lets the runtime report the load failure normally when the file is
            // absent.
            if (!File.Exists(assemblyPath))
            {
                return null;
            }
            else
            {
                return Assembly.LoadFrom(assemblyPath);
            }
        }

        /// <summary>
        /// This is the function being called by ConversionClassLibrary to do the actual conversion.
        /// </summary>
        /// <param name="userMessages">This is a class allowing the conversion function to inform the user anything they need to know.</param>
        public void Convert(IUserMessages userMessages)
        {
            _userMessages = userMessages;

            // The checks run in order and the first marker found wins. A source holding several
            // markers gets the earliest group.
            if (_settingsAccess.SourceSettingNames.Contains("_LATControlParms._Par1DivLXTFast_Q23"))
            {
                _settingsGroup = "Software update settings";
            }
            else if (_settingsAccess.SourceSettingNames.Contains("_AnalogInputParams._Mode"))
            {
                _settingsGroup = "Customer DVP Settings";
            }
            else if (_settingsAccess.SourceSettingNames.Contains("_ValveTypeId._IdModuleVersion"))
            {
                _settingsGroup = "DVP Valve Settings";
            }

            // The target layout is always the rev B SID file, whatever the source version.
            var data = new ConverterData("5418-6348 rev B.sid", _sourceSidSpecification, _settingsGroup);
            var manager = new ConversionManager(data, _settingsAccess, _userMessages);
            manager.ConvertParameters();
        }
    }
}
