// Stand-in for Android (Mono.Android): the types and members the head calls, under their Android names.
// Activities, intents and notifications are handed to the phone through Android.Host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using SkiaSharp;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }

        protected internal virtual void OnNewIntent(Intent intent) { }

        protected internal virtual void OnPause() { }

        protected internal virtual void OnResume() { }

        protected internal virtual void OnDestroy() { }

        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        /// <summary>
        /// This stub only prints the intent, whereas Android starts the activity and later returns
        /// its result through OnActivityResult.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => Host.Print("intent: " + intent);

        public void Finish() => Host.Close();
    }

    public enum PendingIntentFlags { UpdateCurrent = 134217728 }

    public class PendingIntent
    {
        internal Intent Intent { get; private set; }

        /// <summary>
        /// This stub ignores the context, request code and flags and wraps the given intent anew
        /// each call, whereas Android with UpdateCurrent reuses a matching pending intent and
        /// replaces its extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent { Intent = intent };
    }

    public class Notification
    {
        internal string Title, Text;
        internal PendingIntent ContentIntent;

        public class Builder
        {
            readonly Notification notification = new Notification();

            /// <summary>
            /// This stub ignores the context and keeps only the title, text and tap intent.
            /// </summary>
            public Builder(Context context) { }

            public Builder SetContentTitle(string title) { notification.Title = title; return this; }

            public Builder SetContentText(string text) { notification.Text = text; return this; }

            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }

            public Notification Build() => notification;
        }
    }

    public class NotificationManager
    {
        public static NotificationManager FromContext(Context context) => new NotificationManager();

        public void Notify(int id, Notification notification) => Host.Notify(id, notification);
    }
}

namespace Android.Content
{
    public class Context { }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        string type;

        public Intent(string action) { Action = action; }

        /// <summary>
        /// This stub ignores the context, from which Android takes the component's package.
        /// </summary>
        public Intent(Context context, Type component) { Component = component; }

        public string Action { get; }

        public Type Component { get; }

        public Bundle Extras => extras.Count == 0 ? null : new Bundle(extras);

        public Intent SetType(string type) { this.type = type; return this; }

        public Intent PutExtra(string name, object value) { extras[name] = value; return this; }

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent("android.intent.action.CHOOSER").PutExtra("android.intent.extra.TITLE", title).PutExtra("android.intent.extra.INTENT", target);

        public override string ToString() =>
            string.Join(" ", new[] { Action ?? Component?.Name, type }.Concat(extras.Select(e => $"{e.Key}=[{e.Value}]")).Where(s => s != null));
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.OS
{
    public class Bundle
    {
        readonly IDictionary<string, object> values;

        internal Bundle(IDictionary<string, object> values) { this.values = new Dictionary<string, object>(values); }

        public bool ContainsKey(string key) => values.ContainsKey(key);

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value as string : null;
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        /// <summary>
        /// This stub maps the public directory to a folder under the phone's storage folder on this
        /// machine.
        /// </summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Path.Combine(Host.Storage, type));
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public override string ToString() => text;
    }
}

namespace Android.Graphics
{
    public class Bitmap
    {
        internal Bitmap(SKBitmap image) { Image = image; }

        internal SKBitmap Image { get; }

        public enum CompressFormat { Png, Jpeg }

        public bool Compress(CompressFormat format, int quality, Stream stream) =>
            Image.Encode(stream, format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, quality);
    }
}

namespace Android.Views { public class Window { } }

namespace Android.Widget { public class Toast { } }

namespace Android.Locations { public class LocationManager { } }

namespace Java.IO
{
    public class File
    {
        public static readonly string Separator = "/";

        public File(string path) { AbsolutePath = Path.GetFullPath(path); }

        public string AbsolutePath { get; }
    }
}
