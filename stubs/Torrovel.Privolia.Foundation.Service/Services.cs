// Stand-in for the host product's user, rights and licence services. Users come from the user
// database that SPISecurity.config's LicenceSource names, rights from SPISecurity/<id>.lic beside
// SPISecurity.config. The licence service stands in for a licence server and always refuses.
using System.Xml;
using System.Xml.Linq;
using SPIWRAP2;

namespace Torrovel.Privolia.Foundation.Service;

public interface IAuthenticationService : IDisposable
{
    bool IsAuthenticated { get; }

    string? UserName { get; }

    bool LoginExternalIdentity(string externalIdentity, string spiSecurityconfigLocation);
}

public interface IAuthorizationService : IDisposable
{
    string SPISecurityconfigLocation { get; set; }

    string? UserName { get; set; }

    bool IsAuthorized(string permissionId);
}

public interface ILicenseServiceWebApi : IDisposable
{
    string SPISecurityconfigLocation { get; set; }

    bool HasWebApiLicense { get; }
}

/// <summary>
/// Reads the users of the host product for one SPISecurity.config folder.
/// </summary>
internal static class UserDatabase
{
    public static SPIUserDatabase Load(string folder)
    {
        var config = new XmlDocument();
        config.Load(Path.Combine(folder, "SPISecurity.config"));
        var licenceFolder = config.SelectSingleNode("/SPISecurity/LicenceSource[@Type='FileSharing']")?.InnerText ?? string.Empty;
        var licenceFile = config.SelectSingleNode("/SPISecurity/LicenceSource")?.Attributes?["File"]?.Value ?? string.Empty;
        var database = new SPIUserDatabase(null, null);
        database.LoadUserDatabase(Path.Combine(folder, licenceFolder, licenceFile));
        return database;
    }

    /// <summary>
    /// A grouped user takes the id of its enabled and visible group; others their own id.
    /// </summary>
    public static string? RightsId(SPIUserDatabase database, XmlNode user)
    {
        var group = user["group"]?.InnerText;
        if (string.IsNullOrWhiteSpace(group))
            return user["id"]?.InnerText;
        foreach (XmlNode node in database.XmlDocument.SelectNodes("/Licences/Licence/groups/group[@enabled='yes' and @visibility='true']")!)
        {
            if (node.Attributes?["name"]?.Value == group)
                return node["id"]?.InnerText;
        }
        return null;
    }
}

public class AuthenticationService : IAuthenticationService
{
    public bool IsAuthenticated { get; private set; }

    public string? UserName { get; private set; }

    public bool LoginExternalIdentity(string externalIdentity, string spiSecurityconfigLocation)
    {
        var user = UserDatabase.Load(spiSecurityconfigLocation).GetAllUserNodes().Cast<XmlNode>()
            .FirstOrDefault(node => !string.IsNullOrEmpty(externalIdentity) && node["externalIdentity"]?.InnerText == externalIdentity);
        UserName = user?.Attributes?["name"]?.Value;
        IsAuthenticated = UserName != null;
        return IsAuthenticated;
    }

    public void Dispose()
    {
    }
}

public class AuthorizationService : IAuthorizationService
{
    private string? userName;

    private HashSet<string> rights = new(StringComparer.OrdinalIgnoreCase);

    public string SPISecurityconfigLocation { get; set; }

    /// <summary>
    /// Setting the user loads that user's rights.
    /// </summary>
    public string? UserName
    {
        get => userName;
        set
        {
            userName = value;
            rights.Clear();
            var database = UserDatabase.Load(SPISecurityconfigLocation);
            var user = database.GetAllUserNodes().Cast<XmlNode>().FirstOrDefault(node => node.Attributes?["name"]?.Value == value);
            var id = user == null ? null : UserDatabase.RightsId(database, user);
            var file = Path.Combine(SPISecurityconfigLocation, "SPISecurity", id + ".lic");
            if (!string.IsNullOrWhiteSpace(id) && File.Exists(file))
                rights.UnionWith(XDocument.Load(file).Descendants("rgt").Select(rgt => (string?)rgt.Attribute("id") ?? string.Empty));
        }
    }

    public bool IsAuthorized(string permissionId) => rights.Contains(permissionId);

    public void Dispose()
    {
    }
}

public class LicenseServiceWebApi : ILicenseServiceWebApi
{
    public string SPISecurityconfigLocation { get; set; }

    public bool HasWebApiLicense => false;

    public void Dispose()
    {
    }
}
