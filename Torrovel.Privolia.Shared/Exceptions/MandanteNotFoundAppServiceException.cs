namespace Torrovel.Privolia.Shared.Exceptions
{
    /// <summary>
    /// Indicates Internal Service Errors related to corrupt or not exitting file system mandante.
    /// </summary>
    public class MandanteNotFoundAppServiceException : AppServiceException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MandanteNotFoundAppServiceException"/> class.
        /// </summary>
        public MandanteNotFoundAppServiceException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MandanteNotFoundAppServiceException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public MandanteNotFoundAppServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///Initializes a new instance of the <see cref="MandanteNotFoundAppServiceException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public MandanteNotFoundAppServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
