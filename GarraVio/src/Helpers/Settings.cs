/*
 * Persists app state in the cross-platform settings store. Each static property reads its key with
 * a fixed default and writes through AddOrUpdateValue. The current user is kept as a JSON string
 * through Newtonsoft; the login, password, active page and a general string are stored directly.
 * Nothing is cached, so every read goes to the store.
 */
using Plugin.Settings.Abstractions;

using Newtonsoft.Json;

using GarraVio.Models;

namespace GarraVio.Helpers
{
    public static class Settings
    {
        private const string
            SettingsKey = "settings_key";

        private static readonly string
            SettingsDefault = string.Empty;

        private const string
            ActivePageKey = "active_page_key";

        private static readonly SectionPage
            ActivePageDefault = SectionPage.LoginPage;

        private const string
            CurrentUserKey = "current_user_key";

        private static readonly string
            CurrentUserDefault = string.Empty;

        private const string 
            CurrentUserLoginKey = "current_user_login_key";

        private static readonly string
            CurrentUserLoginDefault = string.Empty;

        private const string
            CurrentUserPasswordKey = "current_user_password_key";

        private static readonly string
            CurrentUserPasswordDefault = string.Empty;

        /// <summary>
        /// Resolved on every access rather than captured, so each property uses whatever
        /// CrossSettings.Current returns at that moment.
        /// </summary>
        private static ISettings AppSettings
        {
            get { return Plugin.Settings.CrossSettings.Current; }
        }

        public static string GeneralSettings
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(SettingsKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(SettingsKey, value);
            }
        }

        public static SectionPage ActivePage
        {
            // Falls back to LoginPage when the key has never been written.
            get
            {
                return AppSettings.GetValueOrDefault(ActivePageKey, ActivePageDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ActivePageKey, value);
            }
        }

        public static UserSearchResponseModel CurrentUser
        {
            get
            {
                // Each read deserializes again and returns a new object, so changing its fields
                // has no effect on the store until the property is assigned again.
                var serialized = AppSettings.GetValueOrDefault(CurrentUserKey, CurrentUserDefault);

                return JsonConvert.DeserializeObject<UserSearchResponseModel>(serialized);
            }
            set
            {
                // Assigning null stores the JSON text null, which reads back as null.
                var serialized = JsonConvert.SerializeObject(value);

                AppSettings.AddOrUpdateValue(CurrentUserKey, serialized);
            }
        }

        public static string CurrentUserLogin
        {
            get
            {
                return AppSettings.GetValueOrDefault(CurrentUserLoginKey, CurrentUserLoginDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(CurrentUserLoginKey, value);
            }
        }

        public static string CurrentUserPassword
        {
            get
            {
                return AppSettings.GetValueOrDefault(CurrentUserPasswordKey, CurrentUserPasswordDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(CurrentUserPasswordKey, value);
            }
        }
    }
}
