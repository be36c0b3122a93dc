using System;


namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Denotes the tion Type of the file
    /// </summary>
    public enum FileTypes
    {
        /// <summary>
        /// Denotes a config tion Type of the file
        /// </summary>
        Configuration,

        /// <summary>
        /// Denotes a Log file tion Type of the file
        /// </summary>
        Log,

        // Names the applications use for the configuration file.
        Config = Configuration,
        UserConfigFiles = Configuration
    }
}
