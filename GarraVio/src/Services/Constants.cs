using GarraVio.Constants;

namespace GarraVio.Services
{
    /// <summary>
    /// Addresses of the site's member queries that SearchService sends.
    /// </summary>
    public static class Constants
    {
        public static readonly string getXmlIdByLogin = StringConstants.RootHostUrl + "/mobile/get_xml_id.php?user=";

        public static readonly string searchUserByLogin = StringConstants.RootHostUrl + "/mobile/search_user.php?user=";

        public static readonly string ApiPostfix = "&format=sql";
    }
}
