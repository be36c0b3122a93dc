/*
 * Reads and writes connection settings as XML files, going through the shared SerializationUtils
 * instance in both directions.
 */
using System;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Serialization;

namespace PrineLia.GridAPI
{
    public class AppConnectionPropertiesLoader : ConnectionPropertiesLoader
    {
        public override ConnectionProperties Load(string FilePath)
        {

            object connProperties = null;

            try
            {
                 connProperties = SerializationUtils.Instance.DeserializeXML(FilePath, typeof(ConnectionProperties));
            }
            catch (Exception e)
            {
                throw e;
                
            }

            // The as cast yields null rather than throwing when deserialization returns no
            // ConnectionProperties object.
            return connProperties as ConnectionProperties;
        }

        public override bool Save(string FilePath)
        {
            // Writes the shared ConnectionProperties.Instance, not a passed-in object, and returns
            // the serializer's success flag.
            return SerializationUtils.Instance.SerializeAsXML(FilePath, typeof(ConnectionProperties), ConnectionProperties.Instance);
        }
    }
}
