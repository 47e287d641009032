/*
 * Declares an empty class with no members or behavior.
 */
namespace Torrovel.Privolia.Common.WebApi.Api
{
    public class Sage50ControllerBase
    {
    }
}
