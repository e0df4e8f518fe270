// Stand-in for the device under Android: what the phone (stubs/Phone) plugs in, and what the app hands
// to it (started activities and intents, notifications, the browser, external storage).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Gcm.Client;

namespace Android
{
    public static class Host
    {
        static readonly List<(int Id, Notification Notification)> notifications = new List<(int, Notification)>();

        /// <summary>Runs an action later on the phone's main thread.</summary>
        public static Action<Action> Post = action => action();

        public static Func<bool> IsMainThread = () => true;

        /// <summary>What the phone shows as it happens: alerts, intents, the browser, notifications.</summary>
        public static Action<string> Print = Console.WriteLine;

        /// <summary>The phone's external storage, a folder on this machine.</summary>
        public static readonly string Storage = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "GarraVioPhone", "Download")).Parent.FullName;

        public static Activity Current { get; private set; }

        /// <summary>The activity whose [Activity] attribute is marked MainLauncher.</summary>
        public static Type FindLauncher() => Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
            .Select(Load).Where(a => a != null && a.GetReferencedAssemblies().Any(r => r.Name == typeof(Host).Assembly.GetName().Name))
            .SelectMany(a => a.GetTypes())
            .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        public static void Launch(Intent intent)
        {
            Current = (Activity)Activator.CreateInstance(intent.Component);
            Current.Intent = intent;
            Current.OnCreate(null);
            Current.OnResume();
        }

        public static void Close()
        {
            var activity = Current;
            Current = null;
            activity?.OnPause();
            activity?.OnDestroy();
        }

        /// <summary>A push message reaches the app's GCM service.</summary>
        public static void Push(Intent message) => GcmClient.Service.OnMessage(Current ?? new Context(), message);

        /// <summary>Taps notification <paramref name="number"/>: its intent goes to the running activity, as to a single-top one.</summary>
        public static void Open(int number)
        {
            var intent = notifications[number - 1].Notification.ContentIntent.Intent;
            if (Current?.GetType() == intent.Component)
                Current.OnNewIntent(intent);
            else
                Launch(intent);
        }

        internal static void Notify(int id, Notification notification)
        {
            var index = notifications.FindIndex(n => n.Id == id);
            if (index < 0)
                notifications.Add((id, notification));
            else
                notifications[index] = (id, notification);
            Print($"notification {(index < 0 ? notifications.Count : index + 1)}: {notification.Title}: {notification.Text}");
        }

        static Assembly Load(string file)
        {
            try { return Assembly.LoadFrom(file); }
            catch (BadImageFormatException) { return null; }
        }
    }
}
