/*
 * Routes settings conversion from a fixed set of source specification strings to one target, the
 * string exposed by Specification. The constructor registers eleven source strings, each bound to
 * the same handler. Callers can ask CanConvertFrom first, then call Convert, which looks up the
 * handler for the given string and invokes it. The handler keeps one converter between calls and
 * rebuilds it only when the specification or settings access changes.
 */
using System;
using System.Collections.Generic;
using Obtanix.SettingsConversion;

namespace Obtanix
{
    public class ConversionClassLibrary : ISettingsConversionLibrary2
    {
        private const string TargetSpecification = "ProTechTPS 5418-6348NEW Version-55";

        /// <summary>
        /// Cached converter, paired with the two fields below that hold the specification and
        /// settings access it was built with.
        /// </summary>
        private ProTechTPS54186348NEWVersion55Converter _ProTechTPS54186348NEWVersion55Converter;
        private string _sourceSidSpecification;
        private ISettingsAccess2 _settingsAccess;

        /// <summary>
        /// Uses the default string comparer, so lookups are ordinal and case-sensitive; Add throws
        /// on a repeated key, so each source string can be registered once.
        /// </summary>
        private readonly Dictionary<string, Action<string, ISettingsAccess2, IUserMessages>> _conversionClasses = new Dictionary<string, Action<string, ISettingsAccess2, IUserMessages>>();
        
        public ConversionClassLibrary()
        {
            // Each key is a source specification this library accepts; every registered entry
            // points to the same handler.
            _conversionClasses.Add("ProTechTPS Dev for Voted Inputs version Version-54", ExecuteProTechTPS54186348NEWVersion55Converter);

            _conversionClasses.Add("ProTechTPS 5418-6273A Version-185", ExecuteProTechTPS54186348NEWVersion55Converter);
            _conversionClasses.Add("ProTechTPS 5418-6273NEW Version-184", ExecuteProTechTPS54186348NEWVersion55Converter);
            _conversionClasses.Add("ProTech TPS Version-183", ExecuteProTechTPS54186348NEWVersion55Converter);
            _conversionClasses.Add("ProTechTPS 5418-3630C Version-182", ExecuteProTechTPS54186348NEWVersion55Converter);
            _conversionClasses.Add("ProTech TPS Version-181", ExecuteProTechTPS54186348NEWVersion55Converter);
            _conversionClasses.Add("ProTechTPS 5418-3630B Version-180", ExecuteProTechTPS54186348NEWVersion55Converter);
            _conversionClasses.Add("ProTech TPS Version-179", ExecuteProTechTPS54186348NEWVersion55Converter);
            _conversionClasses.Add("ProTechTPS 5418-3630A Version-178", ExecuteProTechTPS54186348NEWVersion55Converter);
            _conversionClasses.Add("ProTechTPS Version-177", ExecuteProTechTPS54186348NEWVersion55Converter);
            _conversionClasses.Add("ProTechTPS Version-175", ExecuteProTechTPS54186348NEWVersion55Converter);
        }

        public string Specification
        {
            get
            {
                return TargetSpecification;
            }
        }

        public bool CanConvertFrom(string sidSpecification)
        {
            // A null specification makes ContainsKey throw rather than return false.
            return _conversionClasses.ContainsKey(sidSpecification);
        }

        public void Convert(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            // An unregistered specification throws an Exception with no message, so callers should
            // check CanConvertFrom first.
            if (!_conversionClasses.ContainsKey(sidSpecification))
            {
                throw new Exception();
            }
            _conversionClasses[sidSpecification].Invoke(sidSpecification, settingsAccess, userMessages);
        }

        /// <summary>
        /// The converter is built on the first call and again whenever the specification or
        /// settings access differs from the last one; a call with the same ones reuses it.
        /// </summary>
        private void ExecuteProTechTPS54186348NEWVersion55Converter(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            // Settings access is compared by reference, so an equal but separate instance still
            // forces a new converter.
            if (_ProTechTPS54186348NEWVersion55Converter == null || _sourceSidSpecification != sidSpecification || _settingsAccess != settingsAccess)
            {
                _ProTechTPS54186348NEWVersion55Converter = new ProTechTPS54186348NEWVersion55Converter(sidSpecification, settingsAccess);
                _sourceSidSpecification = sidSpecification;
                _settingsAccess = settingsAccess;
            }
            // The converter receives the current user messages on every call, even when it is
            // reused.
            _ProTechTPS54186348NEWVersion55Converter.Convert(userMessages);
        }
    }
}
