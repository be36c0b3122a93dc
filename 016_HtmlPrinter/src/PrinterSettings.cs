using System;
using System.Runtime.InteropServices;
using System.Text;
using System.ComponentModel;
using System.Drawing.Printing; 

namespace HtmlPrinter
{
    /// <summary>
    /// Changes the orientation of the default printer and the default printer itself
    /// </summary>
    public class PrinterSettings
    {
        #region Constructor
        public PrinterSettings()
        {
            hPrinter = new IntPtr();
            printerValues = new PRINTER_DEFAULTS();
            pInfo = new PRINTER_INFO_2();
            pInfo9 = new PRINTER_INFO_9();
            sizeOfDevMode = 0;
            firstInvoke = true;
        }
        #endregion
    
        #region Methods
        //To translate the Windows Error Codes into a meaningful Description
        [DllImport("kernel32.dll")]
        static extern int GetLastError();
    
        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        static extern bool ClosePrinter(IntPtr hPrinter);
    
        /// <summary>
        /// The DocumentProperties function retrieves or modifies printer initialization information 
        /// or the public, device-specific printer configuration.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesA", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPStr)] string pDeviceNameg, IntPtr pDevModeOutput, ref IntPtr pDevModeInput, int fMode);
    
        /// <summary>
        /// Retrieves the current settings for the specified printer
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "GetPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        static extern bool GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter, int dwBuf, out int dwNeeded);
    
        /// <summary>
        /// The OpenPrinter function retrieves a handle of a printer or print server.
        /// This handle can then be used by other printing functions.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, ref PRINTER_DEFAULTS pd);
    
        /// <summary>
        /// Sets the data for a specified printer.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern bool SetPrinter(IntPtr hPrinter, Int32 Level, IntPtr pPrinter, Int32 Command);
      
          
        /// <summary>
        /// Reads the Default Printer (of the logged in user)
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "GetDefaultPrinter")]
        public static extern bool GetDefaultPrinter(
              StringBuilder pszBuffer,
              ref int pcchBuffer);
    
    
        [DllImport("Winspool.drv")]
        private static extern bool SetDefaultPrinter(string printerName);
    
     
         
        /// <summary>
        /// This structure describes the default data-type, device-mode, and desired access for a printer
        /// It's used in calls to OpenPrinter to indicate the type of handle that the user wants for the printer
        /// </summary>
        public struct PRINTER_DEFAULTS
        {
            public Int32 pDatatype;
            public Int32 pDevMode;
            public Int32 DesiredAccess;
        }      
        #endregion
  
        #region Public Methods
        /// <summary>
        ///Changes the printer setting for the default printer to the specified orientation
        /// </summary>
        /// <param name="Orientation">The new printer orientation</param>
        public Boolean ChangePrinterSetting(Int16 Orientation)
        {
            try
            {
                String printerName = GetDefPrinterName();
                // An empty name means GetDefaultPrinter failed, so no printer is opened.
                if (printerName == "")
                return false;
                // The handle and DEVMODE buffer are fetched only once per instance. Later calls
                // reuse them even if the default printer has changed since.
                if (firstInvoke == true)
                {
                  dm = GetPrinterSettings(printerName);
               }
                dm.dmOrientation = Orientation;
                // The final true frees the previous contents of the buffer before writing, which
                // assumes the buffer already holds a marshalled DEVMODE, as GetPrinterSettings
                // leaves it.
                Marshal.StructureToPtr(dm, yDevModeData, true);
    
                pInfo9.pDevMode = yDevModeData;
                // Writes into the PRINTER_INFO_2 buffer sized by GetPrinter. PRINTER_INFO_9 is
                // smaller, so it fits.
                Marshal.StructureToPtr(pInfo9, ptrPrinterInfo, true);
                lastError = Marshal.GetLastWin32Error();
                // Level 9 sets the per-user default DEVMODE rather than the global one at level 2.
                nRet = Convert.ToInt16(SetPrinter(hPrinter, 9, ptrPrinterInfo, 0));
                if (nRet == 0)
                {
                    lastError = Marshal.GetLastWin32Error();
                    throw (new Win32Exception(Marshal.GetLastWin32Error()));
                }
                // The result is stored but never checked.
                intError = DocumentProperties(new IntPtr(0), hPrinter, printerName, yDevModeData, ref ptrPrinterInfo, DM_UPDATE);
            }
            catch (Win32Exception w)
            {
                System.Diagnostics.Debug.Assert(w != null, "Win32Exception in PrinterSettings.ChangePrinterSetting");
                return false;
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.Assert(e != null, "System.Exception in PrinterSettings.ChangePrinterSetting");
                return false;
            }
            catch
            {
                return false;
            }
            // nRet is 1 here after a successful SetPrinter.
            return System.Convert.ToBoolean(nRet);
        }
    
        /// <summary>
        /// This function changes the default printer to one of the installed printers.
        /// </summary>
        /// <param name="DefaultPrinter">DefaultPrinter is to be made.</param>
        public void ChangeDefaultPrinter(string DefaultPrinter)
        {
            //Create a test document to find out the current printer name
            System.Drawing.Printing.PrintDocument doc = new System.Drawing.Printing.PrintDocument();
            // A new PrintDocument reports the current default printer. The switch is skipped when
            // it already matches.
            string e = doc.PrinterSettings.PrinterName;
           
            // Make sure the default printer name is valid and then check to see if the modification is necessary
            if (DefaultPrinter != null && DefaultPrinter != string.Empty)
            {
                // Only perform this step if the requested printer is NOT the current default
                //
                if (e != DefaultPrinter)
                    SetDefaultPrinter(@DefaultPrinter);
            }
        }
    
        /// <summary>
        /// Returns the default printer name of the logged in use
        /// It does so by querying the spooler for the default printer
        /// </summary>
        public string GetDefPrinterName()
        {
            //new method - to read the printer names in the machine
            int iSize = 0;
    
            //Supplying a null buffer results in the method failing but returning the space that would be occupied on success
            GetDefaultPrinter(null, ref iSize);
            
            // iSize is in characters, including the terminator, as reported by the first call.
            StringBuilder sbPrinterName = new StringBuilder(iSize);
            //Retrieve the printer  
            if (!GetDefaultPrinter(sbPrinterName, ref iSize))
            {
                System.Diagnostics.Debug.Assert(false, "Unable to Get Default Printer Name");
                return String.Empty;
            }
            else 
                return (sbPrinterName.ToString());
        }
    
        /// <summary>
        /// Close the printer handle
        /// </summary>
        public void ClosePrinter()
        {
            // The handle is not reset after closing, so a second call would close it again.
            if (hPrinter != IntPtr.Zero)
            {
                if (!ClosePrinter(hPrinter))
                {
                    System.Diagnostics.Debug.Assert(false, "Unable to Close Printer");
                }
            }
        }
        #endregion
    
        #region Private methods
        /// <summary>
        /// Get the printer settings for a print
        /// </summary>
        /// <param name="PrinterName">The printer to retrieve the settings for</param>
        private DEVMODE GetPrinterSettings(string PrinterName)
        {
            printerValues.pDatatype = 0;
            printerValues.pDevMode = 0;
            printerValues.DesiredAccess = PRINTER_ACCESS_USE;
            // Use access is enough to read settings and to set the per-user level 9 DEVMODE.
            nRet = System.Convert.ToInt32(OpenPrinter(@PrinterName, out hPrinter, ref printerValues));
            
            if (nRet == 0)
            {
                lastError = Marshal.GetLastWin32Error();
                throw (new Win32Exception(Marshal.GetLastWin32Error()));
            }
            // The first call fails on purpose and only reports the buffer size needed for level 2.
            GetPrinter(hPrinter, 2, IntPtr.Zero, 0, out nBytesNeeded);
            if (nBytesNeeded <= 0)
            {
                //GetPrinter doesnt work for network printers or cant allocate memory
                throw (new Exception("Unable to allocate memory"));
            }
            ptrPrinterInfo = Marshal.AllocCoTaskMem(nBytesNeeded);
            // This replaces the pointer from the line above, so that earlier allocation is never
            // freed.
            ptrPrinterInfo = Marshal.AllocHGlobal(nBytesNeeded);
            nRet = System.Convert.ToInt32(GetPrinter(hPrinter, 2, ptrPrinterInfo, nBytesNeeded, out nJunk));
            if (nRet == 0)
            {
                lastError = Marshal.GetLastWin32Error();
                throw (new Win32Exception(Marshal.GetLastWin32Error()));
            }
            // The string fields are copied out, but pDevMode still points into ptrPrinterInfo, so
            // the buffer must outlive pInfo.
            pInfo = (PRINTER_INFO_2)Marshal.PtrToStructure(ptrPrinterInfo, typeof(PRINTER_INFO_2));
    
            IntPtr ptrZero = new IntPtr(0);
            if (pInfo.pDevMode == IntPtr.Zero)
            {
                //If GetPrinter doesnt fill in the DEVMODE structure try to get it directly
                IntPtr pNULL = (System.IntPtr)0; //ptr to null
                // With mode 0 and no buffers, the call returns the full DEVMODE size including
                // driver-private data.
                sizeOfDevMode = DocumentProperties(new IntPtr(0), hPrinter, PrinterName, pNULL, ref pNULL, 0);
                ptrDM = Marshal.AllocCoTaskMem(sizeOfDevMode);
                int iRet = DocumentProperties(new IntPtr(0), hPrinter, PrinterName, ptrDM, ref pNULL, DM_OUT_BUFFER);
                if (iRet < 0 || ptrDM == IntPtr.Zero)
                {
                    throw (new Exception("Cannot get DEVMODE data"));
                }
                pInfo.pDevMode = ptrDM;
            }
            intError = DocumentProperties(ptrZero, hPrinter, PrinterName, ptrZero, ref ptrZero, 0);
            // Sized from the driver, so it holds the driver-extra bytes beyond the DEVMODE struct
            // declared here.
            yDevModeData = Marshal.AllocHGlobal(intError);
            intError = DocumentProperties(ptrZero, hPrinter, PrinterName, yDevModeData, ref ptrZero, DM_OUT_BUFFER);
            // Only the public fields are read. Driver-private bytes stay in yDevModeData and are
            // sent back unchanged by SetPrinter.
            dm = (DEVMODE)Marshal.PtrToStructure(yDevModeData, typeof(DEVMODE));
            if (nRet == 0 || hPrinter == IntPtr.Zero)
            {
                lastError = Marshal.GetLastWin32Error();
                throw (new Win32Exception(Marshal.GetLastWin32Error()));
            }
            // From here on ChangePrinterSetting reuses hPrinter, yDevModeData and ptrPrinterInfo.
            firstInvoke = false;
            return dm;
        }
        #endregion
    
        #region Class level Variables
        /// <summary>
        /// Matches the fixed 32-character ANSI name fields in the DEVMODE layout below.
        /// </summary>
        const Int16 CCDEVICENAME = 32;
        const Int16 CCFORMNAME = 32;
        IntPtr hPrinter;
        PRINTER_DEFAULTS printerValues;
        PRINTER_INFO_2 pInfo;
        PRINTER_INFO_9 pInfo9;
        DEVMODE dm;
        IntPtr ptrDM;
        IntPtr ptrPrinterInfo;
        int lastError;
        int nBytesNeeded;
        long nRet;
        int intError;
        int nJunk;
        IntPtr yDevModeData;
        bool firstInvoke;
        /// <summary>
        /// The field order and sizes must match the ANSI DEVMODE layout exactly, because the struct
        /// is copied in place over the buffer the driver returns.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCDEVICENAME)]
            public string dmDeviceName;
            public Int16 dmSpecVersion;
            public Int16 dmDriverVersion;
            public Int16 dmSize;
            public Int16 dmDriverExtra;
            public Int32 dmFields;
            public Int16 dmOrientation;
            public Int16 dmPaperSize;
            public Int16 dmPaperLength;
            public Int16 dmPaperWidth;
            public Int16 dmScale;
            public Int16 dmCopies;
            public Int16 dmDefaultSource;
            public Int16 dmPrintQuality;
            public Int16 dmColor;
            public Int16 dmDuplex;
            public Int16 dmYResolution;
            public Int16 dmTTOption;
            public Int16 dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCFORMNAME)]
            public string dmFormName;
            public Int16 dmUnusedPadding;
            public Int16 dmBitsPerPel;
            public Int32 dmPelsWidth;
            public Int32 dmPelsHeight;
            public Int32 dmDisplayFlags;
            public Int32 dmDisplayFrequency;
        }
        /// <summary>
        /// Sequential ANSI layout matching level 2 of GetPrinter. Changing field order breaks
        /// PtrToStructure.
        /// </summary>
        private struct PRINTER_INFO_2
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string pServerName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pPrinterName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pShareName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pPortName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDriverName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pComment;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pLocation;
            public IntPtr pDevMode;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pSepFile;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pPrintProcessor;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDatatype;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pParameters;
            public IntPtr pSecurityDescriptor;
            public Int32 Attributes;
            public Int32 Priority;
            public Int32 DefaultPriority;
            public Int32 StartTime;
            public Int32 UntilTime;
            public Int32 Status;
            public Int32 cJobs;
            public Int32 AveragePPM;
        }
        private struct PRINTER_INFO_9
        {
            public IntPtr pDevMode;
        }
       
        const int DM_UPDATE = 1;
        const int DM_OUT_BUFFER = 2;
        private int sizeOfDevMode;
        const Int32 PRINTER_ACCESS_USE = 0x00000008;
        #endregion
    }
}
