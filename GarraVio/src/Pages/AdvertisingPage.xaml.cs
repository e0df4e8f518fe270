namespace GarraVio.Pages
{
    using System;

    using GarraVio.Constants;
    using GarraVio.Helpers;

    using Xamarin.Forms;

    public partial class AdvertisingPage : ContentPage
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AdvertisingPage" />.
        /// </summary>
        public AdvertisingPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The on go to site button clicked.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnGoToSiteButtonClicked(object sender, EventArgs e)
        {
            // RootHostUrl must be absolute, or the Uri constructor throws UriFormatException; the
            // path is appended as is.
            Uri uri = new Uri(StringConstants.RootHostUrl + "/personal/client/adv_client.php");
            // Opens the system browser; the app stays on this page.
            Device.OpenUri(uri);
        }

        /// <summary>
        /// The on go to welcome button clicked.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private async void OnGoToWelcomeButtonClicked(object sender, EventArgs e)
        {
            // A non-null CurrentUser counts as signed in; both branches push, so Back returns
            // here.
            if (Settings.CurrentUser != null)
            {
                await this.Navigation.PushAsync(new WelcomePage(Settings.CurrentUser));
            }
            else
            {
                await this.Navigation.PushAsync(new LoginPage());
            }
        }
    }
}
