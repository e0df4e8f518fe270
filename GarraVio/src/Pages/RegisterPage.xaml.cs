/*
 * Registration screen that collects account details, checks them locally and submits them to the
 * server, linking the new account to a parent account identified by xmlId. If the constructor is
 * given xmlId, OnAppearing loads that user and shows their name as the inviter. Otherwise it takes
 * the id from SearchService.GetTechOfficeUserInfo and hides the inviter fields. The register
 * button disables the form, runs AreDetailsValid, then awaits Register and GetXmlIdByLogin in that
 * order. On success a WelcomePage becomes the navigation root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarraVio.Helpers;
using GarraVio.Models;
using GarraVio.Services;
using Xamarin.Forms;

namespace GarraVio.Pages
{
    public partial class RegisterPage : ContentPage
    {
        /// <summary>
        /// Parent account id sent as ParentXmlId; null or empty until OnAppearing fills it from the
        /// server.
        /// </summary>
        string xmlId;
        public RegisterPage(string xmlId = null)
        {
            InitializeComponent();
            this.xmlId = xmlId;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing runs on every appearance, so once xmlId has been filled here, later
            // appearances take the else branch.
            if (string.IsNullOrEmpty(xmlId))
            {
                var result = await WebClientHelper.InvokeSafe(SearchService.GetTechOfficeUserInfo, this);
                if (result.NullOrFailed)
                {
                    // On a failed lookup xmlId stays empty, so a registration sent afterwards
                    // carries no parent id.
                    return;
                }

                xmlId = result.Result.XmlId;

                InviterNameLabel.IsVisible = false;
                InviterName.IsVisible = false;
            }

            else
            {
                var result = await WebClientHelper.InvokeSafe(GetUserInfo, this);

                if (result.NullOrFailed)
                {
                    return;
                }

                var user = result.Result;
                InviterName.Text = $"{user.FirstName} {user.LastName}";
            }
        }

        async void OnRegisterButtonClicked(object sender, EventArgs e)
        {
            // The form stays disabled with the spinner running while requests are in flight, and
            // each failure path below restores both.
            RegistrationFormLayout.IsEnabled = false;
            ActivityIndicator.IsRunning = true;
            var userToRegister = new UserRegistrationDto
            {
                login = LoginEntry.Text,
                email = EmailEntry.Text,
                password = PasswordEntry.Text,
                confirmPassword = ConfirmPasswordEntry.Text,
                firstname = FirstNameEntry.Text,
                lastname = LastNameEntry.Text,
                middlename = MiddleNameEntry.Text,
                ParentXmlId = xmlId
            };
            // Validation trims userToRegister.email in place, so the trimmed address is the one
            // Register sends.
            var validate = AreDetailsValid(userToRegister);
            if (validate.IsSuccess)
            {
                var registrationComplete = await WebClientHelper.InvokeSafe(() => AuthenticationService.Register(userToRegister), this);
                if (!registrationComplete.IsSuccess)
                {
                    RegistrationFormLayout.IsEnabled = true;
                    ActivityIndicator.IsRunning = false;
                    return;
                }
                if (!registrationComplete.Result)
                {
                    RegistrationFormLayout.IsEnabled = true;
                    ActivityIndicator.IsRunning = false;
                    await DisplayAlert("Ошибка", "Регистрация не удалась, попробуйте позднее", "Ок");
                    return;
                }
                // The new account's id is fetched separately because Register only reports success
                // as a bool.
                var xmlIdResult = await WebClientHelper.InvokeSafe(() => SearchService.GetXmlIdByLogin(userToRegister.login), this);
                if (!xmlIdResult.IsSuccess)
                {
                    RegistrationFormLayout.IsEnabled = true;
                    ActivityIndicator.IsRunning = false;
                    return;
                }
                var rootPage = Navigation.NavigationStack.FirstOrDefault();

                if (rootPage != null)
                {
                    App.IsUserLoggedIn = true;
                    // The model carries the new user's own first name and id and is handed to
                    // WelcomePage.
                    var inviterUser = new UserSearchResponseModel { FirstName = userToRegister.firstname, XmlId = xmlIdResult.Result };

                    // Inserting WelcomePage below the current first page and then popping to root
                    // leaves WelcomePage as the only page on the stack.
                    Navigation.InsertPageBefore(new WelcomePage(inviterUser), Navigation.NavigationStack.First());
                    await Navigation.PopToRootAsync();
                }
            }
            else
            {
                // validate.Result holds every collected error, shown one per line.
                await DisplayAlert("Ошибка", string.Join("\n", validate.Result), "Ок");
                RegistrationFormLayout.IsEnabled = true;
                ActivityIndicator.IsRunning = false;
            }
        }

        /// <summary>
        /// Checks every rule and collects all failures rather than stopping at the first, and
        /// Result is null on success. For example, password "abc12" (length 5) with confirmation
        /// "abc13" yields both the mismatch and the length error. A null confirmation also counts
        /// as a mismatch, because Equals(null) is false. Password checks are skipped entirely when
        /// the password is blank.
        /// </summary>
        OperationResult<List<string>> AreDetailsValid(UserRegistrationDto user)
        {
            var errors = new List<string>();

            if (string.IsNullOrWhiteSpace(user.login))
                errors.Add("Пустой логин");

            if (string.IsNullOrWhiteSpace(user.password))
                errors.Add("Пустой пароль");
            else
            {
                if (!user.password.Equals(user.confirmPassword))
                    errors.Add("Пароли не совдпадают");

                if (user.password.Length <= 5)
                    errors.Add("Длина пароля должна быть больше 5");
            }

            if (string.IsNullOrWhiteSpace(user.email))
                errors.Add("Пустой e-mail");
            else
            {
                user.email = user.email.Trim();
                if (!ValidationHelper.IsValidEmail(user.email))
                    errors.Add("Некорректный email");
            }

            if (errors.Count > 0)
                return new OperationResult<List<string>> { IsSuccess = false, Result = errors, ResultMessage = "Ошибка" };
            return new OperationResult<List<string>> { IsSuccess = true, ResultMessage = "Успешно" };
        }

        /// <summary>
        /// Wraps the lookup as a parameterless delegate for InvokeSafe, reading xmlId when it is
        /// called.
        /// </summary>
        async Task<UserSearchResponseModel> GetUserInfo()
        {
            return await SearchService.GetUserInfoByXmlId(xmlId);
        }
    }
}
