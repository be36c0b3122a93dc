namespace PrineLia.UI
{
    /// <summary>
    /// Name spelled as it stands; renaming it breaks every reference.
    /// </summary>
    public enum MesssageDisplayTypes
    {
        Information,
        Success,
        Error
    }
}
