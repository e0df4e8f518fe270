/*
 * Calls the app's services directly against the in-process shop. The tests cover the token,
 * registration, member lookups by login, XmlId or the tech office, search, and adding and removing
 * push devices. After a call, some tests read the shared Shop to check what the server stored.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using GarraVio.Constants;
using GarraVio.Helpers;
using GarraVio.Models;
using GarraVio.Services;
using Newtonsoft.Json;
using Xunit;

namespace GarraVio.Tests
{
    /// <summary>
    /// The app's services against the in-process ShopServer.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this runs before each one. Only the
        /// first call actually starts the server.
        /// </summary>
        public ServiceTests() => TestShop.Start();

        [Fact]
        public async Task TokenForGoodCredentialsOnlyAnErrorOtherwise()
        {
            var token = await AuthenticationService.GetAccessToken("ivan", "ivan123");

            Assert.False(string.IsNullOrEmpty(token.access_token));
            // For a wrong password the shop replies with HTTP 400 and plain text, not JSON, so
            // reading the token fails. ThrowsAnyAsync also accepts subclasses such as Newtonsoft's
            // reader exception.
            await Assert.ThrowsAnyAsync<JsonException>(() => AuthenticationService.GetAccessToken("ivan", "wrong"));
        }

        [Fact]
        public async Task RegisteredMemberIsFoundByLoginUnderTheSponsor()
        {
            var user = new UserRegistrationDto { login = "svc.anna", password = "anna123", confirmPassword = "anna123", email = "anna@mail.example", firstname = "Анна", ParentXmlId = "1002" };

            Assert.True(await AuthenticationService.Register(user));
            // A second registration with the same login must fail, because the shop refuses a
            // login already taken.
            Assert.False(await AuthenticationService.Register(user));
            var xmlId = await SearchService.GetXmlIdByLogin("svc.anna");
            // Start returns the same Shop that served the request, so the stored member can be
            // checked for the sponsor given as ParentXmlId.
            Assert.Equal("1002", TestShop.Start().FindByXmlId(xmlId).ParentXmlId);
        }

        [Fact]
        public async Task SearchLeavesOutMembersWhoAcceptNoRequestsAndGivesNullOnNoMatch()
        {
            var found = await SearchService.SearchUsers("ов");

            Assert.Contains(found, u => u.Login == "ivan");
            Assert.DoesNotContain(found, u => u.Login == "oleg");
            // The shop sends the literal null payload when nothing matches, and the service must
            // turn that into null rather than an empty list.
            Assert.Null(await SearchService.SearchUsers("nobody-like-this"));
        }

        [Fact]
        public async Task TechOfficeAndMemberByXmlIdOrLogin()
        {
            Assert.Equal("Иван", (await SearchService.GetNameByLogin("Ivan")).FirstName);
            Assert.Equal("1", (await SearchService.GetTechOfficeUserInfo()).XmlId);
            Assert.Equal("Мария", (await SearchService.GetUserInfoByXmlId("1002")).FirstName);
            // An unknown XmlId also gets the null payload, which must come back as null.
            Assert.Null(await SearchService.GetUserInfoByXmlId("999999"));
        }

        [Fact]
        public async Task PushDevicesAreAddedAndDeletedOnTheServer()
        {
            var added = await PushService.PostDeviceId("svc-device", DeviceType.Android, null);

            Assert.True(added.IsSuccess);
            Assert.Contains("svc-device", TestShop.Start().Devices);
            await PushService.DeleteDeviceId("svc-device", null);
            Assert.DoesNotContain("svc-device", TestShop.Start().Devices);
            // No route exists for api/push/none, so the server answers 404 and the result must be
            // a failure.
            Assert.False((await WebClientHelper.PostAsync(StringConstants.RootApiUrl + "api/push/none", new StringContent(""), null, true)).IsSuccess);
        }
    }
}
