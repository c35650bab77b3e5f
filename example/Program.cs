// Does the Silverlight plug-in's part. Arguments: PAGE-ADDRESS USERNAME PASSWORD
using System.Windows;
using System.Windows.Browser;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SilverLightiPWebCamViewer;

HtmlPage.Document.DocumentUri = new Uri(args[0]);
Dispatcher dispatcher = Deployment.Current.Dispatcher;
App app = null;
string shown = null;
// The dispatcher runs actions in order on one thread, so every later action finds app already set.
dispatcher.BeginInvoke(() =>
{
    app = new App();
    app.RaiseStartup();
    Find("txtUsername").Text = args[1];
    Find("txtPassword").Password = args[2];
    var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
    timer.Tick += Show;
    timer.Start();
});
// Each input line presses Start once; end of input ends the loop.
while (Console.ReadLine() != null)
{
    dispatcher.BeginInvoke(() => Find("btnStart").RaiseClick());
}

dispatcher.BeginInvoke(() =>
{
    app.RaiseExit();
    Environment.Exit(0);
});
// The dispatcher thread is a background thread, so this keeps the process alive until the queued
// exit runs.
Thread.Sleep(Timeout.Infinite);

dynamic Find(string name) => ((FrameworkElement)app.RootVisual).FindName(name);

void Show(object sender, EventArgs e)
{
    BitmapImage image = Find("imageCanvas").Source;
    // A picture from a file shows its address and a downloaded one its byte count; only changes
    // are printed.
    string now = $"{Find("label3").Content} | {image.UriSource?.ToString() ?? image.Bytes.Length + " bytes"} | {Find("btnStart").Content} | {Find("textMessage").Text}";
    if (now != shown)
    {
        Console.WriteLine(shown = now);
    }
}
