using System;
using System.Text;
using GarraVio.Helpers;

namespace GarraVio.Services
{
    /// <summary>
    /// Basic credentials of the signed-in member, from the saved settings; empty before sign-in.
    /// </summary>
    public static class AuthorizationService
    {
        public static string CurrentLogin => Settings.CurrentUserLogin;

        public static string Authorization => string.IsNullOrEmpty(CurrentLogin)
            ? string.Empty
            : Convert.ToBase64String(Encoding.UTF8.GetBytes(CurrentLogin + ":" + Settings.CurrentUserPassword));
    }
}
