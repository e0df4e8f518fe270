using System;
using Android.App;
using Android.Content;
using GarraVio.Models;
using Gcm.Client;

namespace GarraVio.Droid
{
	/// <summary>
	/// The app's push receiver: GCM hands what it receives to <see cref="GcmService"/>.
	/// </summary>
	public class GcmBroadcastReceiver : GcmBroadcastReceiverBase<GcmService>
	{
		// A placeholder: a device build sets the project's own GCM sender id here.
		public static string[] SENDER_IDS = new string[] { "000000000000" };
	}

	public class GcmService : GcmServiceBase
	{
		public GcmService () : base (GcmBroadcastReceiver.SENDER_IDS)
		{
		}

		protected override void OnRegistered (Context context, string registrationId)
		{
			Xamarin.Forms.Application.Current.Properties ["DeviceId"] = registrationId;
			Xamarin.Forms.Application.Current.Properties ["DeviceType"] = DeviceType.Android;
		}

		protected override void OnUnRegistered (Context context, string registrationId)
		{
			Xamarin.Forms.Application.Current.Properties ["UnregisteredDeviceId"] = registrationId;
		}

		/// <summary>
		/// Shows the message as a notification whose tap opens the section named by its page field.
		/// </summary>
		protected override void OnMessage (Context context, Intent intent)
		{
			var open = new Intent (context, typeof (GarraVioActivity));
			open.PutExtra ("page", intent.Extras?.GetString ("page"));
			var notification = new Notification.Builder (context)
				.SetContentTitle ("GarraVio")
				.SetContentText (intent.Extras?.GetString ("message"))
				.SetContentIntent (PendingIntent.GetActivity (context, 0, open, PendingIntentFlags.UpdateCurrent))
				.Build ();
			NotificationManager.FromContext (context).Notify (0, notification);
		}

		protected override void OnError (Context context, string errorId)
		{
			Console.WriteLine ("GCM error: " + errorId);
		}
	}
}
