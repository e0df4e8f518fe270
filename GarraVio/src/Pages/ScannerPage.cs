/*
 * Full-screen QR scanner with an overlay and a torch toggle. It accepts only registration links
 * under RootHostUrl, takes the inviter id after the '=' and replaces itself with RegisterPage.
 * Scanning runs only while the page is on screen.
 */
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using System;
using GarraVio.Constants;

namespace GarraVio.Pages
{

    public class ScannerPage : ContentPage
    {
        ZXingScannerView zxing;
        ZXingDefaultOverlay overlay;

        public ScannerPage()
        {
            zxing = new ZXingScannerView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            zxing.OnScanResult += (result) =>
                Device.BeginInvokeOnMainThread(async () => {
                    // Analysis is switched off first, so further frames raise no more results
                    // while the alert or navigation is pending.
                    zxing.IsAnalyzing = false;
                    var isValidQr = result.Text.StartsWith(StringConstants.RootHostUrl + "/clients/registration/?parentXML=");

                    if (!isValidQr)
                    {
                        await DisplayAlert("Ошибка", "Неверный QR код", "OK");
                        // Analysis resumes only after the alert has been dismissed.
                        zxing.IsAnalyzing = true;
                        return;
                    }

                    // The prefix check guarantees an '=', so index 1 exists; for example, a link
                    // ending in parentXML=12345 yields 12345.
                    var xmlId = result.Text.Split('=')[1];
                    // Same replace-then-pop step as the inviter search, so going back does not
                    // return to the scanner.
                    Navigation.InsertPageBefore(new RegisterPage(xmlId), this);
                    await Navigation.PopAsync();
                });

            overlay = new ZXingDefaultOverlay
            {
                TopText = "Наведите камеру на QR код пригласителя",
                BottomText = "Сканирование произойдет автоматически",
                ShowFlashButton = zxing.HasTorch,
            };
            overlay.FlashButtonClicked += (sender, e) =>
            {
                zxing.IsTorchOn = !zxing.IsTorchOn;
            };

            // Both children share the single default cell, and the overlay, added last, draws on
            // top of the camera view.
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    zxing,
                    overlay
                }
            };

            Content = grid;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            zxing.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            zxing.IsScanning = false;
            base.OnDisappearing();
        }
    }
}
