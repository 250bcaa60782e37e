using System;

namespace Obtanix.Sid
{
    /// <summary>
    /// Identifies the application that a SID file describes. The empty identifier counts as
    /// missing.
    /// </summary>
    public class ApplicationIdentifier
    {
        private readonly string _identifier;

        public ApplicationIdentifier() : this(string.Empty)
        {
        }

        private ApplicationIdentifier(string identifier)
        {
            _identifier = identifier;
        }

        /// <summary>
        /// The identifier as the SID file gives it, less the extension when it ends with one.
        /// </summary>
        public static ApplicationIdentifier CreateFromSidFile(string identifier, string extension)
        {
            if (identifier.EndsWith(extension, StringComparison.Ordinal))
            {
                identifier = identifier.Substring(0, identifier.Length - extension.Length);
            }
            return new ApplicationIdentifier(identifier);
        }

        public override bool Equals(object obj)
        {
            ApplicationIdentifier other = obj as ApplicationIdentifier;
            return other != null && _identifier.Equals(other._identifier);
        }

        public override int GetHashCode()
        {
            return _identifier.GetHashCode();
        }

        public override string ToString()
        {
            return _identifier;
        }
    }
}
