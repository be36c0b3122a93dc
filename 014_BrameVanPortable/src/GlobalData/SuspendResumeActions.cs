/*
 * Two actions; Suspend is zero, so default(SuspendResumeActions) is Suspend.
 */
namespace BrameVan.Portable.GlobalData
{
    public enum SuspendResumeActions
    {
        Suspend,
        Resume
    }
}
