namespace Torrovel.Privolia.Shared.Exceptions
{
    /// <summary>
    ///  Errors that occurs during add request.
    /// </summary>
    public class AlreadyExistsAppServiceException : AppServiceException
    {
        /// <summary>
        ///Initializes a new instance of the <see cref="AlreadyExistsAppServiceException"/>class.
        /// </summary>
        public AlreadyExistsAppServiceException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlreadyExistsAppServiceException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public AlreadyExistsAppServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlreadyExistsAppServiceException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public AlreadyExistsAppServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
