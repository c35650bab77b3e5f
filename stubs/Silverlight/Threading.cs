// Stand-in for the Silverlight runtime: the page's thread, also its downloads' context, and timer.
using System.Collections.Concurrent;

namespace System.Windows.Threading;

public class Dispatcher : SynchronizationContext
{
    private readonly BlockingCollection<Action> queue = new();

    internal Dispatcher() => new Thread(this.Run) { IsBackground = true }.Start();

    public void BeginInvoke(Action action) => this.queue.Add(action);

    public override void Post(SendOrPostCallback callback, object state) => this.BeginInvoke(() => callback(state));

    // An exception that the application leaves unhandled ends the program.
    private void Run()
    {
        SetSynchronizationContext(this);
        foreach (Action action in this.queue.GetConsumingEnumerable())
        {
            try
            {
                action();
            }
            catch (Exception exception) when (Application.Current?.OnUnhandledException(exception) == true)
            {
            }
        }
    }
}

public class DispatcherTimer
{
    private Timer timer;

    public TimeSpan Interval { get; set; }

    public event EventHandler Tick;

    // A tick queued before a stop or restart is dropped.
    public void Start()
    {
        this.Stop();
        Timer timer = null;
        this.timer = timer = new Timer(state => Deployment.Current.Dispatcher.BeginInvoke(() =>
        {
            if (this.timer == timer)
            {
                this.Tick?.Invoke(this, EventArgs.Empty);
            }
        }), null, this.Interval, this.Interval);
    }

    public void Stop()
    {
        this.timer?.Dispose();
        this.timer = null;
    }
}
