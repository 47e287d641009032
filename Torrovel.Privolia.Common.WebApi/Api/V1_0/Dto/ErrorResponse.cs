/*
 * Pairs an HTTP status code with a message that defaults to empty rather than null.
 */
namespace Torrovel.Privolia.Common.WebApi.Api.V1_0.Dto
{
    public class ErrorResponse
    {
        public int HttpStatusCode { get; set; }
        public string Message { get; set; } = string.Empty;
    }
}
