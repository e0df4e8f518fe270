namespace GarraVio.Pages
{
    using System;

    using Xamarin.Forms;

    public partial class RegistrationMethodPage : ContentPage
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RegistrationMethodPage" />.
        /// </summary>
        public RegistrationMethodPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The on qr button clicked.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private async void OnQrButtonClicked(object sender, EventArgs e)
        {
            // Each choice pushes a page onto the stack, so Back from it returns to this method
            // list; PushAsync requires a hosting NavigationPage.
            await this.Navigation.PushAsync(new ScannerPage());
        }

        /// <summary>
        /// The on manual registration button clicked.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private async void OnManualRegistrationButtonClicked(object sender, EventArgs e)
        {
            // The manual route starts by finding an inviter rather than going straight to
            // RegisterPage.
            await this.Navigation.PushAsync(new InviterSearchPage());
        }

        /// <summary>
        /// The on manual tech office registration button clicked.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private async void OnManualTechOfficeRegistrationButtonClicked(object sender, EventArgs e)
        {
            // The technical-office route constructs RegisterPage with null, the only route here
            // that does.
            await this.Navigation.PushAsync(new RegisterPage(null));
        }
    }
}
