/*
 * Groups nine directory paths in one value type; assigning it copies the whole set, and
 * default(StorageInfo) leaves every path null.
 */
namespace BrameVan.Portable.Utils
{
    public struct StorageInfo
    {
        public string BaseDirectory;
        public string StorageDirectory;
        public string DefaultStorageDirectory;
        public string CommonOptionsStorageDirectory;
        public string ConfigDirectory;
        public string SystemDirectory;
        public string LogDirectory;
        public string CSVDownloadDirectory;
        public string WebDataFilesDirectory;
    }
}
