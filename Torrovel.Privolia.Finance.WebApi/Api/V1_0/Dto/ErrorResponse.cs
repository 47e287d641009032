namespace Torrovel.Privolia.Finance.WebApi.Api.V1_0.Dto
{
    /// <summary>
    /// Error response
    /// </summary>
    public class ErrorResponse
    {
        /// <summary>
        /// HTTP status codes
        /// </summary>
        public int HttpStatusCode { get; set; }

        /// <summary>
        /// Message
        /// </summary>
        public string Message { get; set; } = string.Empty;
    }
}
