/*
 * Runs the app's user journeys end to end. Each test gets a phone from TestShop.Launch, which
 * clears the saved member and turns the network switch back on. The test drives the phone with
 * text commands such as tap, type, scan, push, network and restart. It then checks the screen text
 * that each Do returns for markers like "== PageName", "label:", "qr:" and "alert:". Some tests
 * also read Settings, Application.Current.Properties or the Shop that TestShop.Start returns. That
 * Shop is a single instance for the whole run, so members registered by one test remain for the
 * tests that follow.
 */
using System;
using System.IO;
using GarraVio.Helpers;
using GarraVio.Models;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using ZXing;

namespace GarraVio.Tests
{
    /// <summary>
    /// Each job run on the phone through GarraVioActivity, against the in-process ShopServer.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// The welcome screen of the member signing in as ivan is expected to show this line.
        /// Substring(4) drops the four characters "qr: " to leave the bare link, which the share
        /// test compares against the decoded PNG and the shared text.
        /// </summary>
        const string IvanLink = "qr: http://shop.example/clients/registration/?parentXML=1001";

        [Fact]
        public void StartShowsLoginWithTheDeviceIdFromGcm()
        {
            // Launch is given no page name and the saved credentials are empty, so the first
            // screen must be the login page. The device id has to be in the application properties
            // before anyone signs in.
            var phone = TestShop.Launch();

            Assert.Contains("== LoginPage", phone.Screen);
            Assert.False(string.IsNullOrEmpty((string)Application.Current.Properties["DeviceId"]));
            Assert.Equal(DeviceType.Android, Application.Current.Properties["DeviceType"]);
        }

        [Fact]
        public void SignInAlertsOnMissingOrWrongCredentialsThenOpensWelcome()
        {
            // Start is called here only to get the Shop so that Devices can be checked later;
            // Launch calls it again and gets the same instance.
            var shop = TestShop.Start();
            var phone = TestShop.Launch();

            // The checks run in order: an empty login is reported first, and the password check is
            // reached only after a login has been typed.
            Assert.Contains("alert: Ошибка: Пустой логин", phone.Do("tap Войти"));
            phone.Do("type usernameEntry Ivan");
            Assert.Contains("alert: Ошибка: Пустой пароль", phone.Do("tap Войти"));
            // A wrong password must leave the login page open, with its Войти button still there
            // for another try.
            var wrong = phone.SignIn("Ivan", "wrong1");
            Assert.Contains("alert: Ошибка: Неверный логин или пароль", wrong);
            Assert.Contains("button: Войти", wrong);

            var welcome = phone.SignIn("Ivan", "ivan123");
            Assert.Contains("== WelcomePage", welcome);
            Assert.Contains("label: Иван", welcome);
            Assert.Contains(IvanLink, welcome);
            // "Ivan" was typed, but the stored login is expected in lower case. The shop matches
            // logins ignoring case, so the stored value is not simply the typed text.
            Assert.Equal("ivan", Settings.CurrentUserLogin);
            // A successful sign-in must also register the phone's device id through the adddevice
            // endpoint.
            Assert.Contains((string)Application.Current.Properties["DeviceId"], shop.Devices);
        }

        [Fact]
        public void SavedCredentialsSignInAutomaticallyAtTheNextStart()
        {
            var phone = TestShop.Launch();
            phone.SignIn("maria", "maria123");

            // Launch is not called again, so the credentials saved by the sign-in above survive
            // the restart and trigger the automatic sign-in.
            var screen = phone.Do("restart");

            Assert.Contains("== WelcomePage", screen);
            Assert.Contains("label: Мария", screen);
        }

        [Fact]
        public void SignOutClearsTheMemberAndDeletesTheDevice()
        {
            var shop = TestShop.Start();
            var phone = TestShop.Launch();
            phone.SignIn("ivan", "ivan123");

            Assert.Contains("== LoginPage", phone.Do("tap Выйти"));
            // Sign-out has to clear the stored member and password. The restart at the end proves
            // that nothing is left to sign in with automatically.
            Assert.Null(Settings.CurrentUser);
            Assert.Equal(string.Empty, Settings.CurrentUserPassword);
            Assert.DoesNotContain((string)Application.Current.Properties["DeviceId"], shop.Devices);
            Assert.Contains("== LoginPage", phone.Do("restart"));
        }

        [Fact]
        public void ScanOfAnInviterLinkOpensRegisterWithTheirNameAndOtherCodesAlert()
        {
            var phone = TestShop.Launch();
            phone.Do("tap Регистрация");
            phone.Do("tap По QR-коду пригласителя");

            // The link must match the shop's registration address. The right parentXML on another
            // host is still rejected.
            Assert.Contains("alert: Ошибка: Неверный QR код", phone.Do("scan http://example.org/?parentXML=1001"));
            // An inviter number that matches no member still opens the register page without
            // crashing.
            var unknown = phone.Do("scan http://shop.example/clients/registration/?parentXML=999999");
            Assert.Contains("== RegisterPage", unknown);
            Assert.DoesNotContain("crash", unknown);
            // Going back and tapping the QR button again starts a fresh scan for the second code.
            phone.Do("back");
            phone.Do("tap По QR-коду пригласителя");
            var register = phone.Do("scan http://shop.example/clients/registration/?parentXML=1002");

            Assert.Contains("== RegisterPage", register);
            Assert.Contains("label: Мария Иванова", register);
        }

        [Fact]
        public void InviterSearchLeavesOutMembersWhoAcceptNoRequestsAndOpensRegisterForThePickedOne()
        {
            var phone = TestShop.Launch();
            phone.Do("tap Регистрация");
            phone.Do("tap Найти пригласителя");
            phone.Do("type SearchFor zzz");
            // Found members are listed as numbered lines, so the absence of "1. " means the list
            // is empty.
            Assert.DoesNotContain("1. ", phone.Do("submit SearchFor"));

            // The server's Search does no Norequest filtering, so leaving out the member named
            // Олег falls to the app. The order Иван before Мария is part of the expectation.
            phone.Do("type SearchFor ов");
            var found = phone.Do("submit SearchFor");
            Assert.Contains("1. Иван Петров", found);
            Assert.Contains("2. Мария Иванова", found);
            Assert.DoesNotContain("Олег", found);

            // "pick 1" chooses the first numbered line, so the register page must show Иван Петров
            // as the inviter.
            var register = phone.Do("pick 1");
            Assert.Contains("== RegisterPage", register);
            Assert.Contains("label: Иван Петров", register);
        }

        [Fact]
        public void RegisterListsEveryFailedRuleInOneAlertAndRefusesATakenLogin()
        {
            var phone = TestShop.Launch();
            phone.Do("tap Регистрация");
            phone.Do("tap Через технический офис");

            // Every failed rule is joined into one alert, one rule per line. Removing "\r" lets
            // the check pass whether lines end in "\r\n" or "\n".
            Assert.Contains("alert: Ошибка: Пустой логин\nПустой пароль\nПустой e-mail", phone.Do("tap Зарегистрироваться").Replace("\r", ""));
            phone.Do("type LoginEntry maria");
            phone.Do("type PasswordEntry abc");
            phone.Do("type ConfirmPasswordEntry abd");
            phone.Do("type EmailEntry maria@");
            // "abc" fails three rules at once: it differs from "abd", it is only 3 characters long
            // where more than 5 are required, and "maria@" is not a valid address.
            Assert.Contains("Пароли не совдпадают\nДлина пароля должна быть больше 5\nНекорректный email", phone.Do("tap Зарегистрироваться").Replace("\r", ""));

            // These values pass every local rule. The seed already has a member with the login
            // maria, so only the server can refuse it.
            phone.Do("type PasswordEntry maria123");
            phone.Do("type ConfirmPasswordEntry maria123");
            phone.Do("type EmailEntry maria2@mail.example");
            phone.Do("network off");
            var offline = phone.Do("tap Зарегистрироваться");
            Assert.Contains("alert: Ошибка: Пожалуйста, проверьте интернет соединение", offline);
            // The trailing newline makes the button the whole line. Its presence shows the page
            // stayed open after the failure.
            Assert.Contains("button: Зарегистрироваться\n", offline.Replace("\r", ""));
            phone.Do("network on");
            var taken = phone.Do("tap Зарегистрироваться");
            // The shop answers a taken login with HTTP 400 and its own text. The app is expected
            // to show its generic failure message instead.
            Assert.Contains("alert: Ошибка: Регистрация не удалась, попробуйте позднее", taken);
            Assert.Contains("button: Зарегистрироваться\n", taken.Replace("\r", ""));
        }

        [Fact]
        public void TechOfficeRegistrationHidesTheInviterAndRegistersUnderTheTechOffice()
        {
            var shop = TestShop.Start();
            var phone = TestShop.Launch();
            phone.Do("tap Регистрация");
            var register = phone.Do("tap Через технический офис");
            // The inviter label "Пригласил" must not appear at all on the tech-office route.
            Assert.DoesNotContain("Пригласил", register);

            phone.Do("type FirstNameEntry Пётр");
            phone.Do("type LoginEntry petr");
            phone.Do("type PasswordEntry petr123");
            phone.Do("type ConfirmPasswordEntry petr123");
            phone.Do("type EmailEntry petr@mail.example");
            var welcome = phone.Do("tap Зарегистрироваться");

            var member = shop.FindByLogin("petr");
            // The tech-office member has XmlId "1", so the new member's ParentXmlId is "1". The
            // shop gives the new member an XmlId one above the highest numeric XmlId, and the
            // welcome QR line must carry it.
            Assert.Equal("1", member.ParentXmlId);
            Assert.Contains("label: Пётр", welcome);
            Assert.Contains("qr: http://shop.example/clients/registration/?parentXML=" + member.XmlId, welcome);
        }

        [Fact]
        public void ShareSendsTheQrCodeAsADecodablePngAndTheLinkAsText()
        {
            var phone = TestShop.Launch();
            phone.SignIn("ivan", "ivan123");

            var file = Path.Combine(Android.Host.Storage, "Download", "qrCode.png");
            // The old file is deleted first, so the decode below can only read a PNG written by
            // this tap.
            File.Delete(file);
            Assert.Contains("image/png android.intent.extra.STREAM=[file://" + file + "]", phone.Do("tap Отправить Qr-код"));
            using (var image = SKBitmap.Decode(file))
            {
                // The PNG's raw pixels are read as 32-bit BGRA, so ZXing decodes the image itself
                // rather than any text shown on screen.
                var source = new RGBLuminanceSource(image.Bytes, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
                Assert.Equal(IvanLink.Substring(4), new BarcodeReaderGeneric().Decode(source).Text);
            }

            Assert.Contains("text/plain android.intent.extra.TEXT=[" + IvanLink.Substring(4) + "]", phone.Do("tap Отправить ссылку"));
        }

        [Fact]
        public void AdvertisingOpensTheSiteAndWelcomeForASavedMemberElseLogin()
        {
            // The page name opens the advertising page directly instead of the normal start page.
            var phone = TestShop.Launch("AdvertisingPage");

            Assert.Contains("browser: http://shop.example/personal/client/adv_client.php", phone.Do("tap Перейти на сайт"));
            // No member is saved yet, so Далее leads to the login page.
            Assert.Contains("== LoginPage", phone.Do("tap Далее"));
            phone.SignIn("ivan", "ivan123");
            // After signing in, going back returns to the advertising page. Далее must now open
            // the welcome page, recognised by Ivan's QR line.
            phone.Do("back");
            Assert.Contains(IvanLink, phone.Do("tap Далее"));
        }

        [Fact]
        public void TappedPushOpensItsSectionAndAnUnknownPageTheDefault()
        {
            var phone = TestShop.Launch();

            // A push shows a numbered notification titled "GarraVio: " followed by its message,
            // and opening it goes to the page named in the push.
            Assert.Contains("notification 1: GarraVio: Скидки", phone.Do("push page=AdvertisingPage message=Скидки"));
            Assert.Contains("== AdvertisingPage", phone.Do("open 1"));
            phone.Do("push page=Nowhere message=Новости");
            // A page name the app does not know falls back to the default start, which is the
            // login page because no member is saved.
            Assert.Contains("== LoginPage", phone.Do("open 1"));
        }

        [Fact]
        public void OfflineSearchShowsTheConnectionAlertAndSendsNothing()
        {
            var phone = TestShop.Launch();
            phone.Do("tap Регистрация");
            phone.Do("tap Найти пригласителя");
            phone.Do("type SearchFor ов");
            phone.Do("network off");

            // The shop's middleware writes one Console line for each request it serves. Capturing
            // Console output therefore shows whether any request reached the server.
            var console = Console.Out;
            var requests = new StringWriter();
            Console.SetOut(requests);
            try
            {
                Assert.Contains("alert: Ошибка: Пожалуйста, проверьте интернет соединение", phone.Do("submit SearchFor"));
            }
            finally
            {
                // The original writer is restored in finally, so a failed assertion cannot leave
                // later output captured.
                Console.SetOut(console);
            }
            // An empty capture means the offline search sent no request at all.
            Assert.Equal(string.Empty, requests.ToString());
        }
    }
}
