namespace Torrovel.Privolia.Shared.Exceptions
{
    /// <summary>
    ///Authentication failures.
    /// </summary>
    public class ForbiddenAppServiceException : AppServiceException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ForbiddenAppServiceException"/> class.
        /// </summary>
        public ForbiddenAppServiceException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ForbiddenAppServiceException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ForbiddenAppServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ForbiddenAppServiceException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public ForbiddenAppServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
