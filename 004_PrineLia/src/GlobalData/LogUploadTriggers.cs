namespace PrineLia.GlobalData
{
    /// <summary>
    /// Why FileUploader.UploadLogFiles was called. Timer sends the in-memory logs; every other
    /// trigger sends the log files on disk. Logout (LOGGED_OFF) leaves out the config files,
    /// which the logout path uploads on their own.
    /// </summary>
    public enum LogUploadTriggers
    {
        Timer,
        Logout,
        LOGGED_OFF = Logout,
        EODLOgUpload
    }
}
