using System;
using System.Security.Permissions;
/// <summary>
/// Main method to print HTML passed as argument to this executable
/// </summary>
namespace HtmlPrinter
{
    class PrintHtml
    {
        [STAThread] // Used by Windows.Forms.Application
        static int Main(string[] args)
        {
            // Arguments are the address, then an optional printer name. Exit code 0 means teardown
            // was seen. -1 means no arguments or no teardown.
            if (args.Length==0) return -1;
    
            HTMLPagePrintHelper printHelperObj = new HTMLPagePrintHelper();
            // A second argument of null keeps the current default printer.
            bool retValue = printHelperObj.PrintPage(args[0], args.Length > 1 ? args[1] : null);
            if (retValue == true) return 0; else return -1;
          
        }
      
    }
}
