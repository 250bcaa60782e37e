using System;
using System.Linq;
using System.Reflection;
using Obtanix.SettingsConversion;
using Obtanix.SidAnalyzer;

namespace Obtanix
{
    public class ProTechTPS54186348NEWVersion55Converter : ISettingsConverter
    {
        private readonly string _sourceSidSpecification;
        private readonly ISettingsAccess2 _settingsAccess;
        private IUserMessages _userMessages;
        private string _settingsGroup = "No Groups";

        public ProTechTPS54186348NEWVersion55Converter(string sourceSidSpecification, ISettingsAccess2 settingsAccess)
        {
            _sourceSidSpecification = sourceSidSpecification;
            _settingsAccess = settingsAccess;
            // The handler is removed before it is added, so the process-wide resolve event holds
            // it once however many converters are built.
            AppDomain.CurrentDomain.AssemblyResolve -= FindAssembly;
            AppDomain.CurrentDomain.AssemblyResolve += FindAssembly;
        }

        /// <summary>
        /// Answers a failed load of the engine assembly with the engine file, and any other name
        /// with null. Returning null lets the runtime report the load failure as usual.
        /// </summary>
        public static Assembly FindAssembly(object sender, ResolveEventArgs args)
        {
            String name = new AssemblyName(args.Name).Name;
            if (!string.Equals(name, "9927-1684G", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            String targetPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                "\\Obtanix\\ToolKit\\SettingsConversion\\9927-1684G.dll";

            if (!System.IO.File.Exists(targetPath))
            {
                return null;
            }

            return Assembly.LoadFrom(targetPath);
        }

        public void Convert(IUserMessages userMessages)
        {
            // Marker checks run in order and the first match wins. A file with none of the markers
            // keeps "No Groups".
            _userMessages = userMessages;

            // Specify the settings group based on an indicator settings.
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

            // Source specification and group select which mapping is applied to the target
            // definition file.
            var converterData = new ConverterData("5418-6348 rev NEW.sid", _sourceSidSpecification, _settingsGroup);

            var conversionManager = new ConversionManager(converterData, _settingsAccess, _userMessages);

            conversionManager.ConvertParameters();
        }
    }
}
