// Stand-in for the Forms views of ZXing.Net.Mobile (not served): the phone's camera delivers a code
// through RaiseScanResult; the barcode view keeps its value, which the phone shows.
using System;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        public bool IsAnalyzing { get; set; } = true;

        /// <summary>
        /// Always false here; the library reports whether the device camera has a torch.
        /// </summary>
        public bool HasTorch => false;

        public bool IsTorchOn { get; set; }

        public void RaiseScanResult(Result result)
        {
            if (IsScanning && IsAnalyzing)
                OnScanResult?.Invoke(result);
        }
    }

    public class ZXingDefaultOverlay : Grid
    {
        readonly Label top = new Label(), bottom = new Label();
        readonly Button flash = new Button { Text = "Flash", IsVisible = false };

        public ZXingDefaultOverlay()
        {
            Children.Add(top);
            Children.Add(bottom);
            Children.Add(flash);
            flash.Clicked += (sender, e) => FlashButtonClicked?.Invoke(flash, e);
        }

        public event EventHandler FlashButtonClicked;

        public string TopText { get => top.Text; set => top.Text = value; }

        public string BottomText { get => bottom.Text; set => bottom.Text = value; }

        public bool ShowFlashButton { get => flash.IsVisible; set => flash.IsVisible = value; }
    }

    public class ZXingBarcodeImageView : Image
    {
        public BarcodeFormat BarcodeFormat { get; set; }

        public EncodingOptions BarcodeOptions { get; set; } = new EncodingOptions();

        public string BarcodeValue { get; set; }
    }
}
