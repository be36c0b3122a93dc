using System;
using System.Xml.Serialization;
using System.IO;

namespace BrameVan.Portable.Serialization
{
    /// <summary>
    /// This class has methods for serializing any object as a file, and deserializing that file to object once again
    /// </summary>
    public abstract class SerializationUtils
    {
        public abstract object DeserializeXML(string FileName, System.Type TypeObj);
        public abstract object DeserializeXML(System.IO.Stream StreamObj, System.Type TypeObj);
        public abstract bool SerializeAsXML(string FileName, System.Type TypeObj, object ObjectToSave);
        public abstract string SerializeAsXML(System.Type TypeObj, object ObjectToSave);
        public abstract void SaveConnectionProperties();
        public abstract void Serialize(object ObjectToSave, String FileName);
        public abstract object Deserialize(String FileName);

        /// <summary>
        /// A single shared instance, set by whichever concrete subclass the host registers. It
        /// stays null until that assignment is made.
        /// </summary>
        public static SerializationUtils Instance { get; set; }

        /// <summary>
        /// Protected, so only subclasses can create an instance.
        /// </summary>
        protected SerializationUtils()
        {

        }
    }
}
