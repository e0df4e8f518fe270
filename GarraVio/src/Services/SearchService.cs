/*
 * Looks up users through a remote HTTP search API and turns its replies into models. Each method
 * opens a new HttpClient, sends Basic authorization from AuthorizationService.Authorization, and
 * builds a GET URL from a Constants prefix, AuthorizationService.CurrentLogin and one query
 * parameter, so both values must be set before any call. A non-success status throws. The body is
 * not plain JSON: the payload sits between a quoted marker and the last "');", and is cut out by
 * index arithmetic before parsing. In the methods that deserialize, a payload of exactly "null"
 * yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using GarraVio.Models;
using System.Net;
using System.Linq.Expressions;

namespace GarraVio.Services
{
    public class SearchService
    {
        /// <summary>
        /// Returns the raw text between the marker and the closing "');" without parsing it as
        /// JSON.
        /// </summary>
        public async static Task<string> GetXmlIdByLogin(string login)
        {
            string result = null;

            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Add("Authorization", "Basic " + AuthorizationService.Authorization);

                // Only the searched login is URL-encoded; CurrentLogin is appended as it stands.
                var response = await httpClient.GetAsync(Constants.getXmlIdByLogin + AuthorizationService.CurrentLogin + "&login=" + WebUtility.UrlEncode(login) + Constants.ApiPostfix);

                response.EnsureSuccessStatusCode();

                var serializedData = await response.Content.ReadAsStringAsync();

                // The marker "`xml_id`', '" is 12 characters, so from + 12 is the first payload
                // character. Example: for "f(`xml_id`', 'abc');", from = 2, to = 17 and the length
                // is 17 - 2 - 12 = 3, giving "abc". If "');" is absent, to is -1 and Substring
                // throws.
                int from = serializedData.IndexOf("`xml_id`', '");

                int to = serializedData.LastIndexOf("');");

                result = serializedData.Substring(from + 12, to - from - 12);
            }

            return result;
        }

        public async static Task<UserSearchResponseModel> GetUserInfoByXmlId(string xmlId)
        {
            string result = null;

            UserSearchResponseModel model = null;

            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Add("Authorization", "Basic " + AuthorizationService.Authorization);

                var response = await httpClient.GetAsync(Constants.searchUserByLogin + AuthorizationService.CurrentLogin + "&xml_id=" + xmlId + Constants.ApiPostfix);

                response.EnsureSuccessStatusCode();

                var serializedData = await response.Content.ReadAsStringAsync();

                // This uses the same 12-character xml_id marker, but here the payload is parsed as
                // a JSON array of users.
                int from = serializedData.IndexOf("`xml_id`', '");

                int to = serializedData.LastIndexOf("');");

                result = serializedData.Substring(from + 12, to - from - 12);

                if (result == "null")
                {
                    return null;
                }

                var users = JsonConvert.DeserializeObject<IEnumerable<UserSearchResponseModel>>(result);

                // An empty array gives null, as does a "null" payload.
                model = users.FirstOrDefault();
            }

            return model;
        }

        public async static Task<UserSearchResponseModel> GetNameByLogin(string login)
        {
            string result = null;

            UserSearchResponseModel model = null;

            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Add("Authorization", "Basic " + AuthorizationService.Authorization);

                var response = await httpClient.GetAsync(Constants.searchUserByLogin + AuthorizationService.CurrentLogin + "&search_text=" + WebUtility.UrlEncode(login));

                response.EnsureSuccessStatusCode();

                var serializedData = await response.Content.ReadAsStringAsync();

                // The marker "`users`', '" is 11 characters, hence the offsets of 11 below.
                int from = serializedData.IndexOf("`users`', '");

                int to = serializedData.LastIndexOf("');");

                result = serializedData.Substring(from + 11, to - from - 11);

                // The backticks and any "));" are stripped from the payload so that the remaining
                // text parses as JSON.
                result = result.Replace("`", "");

                result = result.Replace("));", "");

                if (result == "null")
                {
                    return null;
                }

                var users = JsonConvert.DeserializeObject<IEnumerable<UserSearchResponseModel>>(result);

                // Only the entry whose login equals the given login, whatever their case, is returned.
                var lowerLogin = login.ToLowerInvariant();
                model = users.FirstOrDefault(u => u.Login.ToLowerInvariant().Equals(lowerLogin));

                // This is null when no entry matches, even if the search returned other users.
                return model;
            }
        }

        public async static Task<TechOfficeUserInfoDto> GetTechOfficeUserInfo()
        {
            string result = null;

            TechOfficeUserInfoDto model;

            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Add("Authorization", "Basic " + AuthorizationService.Authorization);

                // Only the techoffice=Y flag is sent; no search text or ApiPostfix is added.
                var response = await httpClient.GetAsync(Constants.searchUserByLogin + AuthorizationService.CurrentLogin + "&techoffice=Y");

                response.EnsureSuccessStatusCode();

                var serializedData = await response.Content.ReadAsStringAsync();

                int from = serializedData.IndexOf("`users`', '");

                int to = serializedData.LastIndexOf("');");

                result = serializedData.Substring(from + 11, to - from - 11);

                result = result.Replace("`", "");

                result = result.Replace("));", "");

                // Removing ")), (" as well joins the fragments into a single JSON object rather
                // than an array.
                result = result.Replace(")), (", "");

                if (result == "null")
                {
                    return null;
                }

                // The payload is read as one TechOfficeUserInfoDto, not a list.
                model = JsonConvert.DeserializeObject<TechOfficeUserInfoDto>(result);
            }

            return model;
        }

        /// <summary>
        /// Returns every user the search text matches, except those whose Norequest is true.
        /// </summary>
        public async static Task<IEnumerable<UserSearchResponseModel>> SearchUsers(string query)
        {
            string result = null;

            List<UserSearchResponseModel> model = null;

            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Add("Authorization", "Basic " + AuthorizationService.Authorization);

                var response = await httpClient.GetAsync(Constants.searchUserByLogin + AuthorizationService.CurrentLogin + "&search_text=" + WebUtility.UrlEncode(query));

                response.EnsureSuccessStatusCode();

                var serializedData = await response.Content.ReadAsStringAsync();

                int from = serializedData.IndexOf("`users`', '");

                int to = serializedData.LastIndexOf("');");

                result = serializedData.Substring(from + 11, to - from - 11);

                result = result.Replace("`", "");

                result = result.Replace("));", "");

                if (result == "null")
                {
                    return null;
                }

                model = JsonConvert.DeserializeObject<IEnumerable<UserSearchResponseModel>>(result).ToList();

                // Each pass removes the first user with Norequest set to true. Once none remain,
                // FirstOrDefault gives null, Remove finds nothing and returns false, and the loop
                // ends.
                while (model.Remove(model.FirstOrDefault(u => u.Norequest == true))) { }
            }

            return model;
        }
    }
}
