namespace Torrovel.Privolia.Shared.Exceptions
{
    /// <summary>
    /// Authentication failures.
    /// </summary>
    public class AuthenticationAppServiceException : AppServiceException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationAppServiceException"/> class.
        /// </summary>
        public AuthenticationAppServiceException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationAppServiceException"/>class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public AuthenticationAppServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///Initializes a new instance of the <see cref="AuthenticationAppServiceException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public AuthenticationAppServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
