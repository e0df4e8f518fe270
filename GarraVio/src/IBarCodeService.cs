/*
 * Declares a service that turns a text string into a QR code ImageSource that Xamarin.Forms can
 * show.
 */
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;


namespace GarraVio
{
    public interface IBarCodeService
    {
        ImageSource CreateQrCode(string text);
    }
}
