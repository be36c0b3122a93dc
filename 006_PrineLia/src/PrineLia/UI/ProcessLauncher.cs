namespace PrineLia.UI
{
    using System.Diagnostics;

    /// <summary>
    /// Starts the programs the user works with next to the trading client.
    /// </summary>
    public static class ProcessLauncher
    {
        /// <summary>
        /// Opens an exported spreadsheet file with the program the system associates with it.
        /// </summary>
        public static void OpenExcel(string FileName)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(FileName);
            startInfo.UseShellExecute = true;
            Process.Start(startInfo);
        }
    }
}
