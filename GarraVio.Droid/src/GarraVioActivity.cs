/*
 * Starts the app on Android: it checks and registers the device for push messages, initialises
 * Xamarin.Forms and loads the Forms App at a section taken from the launching intent. Share
 * requests published through MessagingCenter as "ShareImage" or "ShareText" become Android chooser
 * intents, and an image is first written as a PNG file in the public Downloads folder.
 * DroidBarCodeService is registered as the Forms dependency that renders text as a 300 by 300 QR
 * code image.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarraVio.Models;
using Gcm.Client;
using ZXing.Net.Mobile.Forms.Android;
using ZXing.Net.Mobile.Android;
using ZXing.Common;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Java.IO;
using Android.Locations;
using System.IO;
using Xamarin.Forms;

[assembly: Dependency(typeof(GarraVio.Droid.DroidBarCodeService))]

namespace GarraVio.Droid
{
  [Activity (Label = "GarraVio", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class GarraVioActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity
	{
		const int ShareImageId = 1000;
		const int ShareTextId = 1001;

		public GarraVioActivity ()
		{
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// Check to ensure everything's setup right
			GcmClient.CheckDevice (this);
			GcmClient.CheckManifest (this);

			// Register for push notifications
			GcmClient.Register (this, GcmBroadcastReceiver.SENDER_IDS);
			global::Xamarin.Forms.Forms.Init (this, bundle);
			Platform.Init ();

			// These subscriptions last for the activity's lifetime, because they are made once in
			// OnCreate and never removed.
			MessagingCenter.Subscribe<ImageSource> (this, "ShareImage", ShareImage);
			MessagingCenter.Subscribe<String> (this, "ShareText", ShareText);

			// Sends the launch intent through the same path as later intents, so the first start
			// and later intents choose the page the same way.
			OnNewIntent (Intent);
		}

		protected override void OnNewIntent (Intent intent)
		{
			var extras = intent.Extras;
			// This page is used when there are no extras or no "page" key.
			SectionPage page = SectionPage.Notification;

			if (extras != null) {
				if (extras.ContainsKey ("page")) {
					string stringPage = extras.GetString ("page");
					// If parsing fails, TryParse sets page to default(SectionPage), so an unknown
					// name does not keep Notification.
					Enum.TryParse<SectionPage> (stringPage, out page);
				}
			}

			// Every intent builds a new App and replaces the one already loaded.
			LoadApplication (new App (page));		
		}

		public override void OnRequestPermissionsResult (int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			PermissionsHandler.OnRequestPermissionsResult (requestCode, permissions, grantResults);
		}

    async void ShareText(string text)
    {
      Intent sendIntent = new
         Intent(Intent.ActionSend);
      sendIntent.SetType("text/plain");
      sendIntent.PutExtra(Intent.ExtraText, text);
      Intent chooserIntent = Intent.CreateChooser(sendIntent, "Share via");
      StartActivityForResult(chooserIntent, ShareTextId);
    }

    async void ShareImage(ImageSource imageSource)
    {
      Intent shareIntent = new Intent(Intent.ActionSend);
      shareIntent.SetType("image/png");
      var handler = new Xamarin.Forms.Platform.Android.StreamImagesourceHandler();
      // Decodes the Forms image source into an Android bitmap, using this activity as the context.
      var bitmap = await handler.LoadImageAsync(imageSource, this);
      // The file name is fixed, so FileMode.Create below overwrites the previous shared image each
      // time.
      var qrCodeFile = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads + Java.IO.File.Separator + "qrCode.png");
      using (var fileStream = new FileStream(qrCodeFile.AbsolutePath, FileMode.Create))
      {
        bitmap.Compress(Bitmap.CompressFormat.Png, 100, fileStream);
      }
      // The using block has already closed the file, so the image is fully written before its URI
      // is attached.
      shareIntent.PutExtra(Android.Content.Intent.ExtraStream, Android.Net.Uri.FromFile(qrCodeFile));
      var chooserIntent = Intent.CreateChooser(shareIntent, "Share via");
      StartActivityForResult(chooserIntent, ShareImageId);
    }
 	}

  public class DroidBarCodeService : IBarCodeService
  {
    public DroidBarCodeService()
    {
    }
    public Xamarin.Forms.ImageSource CreateQrCode(string text)
    {
      var width = 300;
      var height = 300;
      ZXing.Mobile.BarcodeWriter qrCodeWriter = new ZXing.Mobile.BarcodeWriter
      {
        Format = ZXing.BarcodeFormat.QR_CODE,
        Options = new EncodingOptions
        {
          Height = height,
          Width = width
        }
      };
      qrCodeWriter.Renderer = new ZXing.Mobile.BitmapRenderer();
      var bitmap = qrCodeWriter.Write(text);
      var stream = new System.IO.MemoryStream();
      bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
      stream.Position = 0;
      // ToArray copies the whole buffer whatever Position is.
      var imageBytes = stream.ToArray();

      // The factory returns a fresh stream over the same bytes each time, so the image can be
      // loaded more than once.
      return ImageSource.FromStream(() => new System.IO.MemoryStream(imageBytes));
    }
  }
}
