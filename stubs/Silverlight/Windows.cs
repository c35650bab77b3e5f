// Stand-in for the Silverlight runtime: the application and the elements' base.
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows;

public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

public class RoutedEventArgs : EventArgs;

public class ExceptionRoutedEventArgs : RoutedEventArgs;

public class StartupEventArgs : EventArgs;

public class ApplicationUnhandledExceptionEventArgs(Exception exceptionObject) : EventArgs
{
    public Exception ExceptionObject { get; } = exceptionObject;

    public bool Handled { get; set; }
}

public class Deployment
{
    public static readonly Deployment Current = new();

    public readonly Dispatcher Dispatcher = new();
}

public class Application
{
    public Application()
    {
        Current = this;
    }

    public static Application Current { get; private set; }

    public event EventHandler<StartupEventArgs> Startup;

    public event EventHandler Exit;

    public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

    // The page is loaded once shown.
    public UIElement RootVisual
    {
        get;
        set
        {
            field = value;
            (value as FrameworkElement)?.OnLoaded();
        }
    }

    public void RaiseStartup() => this.Startup?.Invoke(this, new StartupEventArgs());

    public void RaiseExit() => this.Exit?.Invoke(this, EventArgs.Empty);

    internal bool OnUnhandledException(Exception exception)
    {
        var args = new ApplicationUnhandledExceptionEventArgs(exception);
        this.UnhandledException?.Invoke(this, args);
        return args.Handled;
    }

    // Creates the embedded XAML's elements, the root being the component; no tree is kept.
    public static void LoadComponent(object component, Uri resourceLocator)
    {
        var names = new Dictionary<string, object>();
        var root = XElement.Load(component.GetType().Assembly.GetManifestResourceStream(resourceLocator.OriginalString));
        // Property elements, whose names hold a dot, are skipped with their contents, and values
        // stay strings except for ImageSource, whereas Silverlight converts each value to its
        // property's type.
        foreach (XElement xaml in root.DescendantsAndSelf().Where(e => e.AncestorsAndSelf().All(a => !a.Name.LocalName.Contains('.'))))
        {
            object item = xaml == root ? component : Activator.CreateInstance(Type.GetType("System.Windows.Controls." + xaml.Name.LocalName));
            foreach (XAttribute attribute in xaml.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (name == "Name")
                {
                    names[attribute.Value] = item;
                }
                else if (item.GetType().GetEvent(name) is { } handler)
                {
                    handler.AddEventHandler(item, Delegate.CreateDelegate(handler.EventHandlerType, component, attribute.Value));
                }
                else if (item.GetType().GetProperty(name) is { } property)
                {
                    property.SetValue(item, property.PropertyType == typeof(ImageSource)
                        ? new BitmapImage(new Uri(attribute.Value, UriKind.Relative))
                        : attribute.Value);
                }
            }
        }

        (component as FrameworkElement)?.names = names;
    }
}

public class UIElement;

public class FrameworkElement : UIElement
{
    internal Dictionary<string, object> names;

    public bool IsEnabled { get; set; } = true;

    public event RoutedEventHandler Loaded;

    /// <summary>
    /// Only the component that LoadComponent filled has names, so FindName on any other element
    /// gives null, unlike Silverlight, which looks in the element's namescope.
    /// </summary>
    public object FindName(string name) => this.names?.GetValueOrDefault(name);

    internal void OnLoaded() => this.Loaded?.Invoke(this, new RoutedEventArgs());
}
