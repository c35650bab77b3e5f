/*
 * Repeatedly fetches one JPEG from "image.jpg" beside the hosting page and shows it while the
 * viewer is running. Each timer tick stops the timer and sends a single request, with Basic
 * credentials taken from the text boxes. The completion handler shows the frame and restarts the
 * timer only while isViewerStarted is true, so frames are requested one after another rather than
 * overlapping. isDownloading lets the Start button avoid starting the timer while a request is
 * still outstanding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace SilverLightiPWebCamViewer
{
    using System.Net.Browser;
    using System.Security.Permissions;
    using System.Text;
    using System.Windows.Browser;

    public partial class MainPage : UserControl
    {
        // time out dispatcher
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// True from Start until Stop; the completion handler checks it to decide whether to show
        /// the frame, set the message and restart the timer.
        /// </summary>
        private bool isViewerStarted;

        /// <summary>
        /// Set once a request is sent and cleared when it completes, so a request still pending
        /// after Stop is not joined by a second timer-driven request on Start.
        /// </summary>
        private bool isDownloading;

        public MainPage()
        {
            InitializeComponent();
            // The 10 ms interval is the pause between one download finishing and the next request,
            // because the timer is restarted only from the completion handler.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            timer.Tick += new EventHandler(timer_Tick);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void imageCanvas_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            this.imageCanvas.Source = new BitmapImage(new Uri("Images/webcam-icon.png", UriKind.Relative));
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopping first makes each tick send exactly one request.
                timer.Stop();

                // enable the client http stack
                WebRequest.RegisterPrefix("http://", WebRequestCreator.ClientHttp);

                // create web client
                WebClient downloader = new WebClient();

                // build login credentials
                string userpass = this.txtUsername.Text.Trim() + ":"
                    + this.txtPassword.Password.Trim();
                // With both boxes empty after trimming the pair is just ":" and no Authorization
                // header is sent.
                if( userpass != ":")
                {
                    string base64UserPass =
                        System.Convert.ToBase64String(Encoding.UTF8.GetBytes(userpass));
                    downloader.Headers[HttpRequestHeader.Authorization] =
                        "Basic " + base64UserPass;
                }

                // callback handler
                downloader.OpenReadCompleted +=
                    new OpenReadCompletedEventHandler(downloader_OpenReadCompleted);

                // set uri
                string uri = HtmlPage.Document.DocumentUri.ToString();
                if (uri.Contains("index.html"))
                {
                    uri = uri.Remove(uri.IndexOf("index.html"));
                }

                if (uri.EndsWith("/"))
                {
                    uri = uri + "image.jpg";
                }
                else
                {
                    uri = uri + "/image.jpg";
                }

                Uri url = new Uri(uri, UriKind.RelativeOrAbsolute);

                // read async - send request!
                downloader.OpenReadAsync(url);
                isDownloading = true;
            }
            catch (Exception)
            {
            }
        }

        // read callback
        void downloader_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // Cleared first so Start sees the request as finished in every outcome.
            isDownloading = false;
            if (e.Error == null)
            {
                // A frame that arrives after Stop is discarded, leaving the icon that Stop put in
                // place.
                if (isViewerStarted)
                {
                    BitmapImage bi = new BitmapImage();
                    bi.CreateOptions = BitmapCreateOptions.BackgroundCreation;
                    bi.SetSource(e.Result);
                    imageCanvas.Source = bi;
                    this.textMessage.Text = "";
                }
            }
            else
            {
                // The icon is set even when stopped; the error text appears only while running.
                imageCanvas.Source = new BitmapImage(new Uri("Images/webcam-icon.png", UriKind.Relative));
                if (isViewerStarted)
                {
                    this.textMessage.Text = "Failed to connect iPWebCam Central";
                }
            }
            
            // Failed requests are retried too, after the same interval.
            if (isViewerStarted)
            {
                timer.Start();
            }
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            if (!isViewerStarted)
            {
                // A pending download restarts the timer itself.
                if (!isDownloading)
                {
                    timer.Start();
                }
                isViewerStarted = true;
                this.btnStart.Content = "Stop";
                // Locked while running because every tick reads the credentials again.
                this.txtUsername.IsEnabled = false;
                this.txtPassword.IsEnabled = false;
            }
            else
            {
                isViewerStarted = false;
                imageCanvas.Source = new BitmapImage(new Uri("Images/webcam-icon.png", UriKind.Relative));
                this.btnStart.Content = "Start";
                this.textMessage.Text = "";
                this.txtUsername.IsEnabled = true;
                this.txtPassword.IsEnabled = true;
            }
        }
    }
}
