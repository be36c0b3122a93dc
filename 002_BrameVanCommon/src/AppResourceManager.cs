using System;
using System.IO;
namespace BrameVan.Common
{
    public static class AppResourceManager
    {
        public static System.IO.Stream GetResource(string ResourceName)
        {
            // Null or empty names return null without touching the assembly.
            if( string.IsNullOrEmpty(ResourceName) )return null;
            // Names already carrying the prefix are left as is, so "BrameVan.Common.x.png"
            // and "x.png" resolve to the same resource; the match is case-sensitive.
            if (!ResourceName.StartsWith("BrameVan.Common.")) ResourceName = "BrameVan.Common." + ResourceName;
            try
            {
                Type type = typeof(AppResourceManager);
                Stream stream = type.Assembly.GetManifestResourceStream(ResourceName);
                return stream;
            }
            catch (System.Exception)
            {
            }
            return null;
        }
    }
}
