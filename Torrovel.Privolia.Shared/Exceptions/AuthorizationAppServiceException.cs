namespace Torrovel.Privolia.Shared.Exceptions
{
    /// <summary>
    /// Represents any Authorization Errors.
    /// </summary>
    public class AuthorizationAppServiceException : AppServiceException
    {
        /// <summary>
        ///Initializes a new instance of the <see cref="AuthorizationAppServiceException"/> class.
        /// </summary>
        public AuthorizationAppServiceException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthorizationAppServiceException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public AuthorizationAppServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthorizationAppServiceException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public AuthorizationAppServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
