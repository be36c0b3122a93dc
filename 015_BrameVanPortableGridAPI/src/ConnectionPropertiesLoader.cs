/*
 * An abstract loader whose static Instance must be assigned before
 * ConnectionProperties.Load(FilePath) calls its Load.
 */
namespace BrameVan.Portable.GridAPI
{
    public abstract class ConnectionPropertiesLoader
    {
        static public ConnectionPropertiesLoader Instance { get; set; }
        protected ConnectionPropertiesLoader()
        {
        }
        abstract public ConnectionProperties Load(string FilePath);
        abstract public bool Save(string FilePath);


    }
}
