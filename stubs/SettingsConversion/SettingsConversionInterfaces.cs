// Stand-in for the settings conversion host's own interfaces. The real host program hands a
// plug-in its ISettingsAccess2 and IUserMessages; only the members that the plug-ins and the
// engine stand-in call are here.
using System.Collections.Generic;

namespace Obtanix.SettingsConversion
{
    /// <summary>
    /// What the host asks of a plug-in's ConversionClassLibrary.
    /// </summary>
    public interface ISettingsConversionLibrary2
    {
        string Specification { get; }

        bool CanConvertFrom(string sidSpecification);

        void Convert(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages);
    }

    /// <summary>
    /// The source settings and the target settings of one conversion.
    /// </summary>
    public interface ISettingsAccess2
    {
        ICollection<string> SourceSettingNames { get; }

        string GetSourceValue(string name);

        void SetTargetValue(string name, string value);
    }

    /// <summary>
    /// Tells the user what the conversion did.
    /// </summary>
    public interface IUserMessages
    {
        void Add(string message);
    }
}
