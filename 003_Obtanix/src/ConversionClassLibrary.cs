/*
 * Maps a fixed set of source specification strings to a conversion action and reports one target
 * specification to the settings conversion host. A caller checks a source with CanConvertFrom,
 * then calls Convert, which looks up the entry and invokes it with the same settings access and
 * message objects. Every registered source routes to the same handler. That handler keeps one
 * converter in fields and reuses it across calls with matching inputs.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Obtanix
{
    public class ConversionClassLibrary : SettingsConversion.ISettingsConversionLibrary2
    {
        /// <summary>
        /// The only specification this library produces, returned by Specification whatever the
        /// source was.
        /// </summary>
        private const string TargetSpecification = "ProTechTPS 5418-6273NEW Version-184";

        /// <summary>
        /// Cached converter. The next two fields hold the specification and settings access it was
        /// built with, and the handler compares against them to decide whether to reuse it.
        /// </summary>
        private ProTechTPS54186273NEWVersion184Converter _ProTechTPS54186273NEWVersion184Converter;
        private string _sourceSidSpecification;
        private SettingsConversion.ISettingsAccess2 _settingsAccess;

        /// <summary>
        /// Keys are exact source strings under the default case-sensitive comparer, so a source
        /// differing only in spacing or case is not accepted.
        /// </summary>
        private Dictionary<string, Action<string, SettingsConversion.ISettingsAccess2, SettingsConversion.IUserMessages>>
            _conversionClasses = new Dictionary<string, Action<string, SettingsConversion.ISettingsAccess2, SettingsConversion.IUserMessages>>();

        /// <summary>
        /// Registers each accepted source. Add throws on a repeated key, so every string here must
        /// be distinct; supporting another source means one more entry pointing at the handler.
        /// </summary>
        public ConversionClassLibrary()
        {
            _conversionClasses.Add("ProTech TPS Version-183", ExecuteProTechTPS54186273NEWVersion184Converter);
            _conversionClasses.Add("ProTechTPS 5418-3630C Version-182", ExecuteProTechTPS54186273NEWVersion184Converter);
            _conversionClasses.Add("ProTech TPS Version-181", ExecuteProTechTPS54186273NEWVersion184Converter);
            _conversionClasses.Add("ProTechTPS 5418-3630B Version-180", ExecuteProTechTPS54186273NEWVersion184Converter);
            _conversionClasses.Add("ProTech TPS Version-179", ExecuteProTechTPS54186273NEWVersion184Converter);
            _conversionClasses.Add("ProTechTPS 5418-3630A Version-178", ExecuteProTechTPS54186273NEWVersion184Converter);
            _conversionClasses.Add("ProTechTPS Version-177", ExecuteProTechTPS54186273NEWVersion184Converter);
            _conversionClasses.Add("ProTechTPS Version-175", ExecuteProTechTPS54186273NEWVersion184Converter);
        }

        #region ISettingsConversionLibrary2 members

        public string Specification
        {
            get { return TargetSpecification; }
        }

        /// <summary>
        /// True only for an exact key match; a null argument makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public bool CanConvertFrom(string sidSpecification)
        {
            return _conversionClasses.ContainsKey(sidSpecification);
        }

        public void Convert(string sidSpecification, SettingsConversion.ISettingsAccess2 settingsAccess, SettingsConversion.IUserMessages userMessages)
        {
            // Repeats the CanConvertFrom test, so an unsupported source fails with a bare
            // Exception before any converter is built.
            if (!_conversionClasses.ContainsKey(sidSpecification))
            {
                throw new Exception();
            }

            // The source string is passed on because the shared handler uses it to build and cache
            // the converter.
            _conversionClasses[sidSpecification].Invoke(sidSpecification, settingsAccess, userMessages);
        }


        #endregion ISettingsConversionLibrary2 members


        /// <summary>
        /// The converter is created on the first call and again whenever the specification or
        /// settings access differs from the last one; a call with the same ones reuses it.
        /// </summary>
        private void ExecuteProTechTPS54186273NEWVersion184Converter(string sidSpecification, SettingsConversion.ISettingsAccess2 settingsAccess, SettingsConversion.IUserMessages userMessages)
        {
            if (_ProTechTPS54186273NEWVersion184Converter == null || _sourceSidSpecification != sidSpecification || _settingsAccess != settingsAccess)
            {
                _ProTechTPS54186273NEWVersion184Converter = new ProTechTPS54186273NEWVersion184Converter(sidSpecification, settingsAccess);
                _sourceSidSpecification = sidSpecification;
                _settingsAccess = settingsAccess;
            }

            _ProTechTPS54186273NEWVersion184Converter.Convert(userMessages);
        }

    }
}
