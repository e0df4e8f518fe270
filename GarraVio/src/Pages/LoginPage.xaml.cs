/*
 * Signs a user in by checking the entered login and password, requesting an access token through
 * AuthenticationService, saving the credentials and token, loading the user's profile and then
 * swapping itself for a WelcomePage. If saved credentials exist, the constructor fills the entries
 * and starts the same login process on its own. While a request runs, the action buttons are
 * hidden, the spinner runs and both entries are disabled. Each failure branch turns them back on.
 */
namespace GarraVio.Pages
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using Newtonsoft.Json;
    using GarraVio.Constants;
    using GarraVio.Helpers;
    using GarraVio.Models;
    using GarraVio.Services;
    using Xamarin.Forms;
    using Settings = Helpers.Settings;

    /// <summary>
    /// Login page.
    /// </summary>
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoginPage"/> class.
        /// </summary>
        public LoginPage()
        {
            this.InitializeComponent();
            if (Settings.CurrentUserLogin != string.Empty && Settings.CurrentUserPassword != string.Empty)
            {
                this.usernameEntry.Text = Settings.CurrentUserLogin;
                this.passwordEntry.Text = Settings.CurrentUserPassword;
                // LoginProcess is async void, so the constructor does not wait for it and the page
                // is returned while the login is still running.
                this.LoginProcess();
            }
            else
            {
                // Saved credentials are missing, so the form is shown ready for manual input.
                this.ActionButtons.IsVisible = true;
                this.ActivityIndicator.IsRunning = false;
                this.passwordEntry.IsEnabled = true;
                this.usernameEntry.IsEnabled = true;
            }
        }

        /// <summary>
        /// Transfers to registration page.
        /// </summary>
        /// <param name="sender"> Button. </param>
        /// <param name="e"> Event null. </param>
        private async void OnRegisterButtonClicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new RegistrationMethodPage());
        }

        /// <summary>
        /// Login Button Clicked.
        /// </summary>
        /// <param name="sender"> Button. </param>
        /// <param name="e"> Event null. </param>
        private async void OnLoginButtonClicked(object sender, EventArgs e)
        {
            this.LoginProcess();
        }

        /// <summary>
        /// Login method.
        /// </summary>
        public async void LoginProcess()
        {
            // Empty or null input stops here with an alert, before any control is locked, so no
            // state needs restoring.
            if (string.IsNullOrEmpty(this.usernameEntry.Text))
            {
                await this.DisplayAlert("Ошибка", "Пустой логин", "Ok");
                return;
            }

            if (string.IsNullOrEmpty(this.passwordEntry.Text))
            {
                await this.DisplayAlert("Ошибка", "Пустой пароль", "Ok");
                return;
            }

            this.ActionButtons.IsVisible = false;
            this.ActivityIndicator.IsRunning = true;
            this.passwordEntry.IsEnabled = false;
            this.usernameEntry.IsEnabled = false;

            // The login is lowercased and then trimmed, so " Ivan " becomes "ivan". That
            // normalized form is both sent and saved, while the password is used exactly as typed.
            var userLogin = this.usernameEntry.Text.ToLowerInvariant();
            userLogin = userLogin.Trim();
            var result = await WebClientHelper.InvokeSafe(() => AuthenticationService.GetAccessToken(userLogin, this.passwordEntry.Text), null);
            if (result.IsSuccess)
            {
                // Credentials are persisted only after the token request succeeds, so the next
                // LoginPage constructor can sign in again automatically.
                Settings.CurrentUserLogin = userLogin;
                Settings.CurrentUserPassword = this.passwordEntry.Text;
                var token = result.Result;
                // The token and the logged-in flag are set before the profile lookup below, and
                // they stay set even if that lookup fails.
                Application.Current.Properties["AccessToken"] = token.access_token;
                App.IsUserLoggedIn = true;
                var userResult = await WebClientHelper.InvokeSafe(() => SearchService.GetNameByLogin(userLogin), this);
                if (userResult.IsSuccess)
                {
                    var user = userResult.Result;
                    Settings.CurrentUser = user;
                    var welcomePage = new WelcomePage(user);
                    // Inserting WelcomePage beneath this page and then popping leaves WelcomePage
                    // in this page's place, so Back does not return to the login form.
                    this.Navigation.InsertPageBefore(welcomePage, this);
                    await this.Navigation.PopAsync();
                    // These casts expect DeviceId and DeviceType to already be in
                    // Application.Current.Properties. A missing key makes the dictionary indexer
                    // throw.
                    var deviceId = (string)Application.Current.Properties["DeviceId"];
                    var deviceType = (DeviceType)Application.Current.Properties["DeviceType"];
                    await PushService.PostDeviceId(deviceId, deviceType, this);

                    // A previously stored unregistered device id is deleted only after the current
                    // device id has been posted.
                    if (Application.Current.Properties.ContainsKey("UnregisteredDeviceId"))
                    {
                        var unregisteredDeviceId = (string)Application.Current.Properties["UnregisteredDeviceId"];
                        await PushService.DeleteDeviceId(unregisteredDeviceId, this);
                    }
                }
                else
                {
                    // Profile lookup failed: the controls are re-enabled with both entries kept,
                    // and no alert is shown here.
                    this.ActionButtons.IsVisible = true;
                    this.ActivityIndicator.IsRunning = false;
                    this.passwordEntry.IsEnabled = true;
                    this.usernameEntry.IsEnabled = true;
                }
            }
            else
            {
                // Wrong credentials: after the alert is dismissed the form is unlocked and only
                // the password is cleared, so the login can be reused.
                await this.DisplayAlert("Ошибка", "Неверный логин или пароль", "Ok");

                this.ActionButtons.IsVisible = true;
                this.ActivityIndicator.IsRunning = false;
                this.passwordEntry.IsEnabled = true;
                this.usernameEntry.IsEnabled = true;
                this.passwordEntry.Text = string.Empty;
            }
        }
    }
}
