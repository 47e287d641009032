/*
 * Settings bound as options; the controllers copy MandantConfigFileName onto their app services.
 */
namespace Torrovel.Privolia.Finance.WebApi.Configuration;

public class Sage50ReweConfiguration
{
    #region Properties

    public string MandantConfigFileName { get; set; }

    public string DatabaseVersion { get; set; }

    public string RequiredOne50Version { get; set; }

    #endregion
}
