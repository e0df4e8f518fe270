/*
 * Names the app's navigable sections; the values run implicitly from 0 for WelcomePage to 6 for
 * Notification.
 */
namespace GarraVio.Models
{
    public enum SectionPage
    {
        WelcomePage,
        LoginPage,
        RegisterPage,
        ScannerPage,
        WelcomPage,
        AdvertisingPage,
        Notification
    }
}
