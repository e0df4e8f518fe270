/*
 * Starts the shop server once inside the test process and points the default HttpClient proxy at
 * it, so the app's requests to the shop hosts reach this server. It resets the phone's saved
 * member and network switch before each launch, and adds a helper that signs in through the login
 * page.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using GarraVio.Helpers;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Plugin.Connectivity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarraVio.Tests
{
    /// <summary>
    /// The ShopServer in-process, reached through the proxy setting, and a phone started on a clean state.
    /// </summary>
    static class TestShop
    {
        static WebApplication server;

        public static Shop Start()
        {
            if (server == null)
            {
                // Port 0 lets the operating system pick a free port. Urls reports the address
                // actually bound once StartAsync has finished.
                server = ShopServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
                server.StartAsync().Wait();
                // Proxied requests keep their original shop host, which the server logs while
                // serving them on the local address.
                HttpClient.DefaultProxy = new WebProxy(server.Urls.First());
            }
            return server.Services.GetRequiredService<Shop>();
        }

        public static Phone Launch(string page = null)
        {
            Start();
            // These stores outlive a phone, so they are cleared here to stop a member saved by an
            // earlier test from signing in automatically.
            Settings.CurrentUser = null;
            Settings.CurrentUserLogin = string.Empty;
            Settings.CurrentUserPassword = string.Empty;
            CrossConnectivity.Current.IsConnected = true;
            return new Phone(page);
        }

        public static string SignIn(this Phone phone, string login, string password)
        {
            phone.Do("type usernameEntry " + login);
            phone.Do("type passwordEntry " + password);
            // Returns the screen after the tap, whether that shows an alert or the next page.
            return phone.Do("tap Войти");
        }
    }
}
