// Stand-in for the settings conversion host program: it loads one plug-in DLL, asks it about a
// source specification and converts a plain-text settings file (one name=value a line) with it.
// It does the host's part of a conversion and no more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Obtanix.SettingsConversion;

namespace Obtanix.SettingsConversionHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: SettingsConversionHost <plug-in dll> \"<source specification>\" <settings file>");
                return 2;
            }
            Assembly plugIn = Assembly.LoadFrom(Path.GetFullPath(args[0]));
            var library = (ISettingsConversionLibrary2)Activator.CreateInstance(plugIn.GetType("Obtanix.ConversionClassLibrary", true));
            Console.WriteLine("Specification: " + library.Specification);
            if (!library.CanConvertFrom(args[1]))
            {
                Console.WriteLine("Cannot convert from: " + args[1]);
                return 1;
            }
            var settings = new SettingsFile(args[2]);
            library.Convert(args[1], settings, new ConsoleMessages());
            foreach (KeyValuePair<string, string> setting in settings.TargetSettings)
            {
                Console.WriteLine(setting.Key + "=" + setting.Value);
            }
            return 0;
        }
    }

    /// <summary>
    /// The source settings read from the file, and the target settings that the conversion sets.
    /// </summary>
    public class SettingsFile : ISettingsAccess2
    {
        private readonly Dictionary<string, string> _sourceSettings = new Dictionary<string, string>();

        public SettingsFile(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                {
                    _sourceSettings[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }
        }

        public SortedDictionary<string, string> TargetSettings { get; } = new SortedDictionary<string, string>();

        public ICollection<string> SourceSettingNames
        {
            get { return _sourceSettings.Keys; }
        }

        public string GetSourceValue(string name)
        {
            return _sourceSettings[name];
        }

        public void SetTargetValue(string name, string value)
        {
            TargetSettings[name] = value;
        }
    }

    public class ConsoleMessages : IUserMessages
    {
        public void Add(string message)
        {
            Console.WriteLine("Message: " + message);
        }
    }
}
