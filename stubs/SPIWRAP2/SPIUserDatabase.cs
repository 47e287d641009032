// Stand-in for the host product's user database reader (SPIWRAP2). It reads the user database as
// plain XML; the key and cache arguments are not used and nothing is decoded.
using System.Xml;

namespace SPIWRAP2;

public class SPIUserDatabase
{
    public SPIUserDatabase(string rsaKeyValueXml, byte[] defaultAgencyCache)
    {
    }

    /// <summary>
    /// The loaded user database: Licences/Licence/users/user and Licences/Licence/groups/group.
    /// </summary>
    public XmlDocument XmlDocument { get; } = new XmlDocument();

    public void LoadUserDatabase(string licenceFilePath)
    {
        XmlDocument.Load(licenceFilePath);
    }

    public XmlNodeList GetAllUserNodes()
    {
        return XmlDocument.SelectNodes("/Licences/Licence/users/user")!;
    }
}
