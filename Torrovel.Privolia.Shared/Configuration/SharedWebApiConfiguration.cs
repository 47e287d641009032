/*
 * Holds a static, settable licence-checking switch shared across the whole process.
 */
namespace Torrovel.Privolia.Shared.Configuration;

public static class SharedWebApiConfiguration
{
    public static bool IsLicenceCheckingEnabled { get; set; }
}
