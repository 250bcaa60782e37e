namespace Obtanix.Sid
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The formatter requires this attribute as well as ISerializable.
    /// </summary>
    [System.Serializable]
    public class SidDescription : ISerializable
    {
        private string _sidSpecification = string.Empty;
        private string _appDescription = string.Empty;

        /// <summary>
        /// Initializes a new instance of the SidDescription class with specified sid and user description.
        /// </summary>
        /// <param name="sidSpecification">
        /// SID
        /// </param>
        /// <param name="appDescription">
        /// user readable description
        /// </param>
        public SidDescription(string sidSpecification, string appDescription)
        {
            _sidSpecification = sidSpecification;
            _appDescription = appDescription;
        }

        /// <summary>
        /// Method required by ISerializable to create a memento of the object.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names must match the ones read in the deserialization constructor;
            // renaming either side stops saved data from being restored.
            info.AddValue("_sidSpecification", _sidSpecification);
            info.AddValue("_appDescription", _appDescription);
        }

        /// <summary>
        /// Saved constructor, called on deserialization. Required by ISerializable.
        /// </summary>
        public SidDescription(SerializationInfo info, StreamingContext context)
        {
            // GetValue throws if a key is absent from the stream, so both keys must have been
            // written.
            _sidSpecification = (string)info.GetValue("_sidSpecification", typeof(string));
            _appDescription = (string)info.GetValue("_appDescription", typeof(string));
        }

        /// <summary>
        /// get and set the SID
        /// </summary>
        public string SidSpecification
        {
            get { return _sidSpecification; }
            set { _sidSpecification = value; }
        }

        /// <summary>
        /// get and set the user readable descripiton
        /// </summary>
        public string ApplicationDescription
        {
            get { return _appDescription; }
            set { _appDescription = value; }
        }

        /// <summary>
        /// Implementing Equals method here for proper diff computation
        /// This will override the Object.Equals method
        /// 
        ///      ** Note ** 
        /// 
        /// If you implement this method, is it strongly recommended 
        /// that you override the Object.GetHashCode method as well.  
        /// 
        /// This will ensure that the two objects have the same hash code
        /// </summary>
        /// <returns>
        /// true if equal, false otherwise.
        /// </returns>
        public override bool Equals(object other)
        {
            // The as cast yields null for null or any non-SidDescription argument, and such
            // arguments compare unequal.
            SidDescription otherItem = other as SidDescription;

            // Is otherItem null?
            if (otherItem == null) return false;

            // It's not null, compare member by member
            return (   string.Equals(this.SidSpecification, otherItem.SidSpecification)
                    && string.Equals(this.ApplicationDescription, otherItem.ApplicationDescription));
        }


        public override int GetHashCode()
        {
            unchecked
            {
                // Combines both fields so that instances equal under Equals get equal hashes;
                // unchecked lets the multiply wrap on overflow instead of throwing. With both
                // fields null the result is 17 * 31 * 31 = 16337.
                int hash = 17;
                hash = hash * 31 + (_sidSpecification == null ? 0 : _sidSpecification.GetHashCode());
                hash = hash * 31 + (_appDescription == null ? 0 : _appDescription.GetHashCode());
                return hash;
            }
        }
    }
}
