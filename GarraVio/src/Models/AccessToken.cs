/*
 * Data shapes exchanged with the API through Newtonsoft.Json: a token response, a registration
 * payload, and two user records whose property names serve directly as JSON keys.
 */
using Newtonsoft.Json;

namespace GarraVio.Models
{
    public class AccessToken
    {
        public AccessToken()
        {
        }

        public string access_token { get; set; }

        public string token_type { get; set; }

        /// <summary>
        /// Kept as the raw number from the response; no expiry time is derived here.
        /// </summary>
        public int expires_in { get; set; }

        /// <summary>
        /// Newtonsoft matches JSON keys to these snake_case property names; a missing key leaves
        /// the default, so expires_in is 0 when it is absent.
        /// </summary>
        public static AccessToken FromJson(string json)
        {
            return JsonConvert.DeserializeObject<AccessToken>(json);
        }
    }

    public class UserRegistrationDto
    {
        public UserRegistrationDto()
        {
        }

        public string login { get; set; }
        public string password { get; set; }
        public string confirmPassword { get; set; }
        public string email { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string middlename { get; set; }
        public string ParentXmlId { get; set; }

        /// <summary>
        /// Serializes every public property under its exact name, so the mixed casing, including
        /// ParentXmlId, is what gets sent.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
    public class TechOfficeUserInfoDto
    {
        public TechOfficeUserInfoDto()
        {
        }

        public int Id { get; set; }
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleName { get; set; }

        public string XmlId { get; set; }
    }

    public class UserSearchResponseModel
    {
        public UserSearchResponseModel()
        {
        }

        public int Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleName { get; set; }

        public string XmlId { get; set; }

        public string Login { get; set; }

        /// <summary>
        /// Nullable, so a response that lacks this field leaves it null rather than false.
        /// </summary>
        public bool? Norequest { get; set; }
    }
}
