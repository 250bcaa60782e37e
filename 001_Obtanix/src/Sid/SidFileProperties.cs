/*
 * Holds five settable values, an ApplicationIdentifier plus specification, description, location
 * and file-name strings, each stored and returned unchanged by its property.
 */
namespace Obtanix.Sid
{
    public class SidFileProperties
    {
        private ApplicationIdentifier _identifier;
        private string _specification;
        private string _description;
        private string _location;
        private string _fileName;

        /// <summary>
        /// The constructor assigns nothing, so each property holds its type's default value, null
        /// for the strings, until a caller sets it.
        /// </summary>
        public SidFileProperties()
        {
            ;
        }

        public ApplicationIdentifier Identifier
        {
            get
            {
                return _identifier;
            }
            // Setters store any value, including null or empty strings, without checking or
            // changing it.
            set
            {
                _identifier = value;
            }
        }

        public string Specification
        {
            get
            {
                return _specification;
            }
            set
            {
                _specification = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public string Location
        {
            get
            {
                return _location;
            }
            set
            {
                _location = value;
            }
        }

        /// <summary>
        /// FileName is stored separately from Location, and nothing here combines the two into a
        /// path.
        /// </summary>
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }
    }
}
