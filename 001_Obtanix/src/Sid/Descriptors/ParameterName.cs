using System;

namespace Obtanix.Utility
{
    /// <summary>
    /// The name of a parameter, kept as given; callers double the dots of a name part themselves.
    /// </summary>
    [Serializable]
    public class ParameterName
    {
        private readonly string _name;

        public ParameterName(string name)
        {
            _name = name;
        }

        public string EscapedName
        {
            get { return _name; }
        }

        public override bool Equals(object obj)
        {
            ParameterName other = obj as ParameterName;
            return other != null && string.Equals(_name, other._name);
        }

        public override int GetHashCode()
        {
            return _name == null ? 0 : _name.GetHashCode();
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
