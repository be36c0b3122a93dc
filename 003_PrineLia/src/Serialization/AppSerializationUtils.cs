/*
 * Provides the program's serializer in two forms: XmlSerializer for one typed object to a file or
 * a string, and BinaryFormatter for whole object graphs to a file. The file overload of
 * DeserializeXML opens the file read-only and hands the stream to the stream overload, so both
 * read paths parse the same way. Every write uses FileMode.Create, which replaces an existing
 * file's contents. Of the file writes, only SerializeAsXML creates a missing folder first.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Serialization;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Serialization;

namespace PrineLia.Serialization
{
    /// <summary>
    /// The program's serializer, installed as SerializationUtils.Instance by
    /// DealingPageControl.Initialize: XML for configuration, options and layouts, binary for the
    /// blotter files (TradeHistoryHelper).
    /// </summary>
    public class AppSerializationUtils : SerializationUtils
    {
        public override object DeserializeXML(string FileName, Type TypeObj)
        {
            // FileShare.Read lets other readers keep the file open while it is parsed. A missing
            // file throws to the caller.
            using (FileStream stream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return DeserializeXML(stream, TypeObj);
            }
        }

        public override object DeserializeXML(Stream StreamObj, Type TypeObj)
        {
            // A new XmlSerializer is built for the given type on each call, and the caller casts
            // the returned object to that type.
            return new XmlSerializer(TypeObj).Deserialize(StreamObj);
        }

        public override bool SerializeAsXML(string FileName, Type TypeObj, object ObjectToSave)
        {
            string directory = Path.GetDirectoryName(FileName);
            // A bare file name has no directory part, so nothing is created and the file goes to
            // the working folder.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            using (FileStream stream = new FileStream(FileName, FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(TypeObj).Serialize(stream, ObjectToSave);
            }
            // The result is true whenever nothing threw, because failures reach the caller as
            // exceptions rather than as false.
            return true;
        }

        public override string SerializeAsXML(Type TypeObj, object ObjectToSave)
        {
            using (StringWriter writer = new StringWriter())
            {
                // A StringWriter reports UTF-16, so the XML declaration in the returned text names
                // utf-16 whatever encoding the text is later saved in.
                new XmlSerializer(TypeObj).Serialize(writer, ObjectToSave);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Writes the current connection properties back to ServerConfig.xml, the file
        /// ConnectionProperties.Load read them from.
        /// </summary>
        public override void SaveConnectionProperties()
        {
            ConnectionPropertiesLoader.Instance.Save(AppData.ConnectionsFilePath);
        }

        public override void Serialize(object ObjectToSave, string FileName)
        {
            // Unlike SerializeAsXML, this creates no folder, so the target directory must already
            // exist.
            using (FileStream stream = new FileStream(FileName, FileMode.Create, FileAccess.Write))
            {
                new BinaryFormatter().Serialize(stream, ObjectToSave);
            }
        }

        public override object Deserialize(string FileName)
        {
            using (FileStream stream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
