namespace Torrovel.Privolia.Shared.Exceptions
{
    /// <summary>
    /// Errors data not found.
    /// </summary>
    public class NoDataFoundAppServiceException : AppServiceException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoDataFoundAppServiceException"/> class.
        /// </summary>
        public NoDataFoundAppServiceException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoDataFoundAppServiceException"/>class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public NoDataFoundAppServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoDataFoundAppServiceException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public NoDataFoundAppServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
