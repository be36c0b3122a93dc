using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using BrameVan.Portable.Serialization;
using BrameVan.Portable.Utils;
using Xunit;

namespace Tests.CommonLibs
{
    /// <summary>The tests here set the program's global data, so they run apart from other collections.</summary>
    [CollectionDefinition("commonlibs", DisableParallelization = true)]
    public class CommonLibsCollection { }

    /// <summary>Puts the program's global objects back after each test, for the other test areas.</summary>
    public abstract class RestoresGlobals : IDisposable
    {
        readonly object options = BrameVan.Portable.GlobalData.AppData.OptionsObj, refData = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj;
        readonly SerializationUtils serialization = SerializationUtils.Instance;
        readonly StorageUtils storage = StorageUtils.Instance;

        public void Dispose()
        {
            BrameVan.Portable.GlobalData.AppData.OptionsObj = options;
            BrameVan.Portable.GlobalData.AppData.FXIRefDataObj = refData;
            SerializationUtils.Instance = serialization;
            StorageUtils.Instance = storage;
        }
    }

    /// <summary>Host services the program registers at start-up, set up for tests on a temp folder.</summary>
    internal static class TestEnv
    {
        public static string Dir;

        public static void Init()
        {
            if (MessageLogger.Instance == null) MessageLogger.Instance = new PrineLia.Utils.AppMessageLogger();
            if (FormatterBase.Instance == null) FormatterBase.Instance = new BrameVan.Common.Utils.FormatUtils();
            SerializationUtils.Instance = new XmlSerialization();
            Dir = Path.Combine(Path.GetTempPath(), "commonlibs_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Dir);
            StorageUtils.Instance = new DirStorage();
            BrameVan.Portable.GlobalData.AppData.InitializeStorageLocation();
        }

        public static object CallStatic(Type type, string name, params object[] args)
        {
            try
            {
                return type.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, args);
            }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        class DirStorage : StorageUtils
        {
            public override StorageInfo GetStorageInfo() { return new StorageInfo { StorageDirectory = Dir, BaseDirectory = Dir }; }
        }

        class XmlSerialization : SerializationUtils
        {
            public override object DeserializeXML(string FileName, Type TypeObj) { using (var s = File.OpenRead(FileName)) return DeserializeXML(s, TypeObj); }
            public override object DeserializeXML(Stream StreamObj, Type TypeObj) { return new XmlSerializer(TypeObj).Deserialize(StreamObj); }
            public override bool SerializeAsXML(string FileName, Type TypeObj, object ObjectToSave) { using (var f = File.Create(FileName)) new XmlSerializer(TypeObj).Serialize(f, ObjectToSave); return true; }
            public override string SerializeAsXML(Type TypeObj, object ObjectToSave) { var w = new StringWriter(); new XmlSerializer(TypeObj).Serialize(w, ObjectToSave); return w.ToString(); }
            public override void SaveConnectionProperties() { }
            public override void Serialize(object ObjectToSave, string FileName) { throw new NotSupportedException(); }
            public override object Deserialize(string FileName) { throw new NotSupportedException(); }
        }

    }
}
