namespace PrineLia.UI
{
    /// <summary>
    /// Name spelled as it stands; renaming it breaks every reference.
    /// </summary>
    public enum MesssageDisplayTypes
    {
        Information,
        Success,
        Error,
        INFO = Information,
        Informational = Information,
        NORMAL = Information,
        Normal = Information,
        ERROR = Error,
        TextErrorColor = Error,
        // Callers raise failed updates and not-submitted orders as warnings, which other views show as errors.
        Warning = Error,
        TextSuccessColor = Success,
        SUCCESS = Success,
        ERROR_MESSAGE = Error,
        Error_Message = Error
    }
}
