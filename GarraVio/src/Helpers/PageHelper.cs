/*
 * Maps a SectionPage value to a newly constructed page each time it is called; App uses it to pick
 * the root page.
 */
using GarraVio.Models;
using GarraVio.Pages;
using Xamarin.Forms;

namespace GarraVio.Helpers
{
    public class PageHelper
    {
        public PageHelper()
        {
        }

        public static ContentPage GetPageByEnum(
            SectionPage sectionPage)
        {
            switch (sectionPage)
            {
                case (SectionPage.LoginPage):
                    return new LoginPage();

                case (SectionPage.AdvertisingPage):
                    return new AdvertisingPage();

                // Any value other than the two handled ones falls back to a new LoginPage, so the
                // method never returns null.
                default:
                    return new LoginPage();
            }
        }
    }
}
