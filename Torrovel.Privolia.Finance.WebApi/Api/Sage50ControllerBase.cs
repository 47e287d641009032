namespace Torrovel.Privolia.Finance.WebApi.Api;

/// <summary>
/// Base class for any privolia controller
/// </summary>
public class Sage50ControllerBase
{
}
