// Stand-in for the phone: its screen, touch, camera and push delivery. It launches the activity marked
// MainLauncher, runs the app on one main thread, waits after each command until the app is idle (no
// queued work, no running async void handler), then shows the screen. It adds nothing to the app.
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using Android;
using Android.Content;
using Plugin.Connectivity;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

public sealed class Phone : SynchronizationContext
{
    readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
    readonly StringBuilder events = new StringBuilder();
    readonly Thread main;
    int busy;
    string page;

    public Phone(string page = null)
    {
        this.page = page;
        main = new Thread(() =>
        {
            SetSynchronizationContext(this);
            foreach (var work in queue.GetConsumingEnumerable())
            {
                try { work(); }
                catch (Exception exception) { Crash(exception); }
                finally { Interlocked.Decrement(ref busy); }
            }
        }) { IsBackground = true };
        main.Start();
        Host.Post = action => Post(_ => action(), null);
        Host.IsMainThread = () => Thread.CurrentThread == main;
        Host.Print = text => { lock (events) events.AppendLine(text); };
        Screen = Do("launch");
    }

    /// <summary>The screen after the last command.</summary>
    public string Screen { get; private set; }

    /// <summary>
    /// Queues the callback onto this phone's single main thread and counts it as busy until it has
    /// run, whereas the base SynchronizationContext hands it to the thread pool.
    /// </summary>
    public override void Post(SendOrPostCallback callback, object state)
    {
        Interlocked.Increment(ref busy);
        queue.Add(() => callback(state));
    }

    /// <summary>
    /// The base class does nothing here; counting lets Do wait until every async void handler
    /// started under this context has completed.
    /// </summary>
    public override void OperationStarted() => Interlocked.Increment(ref busy);

    public override void OperationCompleted() => Interlocked.Decrement(ref busy);

    /// <summary>Runs one command on the main thread, waits until the app is idle, and returns what it showed.</summary>
    public string Do(string command)
    {
        Post(_ => Run(command.Split(' ', 3)), null);
        var deadline = DateTime.UtcNow.AddSeconds(30);
        for (var idle = 0; idle < 3 && DateTime.UtcNow < deadline; Thread.Sleep(20))
            idle = Volatile.Read(ref busy) == 0 ? idle + 1 : 0;
        var screen = new StringBuilder();
        Send(_ => Show(screen), null);
        lock (events)
        {
            screen.Insert(0, events.ToString());
            events.Clear();
        }
        return Screen = screen.ToString();
    }

    /// <summary>
    /// Runs the callback on the main thread and blocks the caller until it finishes, whereas the
    /// base SynchronizationContext runs it at once on the calling thread.
    /// </summary>
    public override void Send(SendOrPostCallback callback, object state)
    {
        using (var done = new ManualResetEventSlim())
        {
            Post(_ => { try { callback(state); } finally { done.Set(); } }, null);
            done.Wait();
        }
    }

    void Run(string[] words)
    {
        if (words[0] == "launch" || words[0] == "restart")
        {
            Launch(words[0] == "restart");
            return;
        }
        var text = words.Length > 1 ? string.Join(" ", words.Skip(1)) : null;
        var page = CurrentPage;
        var onScreen = Visible(page).ToList();
        switch (words[0])
        {
            case "type":
                Act(onScreen.OfType<InputView>().FirstOrDefault(e => NameOf(e, page) == words[1]), e => e.Text = words.Length > 2 ? words[2] : "");
                break;
            case "tap":
                Act(onScreen.OfType<Button>().FirstOrDefault(b => b.Text == text && Enabled(b)), b => ((IButtonController)b).SendClicked());
                break;
            case "submit":
                Act(onScreen.OfType<SearchBar>().FirstOrDefault(e => NameOf(e, page) == words[1]), e => ((ISearchBarController)e).OnSearchButtonPressed());
                break;
            case "pick":
                Act(onScreen.OfType<ListView>().FirstOrDefault(), list => list.SelectedItem = list.ItemsSource.Cast<object>().ElementAt(int.Parse(words[1]) - 1));
                break;
            case "scan":
                Act(onScreen.OfType<ZXingScannerView>().FirstOrDefault(), camera => camera.RaiseScanResult(new ZXing.Result(text, null, null, ZXing.BarcodeFormat.QR_CODE)));
                break;
            case "back":
                Act(Host.Current, activity => activity.OnBackPressed());
                break;
            case "push":
                var message = new Intent("com.google.android.c2dm.intent.RECEIVE");
                foreach (var field in text.Split(' ').Select(f => f.Split('=', 2)))
                    message.PutExtra(field[0], field.Length > 1 ? field[1] : "");
                Host.Push(message);
                break;
            case "open":
                Host.Open(int.Parse(words[1]));
                break;
            case "network":
                CrossConnectivity.Current.IsConnected = words[1] == "on";
                break;
            default:
                Host.Print("unknown command: " + string.Join(" ", words));
                break;
        }

        void Act<T>(T target, Action<T> act)
        {
            if (target == null)
                Host.Print("not on screen: " + text);
            else
                act(target);
        }
    }

    /// <summary>
    /// The app that ran before is closed and gone, as when its process ends: this frame never held its
    /// pages, so once the new app is Application.Current, collecting takes the old activity and its
    /// message subscriptions with it.
    /// </summary>
    void Launch(bool restart)
    {
        if (restart)
            page = null;
        Host.Close();
        var intent = new Intent(null, Host.FindLauncher());
        Host.Launch(page == null ? intent : intent.PutExtra("page", page));
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    static string NameOf(Element element, Page page) => page.GetType()
        .GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
        .FirstOrDefault(f => f.GetValue(page) == element)?.Name;

    static Page CurrentPage => Host.Current == null ? null
        : Application.Current.MainPage is NavigationPage navigation ? navigation.CurrentPage : Application.Current.MainPage;

    void Crash(Exception exception)
    {
        Host.Print("crash: " + exception);
        Host.Close();
    }

    static IEnumerable<Element> Visible(Element element)
    {
        if (element == null || element is VisualElement visual && !visual.IsVisible)
            yield break;
        yield return element;
        foreach (var child in ((IElementController)element).LogicalChildren.SelectMany(Visible))
            yield return child;
    }

    static bool Enabled(Element element) => element == null || (!(element is VisualElement visual) || visual.IsEnabled) && Enabled(element.Parent);

    void Show(StringBuilder screen)
    {
        var current = CurrentPage;
        if (current == null)
        {
            screen.AppendLine("(home screen: the app is not running)");
            return;
        }

        screen.AppendLine("== " + current.GetType().Name);
        foreach (var element in Visible(current))
        {
            switch (element)
            {
                case Label label when !string.IsNullOrEmpty(label.Text):
                    screen.AppendLine("label: " + label.Text);
                    break;
                case Entry entry:
                    screen.AppendLine($"entry {NameOf(entry, current)} [{entry.Placeholder}]: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}");
                    break;
                case SearchBar search:
                    screen.AppendLine($"search bar {NameOf(search, current)} [{search.Placeholder}]: {search.Text}");
                    break;
                case Button button:
                    screen.AppendLine("button: " + button.Text + (Enabled(button) ? "" : " (disabled)"));
                    break;
                case ListView list:
                    var number = 0;
                    foreach (var item in list.ItemsSource ?? new object[0])
                    {
                        var cell = (TextCell)list.ItemTemplate.CreateContent();
                        cell.BindingContext = item;
                        screen.AppendLine($"{++number}. {cell.Text} {cell.Detail}");
                    }
                    break;
                case ZXingBarcodeImageView barcode:
                    screen.AppendLine("qr: " + barcode.BarcodeValue);
                    break;
                case ZXingScannerView scanner when scanner.IsScanning:
                    screen.AppendLine("camera: scanning");
                    break;
                case ActivityIndicator indicator when indicator.IsRunning:
                    screen.AppendLine("activity indicator: running");
                    break;
            }
        }
    }
}
