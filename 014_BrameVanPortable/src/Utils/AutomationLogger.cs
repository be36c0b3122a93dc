/*
 * Abstract logger for automation events and text, reached through a static Instance that stays
 * null until some code assigns a concrete subclass.
 */
namespace BrameVan.Portable.Utils
{
    public abstract class AutomationLogger
    {
        public abstract void Log(string Event, IAutomationData Obj);

        public abstract void Log(string Event, string Log);

        public abstract void Close();

        public abstract void Initialize(string UserName, string UserOrg, string AppVersion, string BuildTimeStamp);

        public static AutomationLogger Instance
        {
            get;
            set;
        }
    }
}
