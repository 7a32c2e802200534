namespace NAVReportModifier.Exceptions
{
    using System;

    /// <summary>
    /// Raised where the code to change already holds lines added by this tool
    /// </summary>
    class AlreadyConvertedException : Exception
    {
        /// <summary>
        /// Carries only a message for the user, with no inner exception.
        /// </summary>
        internal AlreadyConvertedException(string message)
            : base(message)
        {
        }
    }
}
