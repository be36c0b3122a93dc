/*
 * Contract for types that return automation log and event text as strings.
 */
namespace BrameVan.Portable.Utils
{
    public interface IAutomationData
    {
        string GetAutomationLog();
        string GetAutomationEvent();
    }
}
