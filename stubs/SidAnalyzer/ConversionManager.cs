// Stand-in for the host's shared conversion engine, which the plug-ins load at run time from
// 9927-1684G.dll. It does not read SID files or conversion lines: it reports what the converter
// chose and copies each source setting to the target unchanged.
using Obtanix.SettingsConversion;

namespace Obtanix.SidAnalyzer
{
    /// <summary>
    /// The target SID file, the source specification and the settings group of one conversion.
    /// </summary>
    public class ConverterData
    {
        public ConverterData(string sidFileName, string sourceSidSpecification, string settingsGroup)
        {
            SidFileName = sidFileName;
            SourceSidSpecification = sourceSidSpecification;
            SettingsGroup = settingsGroup;
        }

        public string SidFileName { get; }
        public string SourceSidSpecification { get; }
        public string SettingsGroup { get; }
    }

    public class ConversionManager
    {
        private readonly ConverterData _converterData;
        private readonly ISettingsAccess2 _settingsAccess;
        private readonly IUserMessages _userMessages;

        public ConversionManager(ConverterData converterData, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            _converterData = converterData;
            _settingsAccess = settingsAccess;
            _userMessages = userMessages;
        }

        public void ConvertParameters()
        {
            _userMessages.Add(string.Format("Converting from {0} to {1}, settings group: {2}",
                _converterData.SourceSidSpecification, _converterData.SidFileName, _converterData.SettingsGroup));
            foreach (string name in _settingsAccess.SourceSettingNames)
            {
                _settingsAccess.SetTargetValue(name, _settingsAccess.GetSourceValue(name));
            }
        }
    }
}
