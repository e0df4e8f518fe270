/*
 * Shows the signed-in user's greeting and a QR code over a full-page background image. The QR code
 * encodes a registration link built from RootHostUrl and the user's XmlId. Two buttons publish
 * either the QR bitmap or the link text through MessagingCenter under "ShareImage" and
 * "ShareText", and the actual sharing is left to whoever subscribes to those messages. The logout
 * button clears the stored user data and deregisters the device from push. It then rebuilds the
 * navigation stack so that a fresh LoginPage is the only page left.
 */
namespace GarraVio.Pages
{
    using System;
    using System.Linq;
    using GarraVio.Constants;
    using GarraVio.Helpers;
    using GarraVio.Models;
    using GarraVio.Services;
    using Xamarin.Forms;
    using ZXing.Net.Mobile.Forms;

    /// <summary>
    /// WelcomePage.
    /// </summary>
    public class WelcomePage : ContentPage
    {
        private ZXingBarcodeImageView barcode;
        private UserSearchResponseModel user;

        /// <summary>
        /// Initializes a new instance of the <see cref="WelcomePage"/> class.
        /// </summary>
        /// <param name="user"> User. </param>
        public WelcomePage(UserSearchResponseModel user)
        {
            this.user = user;
            this.barcode = new ZXingBarcodeImageView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            this.barcode.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
            this.barcode.BarcodeOptions.Width = 180;
            this.barcode.BarcodeOptions.Height = 180;
            // For an XmlId of 42, the value is RootHostUrl followed by
            // "/clients/registration/?parentXML=42". The link-share button sends this same string.
            this.barcode.BarcodeValue = StringConstants.RootHostUrl + string.Format("/clients/registration/?parentXML={0}", user.XmlId);

            var stack = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10, 10) };
            var grid = new Grid();
            Image image = new Image()
            {
                Source = ImageSource.FromFile("MBackground.png"), Aspect = Aspect.AspectFill,
            };

            // Both children share the grid's single cell, and the image is added first so the
            // stack is drawn on top of it.
            grid.Children.Add(image);
            grid.Children.Add(stack);
            stack.Children.Add(new Label { Text = "Добро пожаловать,", HorizontalOptions = LayoutOptions.Center, FontSize = 16, TextColor = Color.White });
            stack.Children.Add(new Label { Text = user.FirstName, HorizontalOptions = LayoutOptions.Center, FontSize = 16, TextColor = Color.White });
            stack.Children.Add(new Label { Text = "Ваш QR код", HorizontalOptions = LayoutOptions.Center, FontSize = 16, TextColor = Color.White });
            stack.Children.Add(this.barcode);
            // The bitmap is produced once, at construction, by the platform's IBarCodeService from
            // the same link. The share button sends this instance.
            var qrImage = DependencyService.Get<IBarCodeService>().CreateQrCode(this.barcode.BarcodeValue);
            var shareQrCodeButton = new Button
            {
                Text = "Отправить Qr-код",
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                WidthRequest = 230,
            };
            shareQrCodeButton.Clicked += async (sender, e) =>
            {
                // The bitmap object itself is the message sender, so only subscribers registered
                // for "ShareImage" with that sender type receive it.
                MessagingCenter.Send(qrImage, "ShareImage");
            };

            stack.Children.Add(shareQrCodeButton);
            var linkShareButton = new Button
            {
                Text = "Отправить ссылку",
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                WidthRequest = 230,
            };
            linkShareButton.Clicked += async (sender, e) =>
            {
                MessagingCenter.Send(this.barcode.BarcodeValue, "ShareText");
            };

            stack.Children.Add(linkShareButton);
            var logoutButton = new Button
            {
                Text = "Выйти",
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                WidthRequest = 230,
            };
            logoutButton.Clicked += async (sender, e) =>
            {
                // ClearUserInfo empties the saved login and password before its first await. The
                // new LoginPage built on the next line therefore finds no credentials and shows
                // the form instead of signing in again.
                this.ClearUserInfo();
                // Placing the new LoginPage before the current root and then popping to root
                // leaves it as the only page on the stack.
                this.Navigation.InsertPageBefore(new LoginPage(), this.Navigation.NavigationStack.First());
                await this.Navigation.PopToRootAsync();
            };

            stack.Children.Add(logoutButton);
            this.Content = grid;
        }

        /// <summary>
        /// Clears currient user info.
        /// </summary>
        private async void ClearUserInfo()
        {
            Settings.CurrentUser = null;
            Helpers.Settings.CurrentUserLogin = string.Empty;
            Helpers.Settings.CurrentUserPassword = string.Empty;
            var deviceId = (string)Application.Current.Properties["DeviceId"];
            // The device is deregistered from push. The logout handler does not wait for this call
            // because ClearUserInfo is async void.
            await PushService.DeleteDeviceId(deviceId, this);
        }
    }
}
