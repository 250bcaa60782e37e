using System;
using System.Collections.Generic;

using Obtanix.SettingsConversion;

namespace Obtanix
{
    /// <summary>
    /// This class must be called "ConversionClassLibrary".  Any constructs declared within this file may be named
    /// other than the class name.  However, this class must have the interface ISettingsConversionLibrary2.
    /// </summary>
    public class ConversionClassLibrary : ISettingsConversionLibrary2
    {
        /// <summary>
        /// The host reads this through Specification as the parameter set the output is written in.
        /// </summary>
        private const string TargetSpecification = "ProTechTPS 5418-6348B Version-57";
        private ProTechTPS54186348BVersion57Converter _ProTechTPS54186348BVersion57Converter;
        private string _sourceSidSpecification;
        private ISettingsAccess2 _settingsAccess;
        /// <summary>
        /// Maps each source SID specification this library accepts to the routine that converts it.
        /// Keys must be unique, because Add throws on a duplicate while the constructor runs.
        /// </summary>
        private Dictionary<string, Action<string, ISettingsAccess2, IUserMessages>> _conversionClasses = new Dictionary<string, Action<string, ISettingsAccess2, IUserMessages>>();

        /// <summary>
        /// Constructor for the ConversionClassLibrary.
        /// </summary>
        public ConversionClassLibrary()
        {
            // Every listed source version, across several part numbers, goes through the same
            // Version-57 converter. A new source version needs only a new entry here.
            _conversionClasses.Add("ProTechTPS 5418-6348A Version-56", ExecuteProTechTPS54186348BVersion57Converter);
            _conversionClasses.Add("ProTechTPS Dev for Voted Inputs version Version-55", ExecuteProTechTPS54186348BVersion57Converter);
            _conversionClasses.Add("ProTechTPS 5418-6348NEW Version-55", ExecuteProTechTPS54186348BVersion57Converter);
            _conversionClasses.Add("ProTechTPS Dev for Voted Inputs version Version-54", ExecuteProTechTPS54186348BVersion57Converter);
            _conversionClasses.Add("ProTechTPS 5418-6273A Version-185", ExecuteProTechTPS54186348BVersion57Converter);
            _conversionClasses.Add("ProTechTPS 5418-6273NEW Version-184", ExecuteProTechTPS54186348BVersion57Converter);
            _conversionClasses.Add("ProTech TPS Version-183", ExecuteProTechTPS54186348BVersion57Converter);
            _conversionClasses.Add("ProTechTPS 5418-3630C Version-182", ExecuteProTechTPS54186348BVersion57Converter);
            _conversionClasses.Add("ProTech TPS Version-181", ExecuteProTechTPS54186348BVersion57Converter);
            _conversionClasses.Add("ProTechTPS 5418-3630B Version-180", ExecuteProTechTPS54186348BVersion57Converter);
            _conversionClasses.Add("ProTech TPS Version-179", ExecuteProTechTPS54186348BVersion57Converter);
            _conversionClasses.Add("ProTechTPS 5418-3630A Version-178", ExecuteProTechTPS54186348BVersion57Converter);
            _conversionClasses.Add("ProTechTPS Version-177", ExecuteProTechTPS54186348BVersion57Converter);
            _conversionClasses.Add("ProTechTPS Version-175", ExecuteProTechTPS54186348BVersion57Converter);
        }

        /// <summary>
        /// The version of the parameter set that is output from the conversion.
        /// </summary>
        public string Specification { get { return TargetSpecification; } }

        /// <summary>
        /// Queries whether this conversion class library is capable of converting from the specified SID specification name and version number.
        /// </summary>
        public bool CanConvertFrom(string sidSpecification)
        {
            // The lookup is exact and case-sensitive, so a name that differs in spacing or case
            // reports false. A null name throws instead of returning false.
            return _conversionClasses.ContainsKey(sidSpecification);
        }

        /// <summary>
        /// This is the function that gets called by the host tool to perform the conversion.
        /// </summary>
        /// <param name="sidSpecification">This is the SID specification name of the source PSDF file.</param>
        /// <param name="settingsAccess">This class is the interface to add settings to the destination PSDF file.</param>
        /// <param name="userMessages">This class allows the conversion library to inform the user of anything they need to know.</param>
        public void Convert(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            // The host is expected to call CanConvertFrom first. An unlisted specification stops
            // the conversion with an exception rather than producing empty output.
            if (!_conversionClasses.ContainsKey(sidSpecification))
            {
                throw new Exception();
            }
            // Passes the source specification through so one routine can serve every key mapped to
            // it.
            _conversionClasses[sidSpecification](sidSpecification, settingsAccess, userMessages);
        }

        private void ExecuteProTechTPS54186348BVersion57Converter(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            // The converter is built on the first call and again whenever the specification or
            // settings access differs from the last one; a call with the same ones reuses it.
            if (_ProTechTPS54186348BVersion57Converter == null || _sourceSidSpecification != sidSpecification || _settingsAccess != settingsAccess)
            {
                _ProTechTPS54186348BVersion57Converter = new ProTechTPS54186348BVersion57Converter(sidSpecification, settingsAccess);
                _sourceSidSpecification = sidSpecification;
                _settingsAccess = settingsAccess;
            }
            _ProTechTPS54186348BVersion57Converter.Convert(userMessages);
        }
    }
}
