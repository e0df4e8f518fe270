/*
 * Builds the root navigation stack from a chosen section page, defaulting to login, and keeps a
 * static logged-in flag that lives only in memory.
 */
using GarraVio.Helpers;
using GarraVio.Models;
using Xamarin.Forms;

namespace GarraVio
{
    public class App : Application
	{
        public App(
            SectionPage page = SectionPage.LoginPage)
	    {
            var mainPage = Helpers.PageHelper.GetPageByEnum(page);

		    // Wrapping the page in a NavigationPage gives pages a stack to insert into and pop
		    // from.
		    MainPage = new NavigationPage(mainPage);
	    }

        public static bool IsUserLoggedIn { get; set; }

        protected override void OnStart()
        {
        }

		protected override void OnSleep()
		{
        }

		protected override void OnResume()
		{
        }
	}
}
