/*
 * Converts one source's settings: it picks a settings group label by looking for marker setting
 * names in the source, then hands the work to a conversion manager. Construction also hooks the
 * app domain's assembly resolution, so one named engine assembly can load from a fixed path under
 * the common application data folder. Convert may run repeatedly on one instance, recording the
 * message sink and building a fresh manager each time.
 */
using System;
using System.Linq;

namespace Obtanix
{
    public interface ISettingsConverter
    {
        void Convert(SettingsConversion.IUserMessages userMessages);
    }

    public class ProTechTPS54186273NEWVersion184Converter : ISettingsConverter
    {
        readonly SettingsConversion.ISettingsAccess2 _settingsAccess;
        readonly string _sourceSidSpecification;
        /// <summary>
        /// Set on every Convert call rather than in the constructor, so each run reports to the
        /// sink passed in for that run.
        /// </summary>
        SettingsConversion.IUserMessages _userMessages;
        /// <summary>
        /// Default label when no marker name is found. It is not reset between calls, so on a
        /// reused instance an earlier label stays if no marker matches.
        /// </summary>
        string _settingsGroup = "No Groups";


        public ProTechTPS54186273NEWVersion184Converter(string sourceSidSpecification, SettingsConversion.ISettingsAccess2 settingsAccess)
        {
            _sourceSidSpecification = sourceSidSpecification;
            _settingsAccess = settingsAccess;
            // The handler is removed before it is added, so the app domain holds it once however
            // many converters are built.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(FindAssembly);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(FindAssembly);
        }

        /// <summary>
        /// An engine assembly the runtime fails to resolve gets the shared engine file; any other
        /// name gets null. If the file is absent, it returns null and resolution fails as usual.
        /// </summary>
        public static System.Reflection.Assembly FindAssembly(object sender, ResolveEventArgs args)
        {
            // Only the simple name is compared, so the version, culture and key parts of the
            // requested full name play no part.
            var targetAssemblyName = new System.Reflection.AssemblyName(args.Name).Name;
            if (!string.Equals(targetAssemblyName, "9927-1684G", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            string targetAssemblyPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Obtanix\ToolKit\SettingsConversion\9927-1684G.dll";

            if (!System.IO.File.Exists(targetAssemblyPath))
            {
                return null;
            }

            return System.Reflection.Assembly.LoadFrom(targetAssemblyPath);
        }


        public void Convert(SettingsConversion.IUserMessages userMessages)
        {
            _userMessages = userMessages;

            // The tests run in this order and stop at the first match, so a source holding several
            // markers gets the earliest label.
            if (_settingsAccess.SourceSettingNames.Contains("_LATControlParms._Par1DivLXTFast_Q23")) _settingsGroup = "Software update settings";
            else if (_settingsAccess.SourceSettingNames.Contains("_AnalogInputParams._Mode")) _settingsGroup = "Customer DVP Settings";
            else if (_settingsAccess.SourceSettingNames.Contains("_ValveTypeId._IdModuleVersion")) _settingsGroup = "DVP Valve Settings";

            // Bundles the target file name, the source specification and the chosen group label
            // for the manager.
            Obtanix.SidAnalyzer.ConverterData currentParameterSet = new Obtanix.SidAnalyzer.ConverterData("5418-6273 NEW.sid", _sourceSidSpecification, _settingsGroup);
            Obtanix.SidAnalyzer.ConversionManager conversionManager = new Obtanix.SidAnalyzer.ConversionManager(currentParameterSet, _settingsAccess, _userMessages);
            // All parameter conversion happens inside this call; Convert does nothing after it.
            conversionManager.ConvertParameters();
        }
    }
}
