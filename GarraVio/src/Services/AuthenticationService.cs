/*
 * Calls the server's authentication endpoints over HTTP, with each method creating and disposing
 * its own HttpClient. GetAccessToken exchanges login and password for an access token, and
 * Register submits a new account as JSON.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using GarraVio.Constants;
using GarraVio.Helpers;
using GarraVio.Models;

namespace GarraVio.Services
{
    public class AuthenticationService
    {
        public static async Task<AccessToken> GetAccessToken(string login, string password)
        {
            var postData = new List<KeyValuePair<string, string>>();
            postData.Add(new KeyValuePair<string, string>("login", login));
            postData.Add(new KeyValuePair<string, string>("password", password));
            FormUrlEncodedContent requestBody = new FormUrlEncodedContent(postData);
            using (HttpClient client = new HttpClient())
            {
                var address = $"{StringConstants.RootApiUrl}token";
                // The body is parsed as a token whatever the status code; when
                // AccessToken.FromJson yields null the method falls through and returns null.
                var response = await client.PostAsync(address, requestBody);
                var content = response.Content;
                var result = await content.ReadAsStringAsync();
                var token = AccessToken.FromJson(result);
                if (token != null)
                    return token;
            }
            return null;
        }

        /// <summary>
        /// Returns true only for a 2xx status. Network errors from PostAsync are not caught here
        /// and reach the caller, which in RegisterPage goes through WebClientHelper.InvokeSafe.
        /// </summary>
        public static async Task<bool> Register(UserRegistrationDto user)
        {
            using (var client = new HttpClient())
            {
                var address = $"{StringConstants.RootApiUrl}api/user/register";

                var content = new StringContent(user.ToJson(), System.Text.Encoding.UTF8, "application/json");
                var response = await client.PostAsync(address, content);

                return response.IsSuccessStatusCode;
            }
        }
    }
}
