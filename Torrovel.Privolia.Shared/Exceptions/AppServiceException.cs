namespace Torrovel.Privolia.Shared.Exceptions
{
    /// <summary>
    /// Represents application service specific exceptions.
    /// </summary>
    public abstract class AppServiceException : Exception
    {
        /// <summary>
        ///Initializes a new instance of the <see cref="AppServiceException"/> class.
        /// </summary>
        protected AppServiceException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppServiceException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        protected AppServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppServiceException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        protected AppServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
