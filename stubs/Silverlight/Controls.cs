// Stand-in for the Silverlight runtime: the controls, drawing nothing.
using System.Windows.Media.Imaging;

namespace System.Windows.Controls;

public class Grid : FrameworkElement;

public class StackPanel : FrameworkElement;

public class UserControl : FrameworkElement;

public class ContentControl : FrameworkElement
{
    public object Content { get; set; }
}

public class Label : ContentControl;

public class Button : ContentControl
{
    public event RoutedEventHandler Click;

    /// <summary>
    /// Silverlight's Button has no public way to raise Click; this stub raises it directly,
    /// whatever IsEnabled says.
    /// </summary>
    public void RaiseClick() => this.Click?.Invoke(this, new RoutedEventArgs());
}

public class TextBox : FrameworkElement
{
    public string Text { get; set; } = "";
}

public class PasswordBox : FrameworkElement
{
    public string Password { get; set; } = "";
}

public class TextBlock : FrameworkElement
{
    public string Text { get; set; } = "";
}

public class Image : FrameworkElement
{
    public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

    // Bytes that are neither JPEG nor PNG fail as a broken picture.
    public ImageSource Source
    {
        get;
        set
        {
            field = value;
            if (value is BitmapImage { Bytes: not (null or [0xFF, 0xD8, 0xFF, ..] or [0x89, 0x50, ..]) })
            {
                this.ImageFailed?.Invoke(this, new ExceptionRoutedEventArgs());
            }
        }
    }
}
