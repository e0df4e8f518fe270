// Stand-in for Xamarin.Forms' Android platform: Forms.Init sets the platform services on the phone, and
// FormsApplicationActivity does what a renderer does that the app relies on (current app, alerts,
// Appearing and Disappearing along navigation, Sleep and Resume).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using SkiaSharp;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; internal set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Application.Properties are kept for the life of the phone, across reloads of App.</summary>
        class PropertiesStore : IDeserializer
        {
            static readonly IDictionary<string, object> properties = new Dictionary<string, object>();

            public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult(properties);

            /// <summary>
            /// Saving writes nothing in this stub, so properties last only in the static
            /// dictionary, whereas Xamarin.Forms serializes them to a file on the device.
            /// </summary>
            public Task SerializePropertiesAsync(IDictionary<string, object> values) => Task.CompletedTask;
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Host.IsMainThread();

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// This stub always gives Light, whatever the device is set to.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Host.Post(action);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            public string GetMD5Hash(string input) => GetHash(input);

            /// <summary>
            /// This stub uses fixed sizes (Micro 10, Small 12, Medium 16, Large 20, any other 14)
            /// rather than sizes taken from the device's fonts.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
                size == NamedSize.Micro ? 10 : size == NamedSize.Small ? 12 : size == NamedSize.Medium ? 16 : size == NamedSize.Large ? 20 : 14;

            /// <summary>
            /// This stub gives Color.Default for any name.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// This stub only prints the address, whereas Xamarin.Forms opens it in the browser.
            /// </summary>
            public void OpenUriAction(Uri uri) => Host.Print("browser: " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Host.Post(() => { if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan); else timer.Dispose(); }),
                    null, interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => Host.Close();

            /// <summary>
            /// This stub always gives a zero size, so no view is measured.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

            public Ticker CreateTicker() => throw new NotSupportedException("The phone runs no animations.");

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The phone has no isolated storage.");
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : Activity
    {
        Application application;
        Page visible;
        bool paused;

        public FormsApplicationActivity()
        {
            // The phone answers each alert with its first button.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                Host.Print($"alert: {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
                alert.SetResult(alert.Accept != null);
            });
        }

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.Current = application;
            application.SendStart();
            Show(application.MainPage);
        }

        protected internal override void OnPause()
        {
            paused = true;
            application?.SendSleep();
        }

        protected internal override void OnResume()
        {
            if (paused)
                application?.SendResume();
            paused = false;
        }

        protected internal override void OnDestroy()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            Forms.Context = null;
        }

        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() != true)
                Finish();
        }

        void Show(Page page)
        {
            if (page is NavigationPage navigation)
            {
                navigation.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(NavigationPage.CurrentPage) && application.MainPage == navigation)
                        Show(navigation.CurrentPage);
                };
                page = navigation.CurrentPage;
            }

            visible?.SendDisappearing();
            visible = page;
            page.IsPlatformEnabled = true;
            page.SendAppearing();
        }
    }

    public sealed class StreamImagesourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            using (var stream = await ((IStreamImageSource)imagesource).GetStreamAsync(cancelationToken))
                return stream == null ? null : new Bitmap(SKBitmap.Decode(stream));
        }
    }
}
