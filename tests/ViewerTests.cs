using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Media.Imaging;
using Xunit;

// One dispatcher and one page address serve the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SilverLightiPWebCamViewer.Tests;

public class ViewerTests
{
    /// <summary>
    /// Both frames start with JPEG's marker bytes, so the stub Image takes them; the last byte
    /// names them frame 1 or 2.
    /// </summary>
    private static readonly byte[][] Frames = [[0xFF, 0xD8, 0xFF, 1], [0xFF, 0xD8, 0xFF, 2]];

    [Fact]
    public void StartShowsTheTitleAndTheStartButtonWithThePlaceholder()
    {
        MainPage page = Open();

        Assert.Equal("iPWebCam Central", On(() => page.label3.Content));
        Assert.Equal("Start True True Images/webcam-icon.png", Shown(page));
    }

    [Fact]
    public void AnUnhandledErrorIsReportedToThePageByScript()
    {
        var script = new StringWriter();
        Console.SetError(script);
        Open();
        Deployment.Current.Dispatcher.BeginInvoke(() => throw new InvalidOperationException("bad \"quote\"\r\nline"));

        // The report is queued while the error is handled.
        On(() => 0);
        // The report is queued behind the first wait, so only this second one runs after it.
        On(() => 0);
        // Double quotes become single ones and CR LF an escaped \n, keeping the script one string
        // literal.
        Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight Application bad 'quote'\\nline", script.ToString());
        Assert.EndsWith("\");\n", script.ToString());
    }

    [Theory]
    [InlineData("index.html")]
    [InlineData("cam")]
    public void StartShowsEachServedPictureUntilStop(string page)
    {
        MainPage view = View(page, "pw", Frames);

        WaitFor(view, "Stop False False frame 1");
        WaitFor(view, "Stop False False frame 2");
        Press(view);
        Assert.Equal("Start True True Images/webcam-icon.png", Shown(view));
    }

    [Fact]
    public void AWrongPasswordShowsThePlaceholderAndAMessage()
    {
        MainPage view = View("index.html", "wrong", Frames);

        WaitFor(view, "Stop False False Images/webcam-icon.png Failed to connect iPWebCam Central");
        Press(view);
    }

    [Fact]
    public void ABrokenPictureFallsBackToThePlaceholderWithoutAMessage()
    {
        MainPage view = View("index.html", "pw", Frames[0], "not a picture"u8.ToArray());

        WaitFor(view, "Stop False False frame 1");
        // The second file is neither JPEG nor PNG, so the picture fails and the placeholder
        // returns with no message.
        WaitFor(view, "Stop False False Images/webcam-icon.png");
        Press(view);
    }

    [Fact]
    public void StopAndStartDuringADownloadKeepOneDownloadAtATime()
    {
        // A page stopped by an earlier test sends one more request.
        Thread.Sleep(100);
        // This listener accepts connections but never answers, so a download stays pending.
        var camera = new TcpListener(IPAddress.Loopback, 0);
        camera.Start();
        MainPage view = Open($"http://127.0.0.1:{((IPEndPoint)camera.LocalEndpoint).Port}/");
        Press(view);
        Assert.True(camera.AcceptSocketAsync().Wait(10000));
        // Stop and Start while the first download hangs, then Stop; no second connection may
        // arrive.
        Press(view);
        Press(view);
        Thread.Sleep(500);
        Press(view);
        Assert.False(camera.Pending());
    }

    // Serves the frames behind cam/pw, opens the page there and presses Start.
    private static MainPage View(string page, string password, params byte[][] frames)
    {
        // Binding port 0 and releasing it yields a free port for the camera server.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string address = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        string folder = Directory.CreateTempSubdirectory().FullName;
        for (int i = 0; i < frames.Length; i++)
        {
            // The server orders files by ordinal name, which matches frame order only below ten
            // frames.
            File.WriteAllBytes(Path.Combine(folder, i + ".jpg"), frames[i]);
        }

        CameraServer.Start([address, folder, "cam", "pw"]);
        MainPage view = Open(address + page);
        // The server accepts only cam:pw, so the page must drop these spaces.
        On(() => view.txtUsername.Text = " cam ");
        On(() => view.txtPassword.Password = password);
        Press(view);
        return view;
    }

    private static MainPage Open(string address = "http://127.0.0.1/index.html") => On(() =>
    {
        HtmlPage.Document.DocumentUri = new Uri(address);
        var app = new App();
        app.RaiseStartup();
        return (MainPage)app.RootVisual;
    });

    private static void Press(MainPage page) => On(() =>
    {
        page.btnStart.RaiseClick();
        return 0;
    });

    // The button, whether the fields are enabled, the picture and the message.
    private static string Shown(MainPage page) => On(() =>
    {
        var image = (BitmapImage)page.imageCanvas.Source;
        string picture = image.UriSource?.ToString() ?? "frame " + image.Bytes[^1];
        return $"{page.btnStart.Content} {page.txtUsername.IsEnabled} {page.txtPassword.IsEnabled} {picture} {page.textMessage.Text}".Trim();
    });

    // Runs on the page's thread, never from an action already there.
    private static T On<T>(Func<T> func)
    {
        var result = new TaskCompletionSource<T>();
        // An exception in func leaves the result unset, so the wait below fails.
        Deployment.Current.Dispatcher.BeginInvoke(() => result.SetResult(func()));
        Assert.True(result.Task.Wait(10000));
        return result.Task.Result;
    }

    private static void WaitFor(MainPage page, string shown)
    {
        for (var clock = Stopwatch.StartNew(); Shown(page) != shown; Thread.Sleep(10))
        {
            Assert.True(clock.ElapsedMilliseconds < 10000, "not shown: " + shown);
        }
    }
}
