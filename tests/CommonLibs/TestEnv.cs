using System;
using System.Reflection;
using Xunit;

namespace Tests.CommonLibs
{
    /// <summary>The tests here set the program's global data, so they run apart from other collections.</summary>
    [CollectionDefinition("commonlibs", DisableParallelization = true)]
    public class CommonLibsCollection { }

    /// <summary>Installs the program's services and puts the global data back after each test, for the other test areas.</summary>
    public abstract class RestoresGlobals : IDisposable
    {
        readonly object options = BrameVan.Portable.GlobalData.AppData.OptionsObj, refData = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj;

        protected RestoresGlobals()
        {
            ProgramServices.Install();
        }

        public void Dispose()
        {
            BrameVan.Portable.GlobalData.AppData.OptionsObj = options;
            BrameVan.Portable.GlobalData.AppData.FXIRefDataObj = refData;
        }
    }

    internal static class TestEnv
    {
        public static object CallStatic(Type type, string name, params object[] args)
        {
            try
            {
                return type.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, args);
            }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }
    }
}
